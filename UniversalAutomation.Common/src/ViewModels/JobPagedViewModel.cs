/*
 * Fills a page of jobs from the database using a status filter, an optional extra predicate and
 * paging settings, and turns those settings back into query parameters. PopulatePage picks a base
 * query from Status, requests each job's Script, applies the caller's filter, records Total before
 * paging, and then either pages by a sorted column or returns every match. ToQueryParameters
 * writes only the settings that are set, so unset ones add no key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
namespace UniversalAutomation.ViewModels
{
	public class JobPagedViewModel : PagedViewModel<Job>
	{
		public JobStatus? Status { get; set; }

		/// <summary>
		/// Only Status counts as a filter property; paging fields are tested separately by
		/// HasPageProperties.
		/// </summary>
		internal bool HasFilterProperties => Status.HasValue;

		public override void PopulatePage(IDatabase database, Expression<Func<Job, bool>> filter = null)
		{
			IUaQueryable<Job> queryable = null;

			if (Status.HasValue)
			{
				// Active and Historical are groups rather than single states, so each expands to
				// several statuses; any other value matches exactly.
				if (Status.Value == JobStatus.Active)
				{
					queryable = database.Jobs.Where(m => m.Status == JobStatus.Running || m.Status == JobStatus.Canceling || m.Status == JobStatus.WaitingOnFeedback || m.Status == JobStatus.Queued);
				}
				else if(Status.Value == JobStatus.Historical)
				{
					queryable = database.Jobs.Where(m => m.Status == JobStatus.Canceled || m.Status == JobStatus.Failed || m.Status == JobStatus.Completed);
				}
				else
				{
					// The expression captures this instance rather than a constant, so Status is
					// read from the object when the query is evaluated.
					queryable = database.Jobs.Where(m => m.Status == Status.Value);
				}
			}
			else
			{
				queryable = database.Jobs;
			}

			// Applied on every path, whichever base query was chosen above.
			queryable = queryable.Include(m => m.Script);

			if (filter != null)
			{
				queryable = queryable.Where(filter);
			}

			// Total counts matches after filtering but before paging; e.g. 57 matches with Take 10
			// gives Total 57 and a Page of at most 10.
			Total = queryable.Count();

			// If Take is 0 or OrderBy is empty, paging is skipped and Page holds all matches,
			// however many there are.
			if (HasPageProperties)
			{
				// OrderBy is compared case-insensitively, so "starttime" selects StartTime.
				if (OrderBy.Equals("Id", StringComparison.OrdinalIgnoreCase))
				{
					Page = queryable.Page(m => m.Id, OrderDirection, Skip.Value, Take.Value);
				}

				else if (OrderBy.Equals("StartTime", StringComparison.OrdinalIgnoreCase))
				{
					Page = queryable.Page(m => m.StartTime, OrderDirection, Skip.Value, Take.Value);
				}

				else if (OrderBy.Equals("EndTime", StringComparison.OrdinalIgnoreCase))
				{
					Page = queryable.Page(m => m.EndTime, OrderDirection, Skip.Value, Take.Value);
				}
				else
				{
					// Any other column pages by Id.
					Page = queryable.Page(m => m.Id, OrderDirection, Skip.Value, Take.Value);
				}
			}
			else
			{
				// ToArray runs the query here, so Page holds results rather than a query still to
				// run.
				Page = queryable.ToArray();
			}
		}

		public override Dictionary<string, string> ToQueryParameters()
		{
			var returnValue = new Dictionary<string, string>();

			if(Status.HasValue)
			{
				// Written by enum name, e.g. "WaitingOnFeedback".
				returnValue.Add("Status", Status.Value.ToString());
			}

			if(Skip.HasValue)
			{
				returnValue.Add("Skip", Skip.Value.ToString());
			}

			if(Take.HasValue)
			{
				returnValue.Add("Take", Take.Value.ToString());
			}

			// OrderDirection has no unset state, so it is written only with OrderBy; otherwise
			// every result would carry Descending.
			if(!string.IsNullOrEmpty(OrderBy))
			{
				returnValue.Add("OrderBy", OrderBy);
				returnValue.Add("OrderDirection", OrderDirection.ToString());
			}

			return returnValue;
		}
	}
}
