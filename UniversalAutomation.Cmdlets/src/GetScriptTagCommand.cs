/*
 * Retrieves the tags attached to one script, given either as -ScriptId or as a piped Script
 * object.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAScriptTag")]
    public class GetScriptTagCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "ById")]
        public long ScriptId { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "ByObject",
            ValueFromPipeline = true)]
        public Script Script { get; set; }

        protected override void ProcessRecord()
        {
            // For piped scripts the Id is copied into ScriptId, so both sets share one request per
            // record.
            if (ParameterSetName == "ByObject")
            {
                ScriptId = Script.Id;
            }
            WriteObject(RestService.Get<Tag[]>(ScriptId, "script", "tag"), true);
        }
    }
}
