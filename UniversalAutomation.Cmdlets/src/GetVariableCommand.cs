/*
 * Retrieves variables stored on the server: all of them, one by Id, or one by name.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAVariable", DefaultParameterSetName = "All")]
    public class GetVariableCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Name",
            Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// This runs once in EndProcessing because no parameter takes pipeline input.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Variable>(Id), true);
            }
            else if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Variable>(Name), true);
            }
            else
            {
                // The default All set lands here, when neither -Id nor -Name was passed.
                WriteObject(RestService.Get<Variable>(), true);
            }
        }
    }
}
