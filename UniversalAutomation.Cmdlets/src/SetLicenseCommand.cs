/*
 * Sends the given license key to the server in a put request carrying a new License object; the
 * cmdlet writes no output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UALicense")]
    public class SetLicenseCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Put(new License() { Key = Key });
        }
    }
}
