/*
 * Registers a PowerShell version with the server as a version label, an executable path and
 * optional arguments, and writes the stored record; no duplicate check is made here.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UAPowerShellVersion")]
    public class NewPowerShellVersionCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public string Version { get; set; }

        [Parameter(Mandatory = true)]
        public string Path { get; set; }

        [Parameter]
        public string[] Arguments { get; set; }

        protected override void ProcessRecord()
        {
            WriteObject(RestService.Post(new PowerShellVersion() { Version = Version, Path = Path, Arguments = Arguments }));
        }
    }
}
