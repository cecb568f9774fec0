/*
 * Attaches a tag to a script by passing both objects to RestService.Post, once for each script
 * record.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Add, "UAScriptTag", DefaultParameterSetName = "All")]
    public class AddScriptTagCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ValueFromPipeline = true,
            Position = 0)]
        public Script Script { get; set; }

        [Parameter(
            Mandatory = true,
            ValueFromPipeline = false,
            Position = 1)]
        public Tag Tag { get; set; }

        /// <summary>
        /// This runs once per piped script, so piping several scripts posts the same Tag once for
        /// each of them.
        /// </summary>
        protected override void ProcessRecord()
        {
            RestService.Post(Script, Tag);
        }
    }
}
