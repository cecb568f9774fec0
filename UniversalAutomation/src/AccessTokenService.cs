using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

namespace UniversalAutomation
{
    public class AccessTokenService : IAccessTokenService
    {
        public async Task<string> GetAccessTokenAsync(HttpContext httpContext)
        {
            var accessToken = await httpContext.GetTokenAsync("access_token");
            return accessToken;
        }
    }
}
