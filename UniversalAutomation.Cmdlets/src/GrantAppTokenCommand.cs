/*
 * Issues an app token in one of two ways. In the Grant set it asks the server for a token for an
 * existing identity object. In the Generate set it signs a JWT locally for a named identity with
 * the chosen role, posts it as a new AppToken, and writes the server's reply.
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
    [Cmdlet(VerbsSecurity.Grant, "UAAppToken")]
    public class GrantAppTokenCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Grant")]
        public Identity Identity {get;set;}
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Generate")]
        [Alias("UserName","Application")]
        public string IdentityName {get;set;}
        
        /// <summary>
        /// Expiry, Role, Audience and Issuer feed only the Generate branch; the Grant branch
        /// ignores them.
        /// </summary>
        [Parameter]
        public DateTime Expiry {get;set;} = DateTime.UtcNow.AddYears(1);
        
        [Parameter]
        [ValidateSet("Reader", "Operator", "Administrator")]
        public string Role {get;set;} = "Reader";
        
        [Parameter]
        public string Audience { get; set; } = "UniversalAutomation";

        [Parameter]
        public string Issuer { get; set; } = "Calroro Software";

        /// <summary>
        /// Used only in the Generate mode, where it is needed: it is the server's own key, so it
        /// has no default.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "Generate")]
        public string SigningKey { get; set; }
        
        protected override void EndProcessing()
        {
            if (ParameterSetName == "Grant")
            {
                // Only the identity's Id is sent, converted to a string, alongside "grant".
                var appToken = RestService.Get<AppToken>("grant", Identity.Id.ToString());
                WriteObject(appToken);
            }
            else
            {
                // Role is passed as a one-element array; for example, -Role Operator signs with
                // the array holding just "Operator".
                var token = new JsonWebTokenHelper(Audience, Issuer, SigningKey).GenerateJwt(IdentityName, Expiry, "UniversalAutomation", new[] { Role });
                var appToken = new AppToken
                {
                    Token = token,
                    Created = DateTime.UtcNow,
                    Identity = new Identity { Name = IdentityName }
                };
                appToken = RestService.Post<AppToken>(appToken);
                WriteObject(appToken);
            }

        }
    }
}
