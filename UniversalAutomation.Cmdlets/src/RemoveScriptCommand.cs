/*
 * Deletes each script given, through the pipeline or as the first argument, from the server; the
 * cmdlet writes nothing back.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UAScript", DefaultParameterSetName = "All")]
    public class RemoveScriptCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Script Script { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Script);
        }
    }
}
