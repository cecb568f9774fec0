/*
 * Blocks until a job leaves the Queued, Running and WaitingOnFeedback states, checking it with a
 * GET once a second.
 */
using System;
using System.Threading;
using System.Management.Automation;

namespace UniversalAutomation
{

    [Cmdlet(VerbsLifecycle.Wait, "UAJob")]
    public class WaitJobCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName ="ById")]
        public long JobId { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        public Job Job { get; set; }

        [Parameter]
        public Int32 Timeout { get; set; }
  
        /// <summary>
        /// Polls once a second while the job is Queued, Running or WaitingOnFeedback.
        /// </summary>
        protected override void ProcessRecord()
        {
            // A piped Job supplies its Id; its status is re-read from the server each time.
            if(ParameterSetName == "ByObject")
            {
                JobId = Job.Id;
            }
            // counter grows by 1000 per sleep, so Timeout is compared in milliseconds.
            Int32 counter = 0;
            for (var job = RestService.Get<Job>(JobId); job.Status == JobStatus.Queued || job.Status == JobStatus.Running || job.Status == JobStatus.WaitingOnFeedback; job = RestService.Get<Job>(JobId))
            {
                // The timeout is checked before each sleep. With Timeout 3000, the fourth check
                // sees 3000 and throws after about three seconds. A bound Timeout of 0 throws on
                // the first check while the job is still active.
                if (MyInvocation.BoundParameters.ContainsKey("Timeout") && (counter >= Timeout))
                {
                    throw new Exception("Timeout exceeded while waiting for job.");
                }
                Thread.Sleep(1000);
                counter += 1000;
            }
        }
    }
}
