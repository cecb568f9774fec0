using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// App tokens: stored when a client posts one it signed, signed here for an identity on
    /// request, and revoked.
    /// </summary>
    [Route("api/v1")]
    public class AppTokenController : Controller
    {
        private readonly IDatabase _database;
        private readonly IIdentityService _identityService;
        private readonly AgentSettings _settings;

        public AppTokenController(IDatabase database, IIdentityService identityService, AgentSettings settings)
        {
            _database = database;
            _identityService = identityService;
            _settings = settings;
        }

        [HttpGet("AppToken")]
        public IEnumerable<AppToken> Get() => _database.AppTokens.Include(m => m.Identity).ToArray();

        [HttpGet("AppToken/{id:long}")]
        public ActionResult<AppToken> Get(long id) => _database.AppTokens.Where(m => m.Id == id).Include(m => m.Identity).FirstOrDefault() ?? (ActionResult<AppToken>)NotFound();

        [HttpGet("identity/{id:long}/apptoken")]
        public IEnumerable<AppToken> GetByIdentity(long id) => _database.AppTokens.Where(m => m.Identity.Id == id).Include(m => m.Identity).ToArray();

        /// <summary>
        /// Signs a token for the identity's role with the server's issuer, audience and key.
        /// </summary>
        [HttpGet("{id:long}/grant")]
        public ActionResult<AppToken> Grant(long id)
        {
            var identity = _database.Identities.Where(m => m.Id == id).Include(m => m.Role).FirstOrDefault();
            if (identity == null)
            {
                return NotFound();
            }
            // An identity without a role is granted a token carrying the Reader role, and Store
            // records that claim.
            var role = identity.Role?.Name ?? "Reader";
            // The helper takes the audience before the issuer, the same order Post uses. The token
            // expires one year after now, in UTC.
            var token = new JsonWebTokenHelper(_settings.JwtAudience, _settings.JwtIssuer, _settings.JwtSigningKey)
                .GenerateJwt(identity.Name, DateTime.UtcNow.AddYears(1), "UniversalAutomation", new[] { role });
            return Store(token, identity);
        }

        /// <summary>
        /// Stores a token signed by the client for its identity, created when new; the token
        /// must validate against the server's issuer, audience and key.
        /// </summary>
        [HttpPost("AppToken")]
        public ActionResult<AppToken> Post([FromBody] AppToken appToken)
        {
            var helper = new JsonWebTokenHelper(_settings.JwtAudience, _settings.JwtIssuer, _settings.JwtSigningKey);
            try
            {
                // The default parameters also check lifetime, with a five-minute clock skew, so an
                // expired token is refused here.
                new JwtSecurityTokenHandler().ValidateToken(appToken.Token, new Microsoft.IdentityModel.Tokens.TokenValidationParameters
                {
                    ValidIssuer = _settings.JwtIssuer,
                    ValidAudience = _settings.JwtAudience,
                    IssuerSigningKey = helper.CreateSecurityKey()
                }, out _);
            }
            catch (Exception ex)
            {
                return BadRequest("The token does not validate with the server's issuer, audience and signing key. " + ex.Message);
            }

            // An identity without a role takes the one it is given, else the token's.
            var identity = _identityService.GetOrCreateIdentity(appToken.Identity.Name, IdentitySource.Api);
            if (identity.Role == null)
            {
                // RoleOf is null when the token has no role claim, and the lookup then finds no
                // role.
                var role = RoleOf(new JwtSecurityToken(appToken.Token));
                identity.Role = appToken.Identity.Role ?? _database.Roles.Where(m => m.Name == role).FirstOrDefault();
                // The identity is saved only when it had no role, so an existing role is never
                // replaced here.
                _database.Identities.Update(identity);
            }
            return Store(appToken.Token, identity);
        }

        [HttpDelete("AppToken/{id:long}")]
        public IActionResult Revoke(long id)
        {
            var appToken = _database.AppTokens.Get(id);
            if (appToken == null)
            {
                return NotFound();
            }
            // Revoking marks the row instead of deleting it, so the token still appears in the
            // lists with its revoked date.
            appToken.Revoked = true;
            appToken.RevokedDate = DateTime.UtcNow;
            _database.AppTokens.Update(appToken);
            return Ok();
        }

        /// <summary>
        /// Only the first role claim counts, so a token with several roles is stored under the
        /// first one.
        /// </summary>
        private static string RoleOf(JwtSecurityToken jwt) => jwt.Claims.FirstOrDefault(m => m.Type == ClaimTypes.Role)?.Value;

        private AppToken Store(string token, Identity identity)
        {
            // The constructor parses without validating, and both callers sign or validate first.
            // A missing nbf or exp gives DateTime.MinValue.
            var jwt = new JwtSecurityToken(token);
            return _database.AppTokens.Insert(new AppToken
            {
                Token = token,
                Identity = identity,
                Role = RoleOf(jwt),
                Created = jwt.ValidFrom,
                Expiration = jwt.ValidTo
            });
        }
    }
}
