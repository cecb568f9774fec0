/*
 * Fetches the server's license through the shared REST connection and writes it to the pipeline.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UALicense")]
    public class GetLicenseCommand : RemoteCommand
    {
        protected override void ProcessRecord()
        {
            WriteObject(RestService.Get<License>());
        }
    }
}
