/*
 * Deletes each identity received, from the pipeline or the first position, on the server; nothing
 * is written to output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove,"UAIdentity")]
    public class RemoveIdentityCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Identity Identity { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Identity);
        }
    }
}
