/*
 * Retrieves a job's pipeline output and turns each stored entry back into objects with
 * PSSerializer.Deserialize.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Linq;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAJobPipelineOutput")]
    public class GetJobPipelineOutputCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "ById")]
        public long JobId { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "ByObject",
            ValueFromPipeline = true)]
        public Job Job { get; set; }

        protected override void ProcessRecord()
        {
            if (ParameterSetName == "ByObject")
            {
                JobId = Job.Id;
            }
            // Each entry's Data is a serialized string that Deserialize rebuilds. The Select is
            // lazy and WriteObject enumerates it, so each result goes out as soon as it is
            // deserialized.
            WriteObject(RestService.Get<JobPipelineOutput[]>(JobId, "job", "pipelineOutput").Select(m => PSSerializer.Deserialize(m.Data)), true);
        }
    }
}
