/*
 * Turns each stored schedule into Hangfire work and reports its next run. ScheduleJob picks the
 * kind in the order continuous, one-time, cron. The other two methods check both the recurring job
 * with the schedule's id and the background job remembered under that id, so they cover every
 * kind.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage;
using Microsoft.Extensions.Logging;

namespace UniversalAutomation
{
    /// <summary>
    /// Jobs and schedules on Hangfire. A cron schedule is a recurring job keyed by the schedule's
    /// id; a one-time schedule and each run of a continuous one are background jobs scheduled for
    /// their time, remembered under the schedule's id.
    /// </summary>
    public class JobService : IJobService
    {
        /// <summary>
        /// Maps a schedule id to the Hangfire id of its latest background job. Assigning replaces
        /// the earlier entry, so only one job per schedule is kept here. Being static, it is shared
        /// by every instance.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> ScheduledJobs = new ConcurrentDictionary<string, string>();
        private readonly ILogger _logger;

        public JobService(ILogger<JobService> logger)
        {
            _logger = logger;
        }

        public string Enqueue<T>(Expression<Func<T, Task>> job)
        {
            return BackgroundJob.Enqueue(job);
        }

        /// <summary>
        /// Checks the recurring job first, then the tracked background job while it is still in the
        /// Scheduled state. Anything else, such as an unknown id or a job already enqueued, gives
        /// DateTime.MinValue.
        /// </summary>
        public DateTime GetNextExecutionTime(string jobId)
        {
            using (var connection = JobStorage.Current.GetConnection())
            {
                var recurringJob = connection.GetRecurringJobs(new[] { jobId }).FirstOrDefault();
                if (recurringJob?.NextExecution != null)
                {
                    return recurringJob.NextExecution.Value;
                }
                if (ScheduledJobs.TryGetValue(jobId, out var backgroundJobId))
                {
                    var state = connection.GetStateData(backgroundJobId);
                    if (state?.Name == "Scheduled")
                    {
                        return JobHelper.DeserializeDateTime(state.Data["EnqueueAt"]);
                    }
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Each step does nothing when the id has no job of its kind, so one call serves all three
        /// kinds of schedule.
        /// </summary>
        public void RemoveRecurringJob(string id)
        {
            RecurringJob.RemoveIfExists(id);
            if (ScheduledJobs.TryRemove(id, out var backgroundJobId))
            {
                BackgroundJob.Delete(backgroundJobId);
            }
        }

        public void ScheduleJob(Script script, Schedule schedule)
        {
            var id = schedule.Id.ToString();
            var scheduleId = schedule.Id;
            if (schedule.Continuous)
            {
                // A null Delay counts as zero, so the first run is scheduled for now.
                ScheduledJobs[id] = BackgroundJob.Schedule<ExecutionService>(m => m.RunSchedule(scheduleId), schedule.Delay.GetValueOrDefault());
            }
            else if (schedule.OneTime.HasValue)
            {
                // A time of no kind is UTC; the store hands times back as local ones.
                var oneTime = schedule.OneTime.Value;
                // Example at UTC+2: a Local 14:00 becomes 12:00 UTC, while an Unspecified 14:00
                // stays 14:00 UTC.
                var time = new DateTimeOffset(oneTime.Kind == DateTimeKind.Local ? oneTime.ToUniversalTime() : DateTime.SpecifyKind(oneTime, DateTimeKind.Utc));
                // A time already past schedules nothing and leaves the map as it was.
                if (time > DateTimeOffset.UtcNow)
                {
                    ScheduledJobs[id] = BackgroundJob.Schedule<ExecutionService>(m => m.RunSchedule(scheduleId), time);
                }
            }
            else
            {
                RecurringJob.AddOrUpdate<ExecutionService>(id, m => m.RunSchedule(scheduleId), schedule.Cron, new RecurringJobOptions { TimeZone = schedule.GetTimeZoneInfo(_logger) });
            }
            _logger.LogDebug("Scheduled script {0} under schedule {1}", script?.Name, id);
        }
    }
}
