/*
 * Retrieves PowerShell version records from the server, either all of them or one by Id.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAPowerShellVersion", DefaultParameterSetName = "All")]
    public class GetPowerShellVersionCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        /// <summary>
        /// This runs once per invocation, and the two set names cover both sets, so exactly one
        /// branch fires.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "All")
            {
                // Passing true unrolls a returned collection into separate pipeline objects.
                WriteObject(RestService.Get<PowerShellVersion>(), true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<PowerShellVersion>(Id), true);
            }
        }
    }
}
