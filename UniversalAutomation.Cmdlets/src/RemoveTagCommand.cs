/*
 * Deletes each tag given, through the pipeline or by first position, from the server, and writes
 * nothing to output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UATag", DefaultParameterSetName = "All")]
    public class RemoveTagCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Tag Tag { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Tag);
        }
    }
}
