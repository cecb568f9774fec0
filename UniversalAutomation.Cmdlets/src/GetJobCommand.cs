/*
 * Lists jobs with filtering, ordering and paging done on the server. Piped identities or scripts
 * are handled record by record in ProcessRecord, and each becomes one paged query against that
 * owner's jobs. The All and Id sets are handled once in EndProcessing. Both paths fill a
 * JobPagedViewModel from Status, OrderBy, OrderDirection and the PowerShell paging parameters.
 * They write the returned Page, preceded by a total count when -IncludeTotalCount asks for one.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAJob", DefaultParameterSetName = "All", SupportsPaging = true)]
    public class GetJobCommand : RemoteCommand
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

        [Parameter]
        public JobStatus Status { get; set; }

        [Parameter]
        [ValidateSet("Id", "StartTime", "EndTime")]
        public string OrderBy { get; set; } = "Id";
        
        [Parameter]
        public OrderDirection OrderDirection { get; set; }

        protected override void ProcessRecord()
        {
            // These two sets take no pipeline input, so they are left to EndProcessing and are not
            // run once per record.
            if (ParameterSetName == "All" || ParameterSetName == "Id")
            {
                return;
            }
            else
            {
                var pagedResult = new JobPagedViewModel();
                
                var resource = string.Empty;
                // Status is sent only when passed explicitly; otherwise the enum's default value
                // would act as a filter.
                if (MyInvocation.BoundParameters.ContainsKey("Status"))
                {
                    pagedResult.Status = Status;
                }
                if (ParameterSetName == "Identity")
                {
                    // Identity and Script are the only sets that reach this branch, so resource is
                    // always replaced; for example, Identity.Id 5 gives "identity/5/job".
                    resource = $"identity/{Identity.Id}/job";
                }
                else if (ParameterSetName == "Script")
                {
                    resource = $"script/{Script.Id}/job";
                }

                pagedResult.OrderBy = OrderBy;
                pagedResult.OrderDirection = OrderDirection;
                // Skip and First come from SupportsPaging as ulong values and are narrowed here to
                // the int fields of the view model.
                pagedResult.Skip = (int)PagingParameters.Skip;
                pagedResult.Take = (int)PagingParameters.First;

                var result = RestService.Get<JobPagedViewModel>(resource, pagedResult);
                if (PagingParameters.IncludeTotalCount)
                {
                    if (result.Total.HasValue)
                    {
                        // An accuracy of 1.0 marks the count as exact. A null Total means no count
                        // is written.
                        WriteObject(PagingParameters.NewTotalCount((ulong)result.Total.Value, 1.0));
                    }
                }
                WriteObject(result.Page, true);
            }
        }

        /// <summary>
        /// This builds the same paged request as ProcessRecord, but against the whole job list and
        /// only once.
        /// </summary>
        protected override void EndProcessing()
        {
            var pagedResult = new JobPagedViewModel();

            if (ParameterSetName == "All")
            {
                if (MyInvocation.BoundParameters.ContainsKey("Status"))
                {
                    pagedResult.Status = Status;
                }
                pagedResult.OrderBy = OrderBy;
                pagedResult.OrderDirection = OrderDirection;
                pagedResult.Skip = (int)PagingParameters.Skip;
                pagedResult.Take = (int)PagingParameters.First;
                var result = RestService.Get<JobPagedViewModel>("/job", pagedResult);
                if (PagingParameters.IncludeTotalCount)
                {
                    if (result.Total.HasValue)
                    {
                        WriteObject(PagingParameters.NewTotalCount((ulong)result.Total.Value, 1.0));
                    }
                }
                WriteObject(result.Page, true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Job>(Id), true);
            }
        }
    }
}
