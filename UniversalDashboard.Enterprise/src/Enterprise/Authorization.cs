/*
 * Decides which pages and endpoints the current user may reach, through ASP.NET Core
 * authorization. Pages and endpoints are checked against the same empty requirement, and the
 * resource's type picks the handler. Both handlers grant access when the dashboard does not make
 * this user sign in and the resource's named policies allow the user; an endpoint marked Public is
 * granted outright. The service filters the page list with this check, and the controller uses it
 * to hide endpoints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UniversalDashboard.Controllers;
using UniversalDashboard.Enterprise;
using UniversalDashboard.Interfaces;
using UniversalDashboard.Models;
using Endpoint = UniversalDashboard.Models.Endpoint;

namespace UniversalDashboard.Interfaces
{
    /// <summary>
    /// What the calling user may see of the dashboard.
    /// </summary>
    public interface IAuthorizationService
    {
        Task<IEnumerable<Page>> GetAuthorizedPages();
        bool IsAdmin();
    }
}

namespace UniversalDashboard.Services
{
    /// <summary>
    /// Reads the user from the current HTTP context on each call.
    /// </summary>
    public class AuthorizationService : Interfaces.IAuthorizationService
    {
        private readonly IDashboardService _dashboardService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService;

        public AuthorizationService(IDashboardService dashboardService, IHttpContextAccessor httpContextAccessor, Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService)
        {
            _dashboardService = dashboardService;
            _httpContextAccessor = httpContextAccessor;
            _authorizationService = authorizationService;
        }

        public async Task<IEnumerable<Page>> GetAuthorizedPages()
        {
            var pages = new List<Page>();
            foreach (var page in _dashboardService.Dashboard.Pages)
            {
                // Pages are checked one at a time in dashboard order, and the result keeps that
                // order. Since policies run PowerShell, each page can cost one script run per
                // policy it names.
                if ((await _authorizationService.AuthorizeAsync(_httpContextAccessor.HttpContext.User, page, new PageAuthorizationRequirement())).Succeeded)
                {
                    pages.Add(page);
                }
            }
            return pages;
        }

        /// <summary>
        /// A plain role check on the name Administrator, separate from the policy handlers.
        /// </summary>
        public bool IsAdmin() => _httpContextAccessor.HttpContext.User.IsInRole("Administrator");
    }
}

namespace UniversalDashboard.Enterprise
{
    /// <summary>
    /// The requirement that a page or an endpoint is authorized for the user; it holds no data,
    /// the handlers read the resource.
    /// </summary>
    public class PageAuthorizationRequirement : IAuthorizationRequirement
    {
    }

    public class PageAuthorizationHandler : AuthorizationHandler<PageAuthorizationRequirement, Page>
    {
        private readonly IDashboardService _dashboardService;

        public PageAuthorizationHandler(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        /// <summary>
        /// The handler only ever succeeds; a failed check leaves the requirement unmet, which
        /// denies access unless another handler succeeds.
        /// </summary>
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PageAuthorizationRequirement requirement, Page resource)
        {
            // Example: with a login page that lists a method, a signed-out user is refused every
            // page. A signed-in user gets a page naming no policy, and gets one naming
            // Administrators only when that policy's script returns true.
            if (!_dashboardService.Dashboard.RequiresSignIn(context.User) && _dashboardService.DashboardOptions.Allows(resource.Properties, context.User))
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The same for an endpoint; a public one is allowed to all, signed in or not.
    /// </summary>
    public class EndpointAuthorizationHandler : AuthorizationHandler<PageAuthorizationRequirement, Endpoint>
    {
        private readonly IDashboardService _dashboardService;

        public EndpointAuthorizationHandler(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PageAuthorizationRequirement requirement, Endpoint resource)
        {
            // Public is read as a bool, so any other value, or none, falls back to the same test
            // as for pages.
            if (DashboardExtensions.Read<bool>(resource.Properties, "Public")
                || (!_dashboardService.Dashboard.RequiresSignIn(context.User) && _dashboardService.DashboardOptions.Allows(resource.Properties, context.User)))
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Runs an endpoint only for a user that it is authorized for; to others it does not exist.
    /// </summary>
    [Route("api/internal/component")]
    public class ProtectedComponentController : ComponentController
    {
        private readonly Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService;

        public ProtectedComponentController(IDashboardService dashboardService, Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService) : base(dashboardService)
        {
            _authorizationService = authorizationService;
        }

        public override async Task<IActionResult> ElementImpl(string id)
        {
            var endpoint = _dashboardService.DashboardOptions.Endpoints.FirstOrDefault(m => m.Id == id);
            // An unknown id skips the check and goes to the base controller. A refused one gets
            // 404 rather than 403, so its existence is not revealed.
            if (endpoint != null && !(await _authorizationService.AuthorizeAsync(HttpContext.User, endpoint, new PageAuthorizationRequirement())).Succeeded)
            {
                return NotFound();
            }
            return await base.ElementImpl(id);
        }
    }
}
