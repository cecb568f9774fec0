/*
 * Revokes an app token by sending DELETE to api/v1/AppToken/{Id} for each token received.
 */
using System.Management.Automation;
using UniversalAutomation.Cmdlets;

namespace UniversalAutomation
{
    [Cmdlet(VerbsSecurity.Revoke, "UAAppToken")]
    public class RevokeAppTokenCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public AppToken AppTokenToRevoke { get; set; }

        protected override void ProcessRecord()
        {
            // Resolves to Delete<AppToken>, which reads the token's Id for the route.
            RestService.Delete(AppTokenToRevoke);
        }
    }
}
