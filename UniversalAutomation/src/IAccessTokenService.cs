/*
 * Declares one asynchronous operation that yields an access token string for an HTTP request
 * context.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
namespace UniversalAutomation
{
    public interface IAccessTokenService
    {
        Task<string> GetAccessTokenAsync(HttpContext httpContext);
    }
}
