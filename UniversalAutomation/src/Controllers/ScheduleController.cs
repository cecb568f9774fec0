using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Schedules live in their script's metadata file; each comes back with its description and
    /// its next run.
    /// </summary>
    [Route("api/v1")]
    public class ScheduleController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;
        private readonly IIdentityService _identityService;
        private readonly IJobService _jobService;
        private readonly IScheduleDescriptionService _scheduleDescriptionService;

        public ScheduleController(IDatabase database, IGitSyncService gitSyncService, IIdentityService identityService, IJobService jobService, IScheduleDescriptionService scheduleDescriptionService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
            _identityService = identityService;
            _jobService = jobService;
            _scheduleDescriptionService = scheduleDescriptionService;
        }

        [HttpGet("Schedule")]
        public IEnumerable<Schedule> Get() => Describe(Query().ToArray());

        /// <summary>
        /// The filter runs before Describe, so at most one schedule gets a description and a
        /// next-run lookup.
        /// </summary>
        [HttpGet("Schedule/{id:long}")]
        public ActionResult<Schedule> Get(long id) => Describe(Query().Where(m => m.Id == id).ToArray()).FirstOrDefault() ?? (ActionResult<Schedule>)NotFound();

        [HttpGet("script/{id:long}/schedule")]
        public IEnumerable<Schedule> GetByScript(long id) => Describe(Query().Where(m => m.Script.Id == id).ToArray());

        [HttpGet("identity/{id:long}/schedule")]
        public IEnumerable<Schedule> GetByIdentity(long id) => Describe(Query().Where(m => m.Identity.Id == id).ToArray());

        [HttpPost("Schedule")]
        public async Task<ActionResult<Schedule>> Post([FromBody] Schedule schedule)
        {
            if (schedule.Script == null || _database.Scripts.Get(schedule.Script.Id) == null)
            {
                return NotFound();
            }
            schedule.Identity = await _identityService.GetIdentityAsync();
            _gitSyncService.Set(schedule);
            // The saved schedule is found again by Equals against the posted one, among that
            // script's schedules. If several match, the last is taken, and null if none.
            return Describe(Query().Where(m => m.Script.Id == schedule.Script.Id).ToArray()).LastOrDefault(m => m.Equals(schedule));
        }

        [HttpDelete("Schedule/{id:long}")]
        public async Task<IActionResult> Delete(long id)
        {
            var schedule = _database.Schedules.Get(id);
            if (schedule == null)
            {
                return NotFound();
            }
            // The caller's identity is set on the schedule before it is handed to the sync for
            // removal.
            schedule.Identity = await _identityService.GetIdentityAsync();
            _gitSyncService.Remove(schedule);
            return Ok();
        }

        private IUaQueryable<Schedule> Query() => _database.Schedules.Include(m => m.Script).Include(m => m.Identity);

        /// <summary>
        /// ToList runs every description at once. A lazy Select would repeat SetDescription and the
        /// next-run lookup on each enumeration.
        /// </summary>
        private IEnumerable<Schedule> Describe(IEnumerable<Schedule> schedules)
        {
            return schedules.Select(m =>
            {
                _scheduleDescriptionService.SetDescription(m);
                // The next run is looked up under the schedule's Id as a string.
                m.NextExecution = _jobService.GetNextExecutionTime(m.Id.ToString());
                return m;
            }).ToList();
        }
    }
}
