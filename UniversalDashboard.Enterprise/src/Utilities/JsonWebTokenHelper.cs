/*
 * Issues and checks HS256-signed JSON web tokens against one issuer, audience and signing string
 * fixed at construction. GenerateJwt builds name, random hash, subject and role claims, signs them
 * and adds extra payload entries before writing the token. IsValidUserJwt checks a token against
 * the same issuer, audience and key, with no clock skew, and accepts it only if it carries a User
 * role claim. The key is rebuilt from the string on each call, so creating and checking share only
 * the three strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using NLog;
using System.Text;

namespace UniversalDashboard.Utilities
{
    public class JsonWebTokenHelper
    {
        // Specify the issuer of the token, a case sensitive string.
        // The issuer is often the domain of the authorization server, where the app 
        // requested the token.
        private readonly string _jwtIssuer;
        // Specify the audience of the token. The audience is 
        // the web API (or the resource server) the client will access using 
        // the token. Because this token will be used to access this web API 
        // the audience will be this APIs URL.
        private readonly string _jwtAudience;

        /// <summary>
        /// Its UTF-8 bytes are the HMAC key for both signing and validation, so a token made under
        /// one value fails validation under another.
        /// </summary>
        private readonly string _jwtSigningKey;

        private readonly Logger Log = LogManager.GetLogger("JsonWebTokenHelper");

        public JsonWebTokenHelper(string jwtAudience, string jwtIssuer, string jwtSigningKey)
        {
            _jwtAudience = jwtAudience;
            _jwtIssuer = jwtIssuer;
            _jwtSigningKey = jwtSigningKey;
        }

        public string GenerateJwt(string userName, DateTime expiry, string subject, string[] roles, Dictionary<string, string> additionalPayload)
        {
            // The hash claim gets a new GUID on each call, so two tokens for the same user and
            // expiry still differ.
            var claims = new List<Claim>
            {
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", userName),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/hash", Guid.NewGuid().ToString()),
                new Claim("sub", subject)
            };

            // Each role adds one claim, duplicates included.
            foreach (var role in roles)
            {
                claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role));
            }

            var token = new JwtSecurityToken(
                issuer: _jwtIssuer,
                audience: _jwtAudience,
                claims: claims,
                notBefore: DateTime.UtcNow,
                expires: expiry,
                signingCredentials: CreateSigningCredentials()
            );

            // These entries go in after the token is built but are still signed, because
            // WriteToken signs the payload when it serializes; a key already in the payload makes
            // Add throw.
            foreach (var kvp in additionalPayload)
            {
                token.Payload.Add(kvp.Key, kvp.Value);
            }

            var writer = new JwtSecurityTokenHandler();
            return writer.WriteToken(token);
        }

        public bool IsValidUserJwt(string jwt)
        {
            try
            {
                var handler = new JwtSecurityTokenHandler();
                var principal = handler.ValidateToken(jwt, CreateValidationParameters(), out SecurityToken validatedToken);

                if(validatedToken == null)
                {
                    return false;
                }

                if (principal == null)
                {
                    return false;
                }

                // Passing validation alone is not enough: a role claim whose value is exactly
                // "User" is required.
                if (((JwtSecurityToken)validatedToken).Claims.FirstOrDefault(x => x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role" && x.Value == "User") == null)
                {
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                // Any failure, whether expired, wrongly signed or malformed, ends here and answers
                // false instead of throwing.
                Log.Error("Failed to validate JWT. " + ex.Message);
                return false;
            }
        }

        private TokenValidationParameters CreateValidationParameters()
        {
            // A zero ClockSkew rejects a token as soon as its expiry passes: an expiry of 12:00:00
            // already fails at 12:00:01.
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

        /// <summary>
        /// Public so that other code can build the same key from the same string.
        /// </summary>
        public SymmetricSecurityKey CreateSecurityKey()
        {
            var rawKey = Encoding.UTF8.GetBytes(_jwtSigningKey);
            return new SymmetricSecurityKey(rawKey);
        }

        private SigningCredentials CreateSigningCredentials()
        {
            return new SigningCredentials(CreateSecurityKey(), "HS256");
        }
    }
}
