/*
 * Calls the server's delete for each given script paired with one tag. Scripts may arrive through
 * the pipeline, while the tag is bound once as the second argument and used for all of them.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UAScriptTag", DefaultParameterSetName = "All")]
    public class RemoveScriptTagCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Script Script { get; set; }
        [Parameter(Mandatory = true, ValueFromPipeline = false, Position = 1)]
        public Tag Tag { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Script, Tag);
        }
    }
}
