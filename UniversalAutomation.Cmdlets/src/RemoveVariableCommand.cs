/*
 * Deletes each variable given, through the pipeline or by first position, from the server, with
 * one call per record and no output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UAVariable", DefaultParameterSetName = "All")]
    public class RemoveVariableCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Variable Variable { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Variable);
        }
    }
}
