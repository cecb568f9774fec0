/*
 * Returns the raw bearer token saved as "access_token" for the request, which is available because
 * Startup sets SaveToken on JWT authentication.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

namespace UniversalAutomation
{
    public class AccessTokenService : IAccessTokenService
    {
        public async Task<string> GetAccessTokenAsync(HttpContext httpContext)
        {
            return await httpContext.GetTokenAsync("access_token");
        }
    }
}
