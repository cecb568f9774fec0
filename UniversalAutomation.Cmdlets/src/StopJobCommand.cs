/*
 * Stops a job by sending DELETE to api/v1/Job/{Id} for each Job received.
 */
using System.Management.Automation;
using UniversalAutomation.Cmdlets;

namespace UniversalAutomation
{
    [Cmdlet(VerbsLifecycle.Stop, "UAJob")]
    public class StopJobCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Job Job { get; set; }

        protected override void ProcessRecord()
        {
            // Resolves to Delete<Job>, which reads the job's Id for the route.
            RestService.Delete(Job);
        }
    }
}
