/*
 * Retrieves the stored history of one script, given either as -ScriptId or as a piped Script
 * object.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAScriptHistory")]
    public class GetScriptHistoryCommand : RemoteCommand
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
            // The piped script's Id is copied into ScriptId, so one request serves both parameter
            // sets, once per record.
            if (ParameterSetName == "ByObject")
            {
                ScriptId = Script.Id;
            }
            WriteObject(RestService.Get<Common.Models.ScriptHistory[]>(ScriptId, "script", "history"), true);
        }
    }
}
