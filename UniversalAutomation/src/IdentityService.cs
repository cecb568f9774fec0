/*
 * Works out the acting identity from the request's Authorization header. A bearer token is matched
 * against the stored AppTokens, and its identity is loaded again with its Role. With no header, no
 * bearer scheme or no matching token, a "System" identity is used and created on first use.
 * Results are computed synchronously and wrapped in completed tasks.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace UniversalAutomation
{
    /// <summary>
    /// The identity that acts: the owner of the request's app token once authentication is
    /// enabled, else "System".
    /// </summary>
    public class IdentityService : IIdentityService
    {
        public const string SystemIdentity = "System";
        private readonly IDatabase _database;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public IdentityService(IDatabase database, IHttpContextAccessor httpContextAccessor)
        {
            _database = database;
            _httpContextAccessor = httpContextAccessor;
        }

        public Task<Identity> GetIdentityAsync()
        {
            // Null when there is no header, the scheme is not Bearer, or the token is unknown.
            var identity = GetAppToken()?.Identity;
            if (identity != null)
            {
                // Loaded again so that Role is included. The result is null if the identity row no
                // longer exists.
                return Task.FromResult(_database.Identities.Where(m => m.Id == identity.Id).Include(m => m.Role).FirstOrDefault());
            }
            // A System identity created here is given the Api source.
            return Task.FromResult(GetOrCreateIdentity(SystemIdentity, IdentitySource.Api));
        }

        public Identity GetOrCreateIdentity(string name, IdentitySource source = IdentitySource.Git)
        {
            // The name must match exactly. A new identity is stored with no Role.
            var identity = _database.Identities.Where(m => m.Name == name).Include(m => m.Role).FirstOrDefault();
            return identity ?? _database.Identities.Insert(new Identity { Name = name, Source = source });
        }

        /// <summary>
        /// The stored app token of the request's bearer token, or null.
        /// </summary>
        public AppToken GetAppToken()
        {
            // Outside a request HttpContext is null, so header is null and no token is found.
            var header = _httpContextAccessor.HttpContext?.Request.Headers["Authorization"].ToString();
            // The prefix check is case-sensitive and needs exactly one space: "bearer abc" does
            // not match.
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer "))
            {
                return null;
            }
            // Extra spaces are trimmed: "Bearer  abc " gives "abc".
            var token = header.Substring("Bearer ".Length).Trim();
            return _database.AppTokens.Where(m => m.Token == token).Include(m => m.Identity).FirstOrDefault();
        }
    }
}
