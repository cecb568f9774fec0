/*
 * Updates a registered PowerShell version. The current record is fetched, the bound parameters are
 * overlaid on it, and it is written back with PUT. An Id or a piped object selects the record.
 * Version and Path are rejected when passed as null or empty.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UAPowerShellVersion")]
    public class SetPowerShellVersionCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0, ParameterSetName = "PowerShellVersion")]
        public PowerShellVersion PowerShellVersion { get; set; }

        [Parameter]
        public string Version { get; set; }

        [Parameter]
        public string Path { get; set; }

        [Parameter]
        public string[] Arguments { get; set; }

        protected override void ProcessRecord()
        {

            // The piped object is only used for its Id; the stored copy is fetched fresh
            // afterwards.
            if (ParameterSetName == "PowerShellVersion")
            {
                Id = PowerShellVersion.Id;
            }

            // Uses the controller overload, so the request goes to api/v1/PowerShellVersion/{Id}.
            var currentPowerShellVersion = RestService.Get<PowerShellVersion>(Id, "PowerShellVersion");

            // Checking BoundParameters keeps an omitted Version distinct from an empty one. Only
            // the explicit empty case throws.
            if (MyInvocation.BoundParameters.ContainsKey("Version"))
            {
                if (string.IsNullOrEmpty(Version))
                {
                    throw new System.Exception("Version must not be null");
                }
                currentPowerShellVersion.Version = Version;
            }

            if (MyInvocation.BoundParameters.ContainsKey("Path"))
            {
                if (string.IsNullOrEmpty(Path))
                {
                    throw new System.Exception("Version must not be null");
                }
                currentPowerShellVersion.Path = Path;
            }

            // Replaces the whole argument array with the one passed. An explicit empty array
            // clears it, and no array check is made.
            if (MyInvocation.BoundParameters.ContainsKey("Arguments"))
            {
                currentPowerShellVersion.Arguments = Arguments;
            }

            // The PUT is only reached after all checks pass, so a thrown exception leaves the
            // server record unchanged.
            RestService.Put(currentPowerShellVersion);    // Update object
        }
    }
}
