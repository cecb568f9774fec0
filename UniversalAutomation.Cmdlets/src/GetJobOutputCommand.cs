/*
 * Retrieves the output entries of one job, identified either by -JobId or by a piped Job object.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAJobOutput")]
    public class GetJobOutputCommand : RemoteCommand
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
            // For piped jobs the Id is copied into JobId, so both sets use one request, issued
            // once for each record.
            if (ParameterSetName == "ByObject")
            {
                JobId = Job.Id;
            }
            WriteObject(RestService.Get<JobOutput[]>(JobId, "job", "output"), true);
        }
    }
}
