/*
 * Turns on server authentication by registering a long-lived administrator token. After
 * confirmation it signs a JWT for the "System" identity and fetches the Administrator role. It
 * wraps both in an AppToken, posts it, and writes the server's reply.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using NodaTime;
using System;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsLifecycle.Enable, "UAAuthentication", ConfirmImpact = ConfirmImpact.High)]
    public class EnableAuthenticationCommand : RemoteCommand
    {
        [Parameter]
        public DateTime Expiry { get; set; } = DateTime.UtcNow.AddYears(1);

        [Parameter]
        public string Audience { get; set; } = "UniversalAutomation";

        [Parameter]
        public string Issuer { get; set; } = "Calroro Software";
        
        [Parameter]
        public SwitchParameter Force { get; set; }

        /// <summary>
        /// Signs the token; it is the server's own key, so it has no default.
        /// </summary>
        [Parameter(Mandatory = true)]
        public string SigningKey { get; set; }

        protected override void EndProcessing()
        {
            // With -Force the || short-circuits and no prompt is shown; a declined prompt ends the
            // cmdlet with no output.
            if (Force || ShouldContinue("Once you enable authentication, you cannot disable it. Do you want to continue?", "Enable Authentication"))
            {
                var token = new JsonWebTokenHelper(Audience, Issuer, SigningKey).GenerateJwt("System", Expiry, "UniversalAutomation", new[] { "Administrator" });
                // The role is fetched before the token object is built because the Identity holds
                // the full role object, not just its name.
                var role = RestService.Get<Role>("Administrator");
                var appToken = new AppToken
                {
                    Token = token,
                    Created = DateTime.UtcNow,
                    Identity = new Identity { Name = "System", Role = role },
                    Role = "Administrator"
                };
                appToken = RestService.Post<AppToken>(appToken);

                WriteObject(appToken);
            }
        }
    }
}
