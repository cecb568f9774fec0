/*
 * Deletes each PowerShell version record passed in, through the pipeline or as the first argument,
 * from the server, and writes no output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove,"UAPowerShellVersion")]
    public class RemovePowerShellVersionCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public PowerShellVersion PowerShellVersion { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(PowerShellVersion);
        }
    }
}
