/*
 * Turns on token authentication and checks what each role's app token may and may not do. Each
 * test builds and disposes its own ServerHost instead of sharing one, since once authentication is
 * on every call without a token fails.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class AuthenticationTests
    {
        [Fact]
        public void OnceEnabledATokenIsNeededAndItsRoleDecides()
        {
            using var server = new ServerHost();
            // A tag is made while authentication is still off; Enable-UAAuthentication returns the
            // administrator token that every later call needs.
            var admin = server.Single<AppToken>($"New-UATag -Name Before | Out-Null; Enable-UAAuthentication -SigningKey '{ServerHost.SigningKey}' -Force");
            // PSDefaultParameterValues fills -AppToken for every cmdlet matching *-UA*, so the
            // script runs as that token without naming it on each command.
            string As(string token) => $"$PSDefaultParameterValues['*-UA*:AppToken'] = '{token}'; ";
            // Try reduces the outcome to "allowed", "401" or "403"; any other error message is
            // returned whole, so a failed assertion shows it.
            string Try(string script, string token)
            {
                try
                {
                    server.Invoke(As(token) + script);
                    return "allowed";
                }
                catch (Exception ex)
                {
                    return ex.Message.Contains("401") ? "401" : ex.Message.Contains("403") ? "403" : ex.Message;
                }
            }

            // No identity named reader exists yet; the check further down expects the grant to
            // have made one with role Reader.
            var reader = server.Single<AppToken>(As(admin.Token) + $"Grant-UAAppToken -IdentityName reader -Role Reader -SigningKey '{ServerHost.SigningKey}'");
            // Run is created here as the administrator, so the reader can later be tried against a
            // script that exists.
            var operatorToken = server.Single<AppToken>(As(admin.Token) + "New-UAScript -Name Run -ScriptBlock { } | Out-Null; Grant-UAAppToken -Identity (New-UAIdentity -Name olga -Role (Get-UARole -Name Operator))");

            Assert.Equal(("Administrator", "System"), (admin.Role, admin.Identity.Name));
            Assert.Equal(("Operator", "olga"), (operatorToken.Role, operatorToken.Identity.Name));
            // An empty token is refused as unauthenticated rather than forbidden.
            Assert.Equal("401", Try("Get-UATag", string.Empty));
            // A reader may list tags but is forbidden to list app tokens, create tags or run
            // scripts.
            Assert.Equal(new[] { "allowed", "403", "403", "403" }, new[] { Try("Get-UATag", reader.Token), Try("Get-UAAppToken", reader.Token), Try("New-UATag -Name ByReader", reader.Token), Try("Invoke-UAScript -Script (Get-UAScript -Name Run.ps1)", reader.Token) });
            // An operator may create tags and read settings but not change them.
            Assert.Equal(new[] { "allowed", "allowed", "403" }, new[] { Try("New-UATag -Name ByOperator", operatorToken.Token), Try("Get-UASetting", operatorToken.Token), Try("Set-UASetting -Settings (Get-UASetting)", operatorToken.Token) });
            Assert.Equal("Reader", server.Single<Identity>(As(admin.Token) + "Get-UAIdentity -Name reader").Role.Name);

            server.Invoke(As(admin.Token) + "Revoke-UAAppToken -AppTokenToRevoke (Get-UAAppToken -Id $args[0])", reader.Id);

            // The token itself is unchanged, so this 401 shows that revocation is checked on each
            // request.
            Assert.Equal("401", Try("Get-UATag", reader.Token));
            Assert.True(server.Single<AppToken>(As(admin.Token) + "Get-UAAppToken -Id $args[0]", reader.Id).Revoked);
            using var client = new HttpClient();
            // A direct HTTP call carries the token only as the access_token query value and still
            // succeeds.
            Assert.True(client.GetAsync($"{server.Url}/api/v1/Tag?access_token={operatorToken.Token}").Result.IsSuccessStatusCode);
        }

        [Fact]
        public void ATokenSignedWithAnotherKeyIsNotStored()
        {
            using var server = new ServerHost();

            // The key differs from ServerHost.SigningKey, and enabling is refused with a 400.
            var error = Assert.ThrowsAny<Exception>(() => server.Invoke("Enable-UAAuthentication -SigningKey 'another key that is long enough for HS256' -Force"));

            Assert.Contains("400", error.Message);
            // Get-UATag still answers without a token, so authentication stayed off, and this
            // fresh server holds no tags.
            Assert.Empty(server.Invoke("Get-UATag"));
        }
    }
}
