using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Counters over the stored jobs.
    /// </summary>
    [Route("api/v1")]
    public class StatsController : Controller
    {
        private readonly IDatabase _database;

        public StatsController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("Stats")]
        public Stats Get()
        {
            var jobs = _database.Jobs.Include(m => m.Script).ToArray();
            var today = DateTime.UtcNow.Date;
            var jobsToday = jobs.Where(m => m.CreatedTime.ToUniversalTime() >= today).ToArray();
            var scheduled = jobs.Count(m => m.Notes?.StartsWith(ExecutionService.ScheduleNotes) == true);
            var newestFirst = jobs.OrderByDescending(m => m.Id).ToArray();

            return new Stats
            {
                RunningJobs = jobs.Count(m => m.Status == JobStatus.Running),
                JobsRunToday = jobsToday.Length,
                JobsFailedToday = jobsToday.Count(m => m.Status == JobStatus.Failed),
                JobsWaitingOnFeedback = jobs.Count(m => m.Status == JobStatus.WaitingOnFeedback),
                TimeSavedSeconds = jobs.Where(m => m.Status == JobStatus.Completed).Sum(m => m.Script?.ManualTime ?? 0),
                JobDayHistory = jobs.GroupBy(m => m.CreatedTime.ToUniversalTime().Date).OrderBy(m => m.Key)
                    .Select(m => new JobDayHistory { JobDay = m.Key, Count = m.Count() }).ToList(),
                ScriptJobDayHistory = jobs.Where(m => m.Script != null).GroupBy(m => new { ScriptId = m.Script.Id, Day = m.CreatedTime.ToUniversalTime().Date })
                    .OrderBy(m => m.Key.Day).Select(m => new ScriptJobDayHistory { ScriptId = m.Key.ScriptId, JobDay = m.Key.Day, Count = m.Count() }).ToList(),
                Last10Jobs = newestFirst.Take(10).ToList(),
                Last10JobsWaitingOnFeedback = newestFirst.Where(m => m.Status == JobStatus.WaitingOnFeedback).Take(10).ToList(),
                JobsFailedAllTime = jobs.Count(m => m.Status == JobStatus.Failed),
                JobsSuccessAllTime = jobs.Count(m => m.Status == JobStatus.Completed),
                JobsRunAllTime = jobs.Length,
                ScheduledJobsExecuted = scheduled,
                ManualJobsExecuted = jobs.Length - scheduled
            };
        }
    }
}
