/*
 * Snapshot of job counts and histories, stored like other models under a long Id. The two job
 * lists start empty, so callers can add to them without a null check.
 */
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
namespace UniversalAutomation
{
	public class Stats : IModel
	{
		public long Id { get; set; }
		public int RunningJobs { get; set; }
		public int JobsRunToday { get; set; }
		public int JobsFailedToday { get; set; }
		public int JobsWaitingOnFeedback { get; set; }
		public double TimeSavedSeconds { get; set; }
		/// <summary>
		/// Unlike the job lists below, these history lists have no initializer and stay null unless
		/// assigned.
		/// </summary>
		public List<JobDayHistory> JobDayHistory { get; set; }
		public List<ScriptJobDayHistory> ScriptJobDayHistory { get; set; }
		public List<Job> Last10Jobs { get; set; } = new List<Job>();
		public List<Job> Last10JobsWaitingOnFeedback { get; set; } = new List<Job>();
		public int JobsFailedAllTime { get; set; }
		public int JobsSuccessAllTime { get; set; }
		public int JobsRunAllTime { get; set; }
		public int ScheduledJobsExecuted { get; set; }
		public int ManualJobsExecuted { get; set; }
	}
}
