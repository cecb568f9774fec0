/*
 * Fetches the server settings in ProcessRecord and writes each returned item to the pipeline.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UASetting")]
    public class GetSettingCommand : RemoteCommand
    {
        protected override void ProcessRecord()
        {
            WriteObject(RestService.Get<Settings>(), true);
        }
    }
}
