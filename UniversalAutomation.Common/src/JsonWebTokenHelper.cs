/*
 * Mints and checks HMAC-SHA256 signed JWTs, with the issuer, audience and signing key fixed at
 * construction. RenewToken validates through IsValidUserJwt and then reissues through GenerateJwt.
 * Both signing and validation take the key from the UTF-8 bytes of the same string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;

namespace UniversalAutomation
{
    public class JsonWebTokenHelper
    {
        private readonly string _jwtAudience;
        private readonly string _jwtIssuer;
        private readonly string _jwtSigningKey;

        public JsonWebTokenHelper(string jwtAudience, string jwtIssuer, string jwtSigningKey)
        {
            _jwtAudience = jwtAudience;
            _jwtIssuer = jwtIssuer;
            _jwtSigningKey = jwtSigningKey;
        }

        public string GenerateJwt(string userName, DateTime expiry, string subject, string[] roles)
        {
            // The hash claim is a fresh GUID, so two tokens for the same user and expiry still
            // differ.
            var claims = new List<Claim>
            {
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", userName),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/hash", Guid.NewGuid().ToString()),
                new Claim("sub", subject)
            };

            foreach (var role in roles) claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role));

            // Not-before is the current UTC time; expiry is passed through unchanged.
            var jwtToken = new JwtSecurityToken(_jwtIssuer, _jwtAudience, claims, DateTime.UtcNow, expiry, CreateSigningCredentials());
            return new JwtSecurityTokenHandler().WriteToken(jwtToken);
        }

        public bool IsValidUserJwt(string jwt)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                // ValidateToken throws on a bad signature, issuer, audience or lifetime; the catch
                // turns any of these into false.
                var valid = tokenHandler.ValidateToken(jwt, CreateValidationParameters(), out var token);

                // Passing validation is not enough: the token also needs a role claim whose value
                // is exactly User, so a token with only Admin fails.
                return token != null 
                       && valid != null 
                       && ((JwtSecurityToken) token).Claims.FirstOrDefault(x => x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role" && x.Value == "User") != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string RenewToken(string jwt)
        {
            // Example: a valid token with subject s1 and roles User and Admin gives a new token
            // with name and subject s1, both roles, and an expiry 15 minutes from now.
            if (IsValidUserJwt(jwt))
            {
                var oldToken = new JwtSecurityToken(jwt);

                return GenerateJwt(oldToken.Subject, DateTime.UtcNow.AddMinutes(15), oldToken.Subject, 
                    oldToken.Claims.Where(m => m.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(m => m.Value).ToArray());
            }
            // Input that is invalid or expired gives an empty string, not an exception.
            return string.Empty;
        }

        private TokenValidationParameters CreateValidationParameters()
        {
            // Zero clock skew makes a token invalid the moment it expires, with no default grace
            // period.
            return new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                RequireSignedTokens = true,
                IssuerSigningKey = CreateSecurityKey(),
                ValidateAudience = true,
                ValidAudience = _jwtAudience,
                ValidateIssuer = true,
                ValidIssuer = _jwtIssuer,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.Zero
            };
        }

        public SymmetricSecurityKey CreateSecurityKey()
        {
            var key = Encoding.UTF8.GetBytes(_jwtSigningKey);
            return new SymmetricSecurityKey(key);
        }

        private SigningCredentials CreateSigningCredentials()
        {
            return new SigningCredentials(CreateSecurityKey(), SecurityAlgorithms.HmacSha256);
        }

    }
}
