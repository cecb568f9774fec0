using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace UniversalAutomation
{
    /// <summary>
    /// Gives every API action the filter that enforces authentication once it is enabled, that is
    /// once an app token is stored. Then a request needs a valid bearer token that is stored and
    /// not revoked, and the token's role decides: a Reader reads, an Operator also writes and
    /// runs, and only an Administrator manages the server itself.
    /// </summary>
    public class EncFilterProvider : IFilterProvider
    {
        private static readonly string[] ServerControllers = { "Settings", "Identity", "AppToken", "PowerShellVersion", "License", "Alive" };

        public int Order => 0;

        public void OnProvidersExecuting(FilterProviderContext context)
        {
            if (context.ActionContext.ActionDescriptor is ControllerActionDescriptor action)
            {
                var filter = new RoleFilter(ServerControllers.Contains(action.ControllerName), action.ActionName == "Grant" || action.ControllerName == "AppToken");
                context.Results.Add(new FilterItem(new FilterDescriptor(filter, FilterScope.Global), filter) { IsReusable = true });
            }
        }

        // The filter is complete once added; nothing is left to do after the other providers.
        public void OnProvidersExecuted(FilterProviderContext context)
        {
        }

        private class RoleFilter : IAsyncAuthorizationFilter
        {
            private readonly bool _managesServer;
            private readonly bool _alwaysWrites;

            public RoleFilter(bool managesServer, bool alwaysWrites)
            {
                _managesServer = managesServer;
                _alwaysWrites = alwaysWrites;
            }

            public Task OnAuthorizationAsync(AuthorizationFilterContext context)
            {
                var services = context.HttpContext.RequestServices;
                if (!services.GetRequiredService<IDatabase>().AppTokens.Exists())
                {
                    return Task.CompletedTask;
                }

                var appToken = services.GetRequiredService<IIdentityService>().GetAppToken();
                if (context.HttpContext.User.Identity?.IsAuthenticated != true || appToken == null || appToken.Revoked)
                {
                    context.Result = new UnauthorizedResult();
                    return Task.CompletedTask;
                }

                var writes = _alwaysWrites || !HttpMethods.IsGet(context.HttpContext.Request.Method);
                var allowed = !writes || appToken.Role == "Administrator" || (!_managesServer && appToken.Role == "Operator");
                if (!allowed)
                {
                    context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
                }
                return Task.CompletedTask;
            }
        }
    }
}
