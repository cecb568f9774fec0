/*
 * Marks a job feedback record as answered and sends it back with PUT.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UAJobFeedback")]
    public class SetJobFeedbackCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public JobFeedback JobFeedback { get; set; }

        [Parameter]
        public string Response { get; set; }

        protected override void ProcessRecord()
        {
            // If Response is not passed, Data is set to null, but Complete is still set to true.
            JobFeedback.Data = Response;
            JobFeedback.Complete = true;
            // The whole object is sent to api/v1/JobFeedback; its Id identifies the record.
            RestService.Put(JobFeedback);
        }
    }
}
