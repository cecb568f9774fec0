using System.Linq;

namespace UniversalAutomation
{
    /// <summary>
    /// Registers the stored schedules with Hangfire again; its storage lives in memory, so a
    /// restart forgets them.
    /// </summary>
    public class JobScheduler
    {
        private readonly IDatabase _database;
        private readonly IJobService _jobService;

        public JobScheduler(IDatabase database, IJobService jobService)
        {
            _database = database;
            _jobService = jobService;
        }

        public void Schedule()
        {
            foreach (var schedule in _database.Schedules.Include(m => m.Script).ToArray())
            {
                _jobService.ScheduleJob(schedule.Script, schedule);
            }
        }
    }
}
