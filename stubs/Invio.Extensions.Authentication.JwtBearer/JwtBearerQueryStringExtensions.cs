// Stand-in for the Invio.Extensions.Authentication.JwtBearer package, which no registry serves here.
// Written from the server's two calls alone: a bearer token may come as the access_token query value.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Invio.Extensions.Authentication.JwtBearer
{
    public static class JwtBearerQueryStringExtensions
    {
        public const string QueryStringParameterName = "access_token";

        /// <summary>
        /// Lets every JWT bearer scheme read its token from the query when the request has no
        /// Authorization header.
        /// </summary>
        public static IServiceCollection AddJwtBearerQueryStringAuthentication(this IServiceCollection services)
        {
            return services.PostConfigureAll<JwtBearerOptions>(options =>
            {
                options.Events ??= new JwtBearerEvents();
                var received = options.Events.OnMessageReceived;
                options.Events.OnMessageReceived = async context =>
                {
                    await received(context);
                    if (string.IsNullOrEmpty(context.Token) && !context.Request.Headers.ContainsKey("Authorization"))
                    {
                        context.Token = context.Request.Query[QueryStringParameterName];
                    }
                };
            });
        }

        /// <summary>
        /// Hands a query token on as the Authorization header, so that later parts of the pipeline
        /// read one token whichever way it came.
        /// </summary>
        public static IApplicationBuilder UseJwtBearerQueryString(this IApplicationBuilder app)
        {
            return app.Use(async (HttpContext context, RequestDelegate next) =>
            {
                var token = context.Request.Query[QueryStringParameterName].ToString();
                if (!string.IsNullOrEmpty(token) && !context.Request.Headers.ContainsKey("Authorization"))
                {
                    context.Request.Headers["Authorization"] = "Bearer " + token;
                }
                await next(context);
            });
        }
    }
}
