/*
 * Deletes each schedule given, through the pipeline or by position, from the server, with one call
 * per record and no output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UASchedule")]
    public class RemoveScheduleCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Schedule Schedule { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(Schedule);
        }
    }
}
