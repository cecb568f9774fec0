/*
 * Retrieves schedules: all of them, one by Id, or those owned by a piped identity or script. The
 * pipeline sets are answered per record in ProcessRecord; the others are answered once in
 * EndProcessing.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UASchedule", DefaultParameterSetName = "All")]
    public class GetScheduleCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Identity",
            Position = 0,
            ValueFromPipeline = true)]
        public Identity Identity { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Script",
            Position = 0,
            ValueFromPipeline = true)]
        public Script Script { get; set; }

        protected override void ProcessRecord()
        {
            // Two separate ifs work here because only one set is active per invocation, so at most
            // one of them fires for each record.
            if (ParameterSetName == "Identity")
            {
                WriteObject(RestService.Get<Schedule[]>(Identity.Id, "identity", "schedule"), true);
            }
            if (ParameterSetName == "Script")
            {
                WriteObject(RestService.Get<Schedule[]>(Script.Id, "script", "schedule"), true);
            }
        }

        /// <summary>
        /// The Identity and Script sets fall through both branches here because their results were
        /// already written record by record. Only All and Id produce output at this stage.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "All")
            {
                WriteObject(RestService.Get<Schedule>(), true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Schedule>(Id), true);
            }
        }
    }
}
