/*
 * Lists app tokens: all of them, one by Id, or those belonging to a piped identity.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAAppToken", DefaultParameterSetName = "All")]
    public class GetAppTokenCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Identity",
            Position = 0,
            ValueFromPipeline = true)]
        public Identity Identity { get; set; }

        /// <summary>
        /// This runs once per pipeline record, so each piped identity triggers its own request. The
        /// All and Id sets take no pipeline input and run once.
        /// </summary>
        protected override void ProcessRecord()
        {
            if (ParameterSetName == "All")
            {
                WriteObject(RestService.Get<AppToken>(), true);
            }
            else if (ParameterSetName == "Identity")
            {
                // Passing true unrolls the returned array, so each token is emitted separately.
                WriteObject(RestService.Get<AppToken[]>(Identity.Id, "identity", "apptoken"), true);
            }
            else
            {
                WriteObject(RestService.Get<AppToken>(Id), true);
            }
        }
    }
}
