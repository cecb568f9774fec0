/*
 * Sends the given settings object to the server unchanged with PUT.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UASetting")]
    public class SetSettingCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public Settings Settings { get; set; }

        protected override void ProcessRecord()
        {
            // The body goes to api/v1/Settings. The server's reply is not written to the pipeline.
            RestService.Put(Settings);    // Update object
        }
    }
}
