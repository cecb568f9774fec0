/*
 * Retrieves computers from the server, either all of them or the single one matching -Id.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAComputer", DefaultParameterSetName = "All")]
    public class GetComputerCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        /// <summary>
        /// Handled in EndProcessing because neither set reads the pipeline, so it runs once per
        /// invocation.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "All")
            {
                WriteObject(RestService.Get<Computer>(), true);
            }
            else
            {
                WriteObject(RestService.Get<Computer>(Id), true);
            }
        }
    }
}
