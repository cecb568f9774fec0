using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.AspNetCore.Mvc;
using UniversalAutomation.ViewModels;
using UniversalAutomationProtocol;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Jobs: starting a script, the pages of jobs, what a job wrote and asked, and stopping it.
    /// </summary>
    [Route("api/v1")]
    public class JobController : Controller
    {
        private readonly IDatabase _database;
        private readonly IJobService _jobService;
        private readonly IIdentityService _identityService;

        public JobController(IDatabase database, IJobService jobService, IIdentityService identityService)
        {
            _database = database;
            _jobService = jobService;
            _identityService = identityService;
        }

        /// <summary>
        /// Stores the job as queued and hands it to Hangfire; answers with the job's id.
        /// </summary>
        [HttpPost("script/{id:long}")]
        public async Task<ActionResult<long>> Invoke(long id, [FromBody] JobContext context)
        {
            var script = _database.Scripts.Get(id);
            if (script == null)
            {
                return NotFound();
            }
            // The check happens here, before any job row is written, so a refused call leaves
            // nothing behind.
            if (script.DisableManualInvocation)
            {
                return BadRequest($"Manual invocation of {script.Name} is disabled.");
            }

            // ScriptCommitId pins the job to the commit current at invocation. A null ErrorAction
            // in the context falls back to the script's own.
            var job = new Job
            {
                CreatedTime = DateTime.UtcNow,
                Status = JobStatus.Queued,
                Script = script,
                ScriptCommitId = script.CommitId,
                Identity = await _identityService.GetIdentityAsync(),
                AppToken = _identityService.GetAppToken(),
                Debug = context.Debug,
                ErrorAction = context.ErrorAction ?? script.ErrorAction,
                PowerShellVersion = context.PowerShellVersion,
                Notes = context.Notes,
                ComputerName = context.Computer,
                UserName = context.Credential?.UserName,
                Password = context.Credential?.Password
            };
            // A ParentJobId of -1 means there is no parent. Otherwise the parent is a stub holding
            // only its Id.
            if (context.ParentJobId != -1)
            {
                job.ParentJob = new Job { Id = context.ParentJobId };
                job.ParentLineNumber = context.LineNumber;
            }
            // The job is inserted before its parameters, since each parameter refers to it.
            _database.Jobs.Insert(job);
            foreach (var parameter in context.JobParameters)
            {
                parameter.Job = job;
                _database.JobParameters.Insert(parameter);
            }

            // The Id is copied to a local so the expression given to Hangfire captures only the
            // number, not the job entity.
            var jobId = job.Id;
            _jobService.Enqueue<ExecutionService>(m => m.Execute(jobId));
            return jobId;
        }

        [HttpGet("job")]
        public JobPagedViewModel Get([FromQuery] JobPagedViewModel viewModel) => Populate(viewModel, null);

        [HttpGet("script/{id:long}/job")]
        public JobPagedViewModel GetByScript(long id, [FromQuery] JobPagedViewModel viewModel) => Populate(viewModel, m => m.Script.Id == id);

        [HttpGet("identity/{id:long}/job")]
        public JobPagedViewModel GetByIdentity(long id, [FromQuery] JobPagedViewModel viewModel) => Populate(viewModel, m => m.Identity.Id == id);

        [HttpGet("Job/{id:long}")]
        public ActionResult<Job> Get(long id)
        {
            var job = _database.Jobs.Where(m => m.Id == id).Include(m => m.Script).Include(m => m.Identity).FirstOrDefault();
            return job ?? (ActionResult<Job>)NotFound();
        }

        /// <summary>
        /// Rows are sorted by Id in memory, after ToArray has loaded them.
        /// </summary>
        [HttpGet("job/{id:long}/output")]
        public IEnumerable<JobOutput> GetOutput(long id) => _database.JobOutput.Where(m => m.Job.Id == id).ToArray().OrderBy(m => m.Id);

        [HttpGet("job/{id:long}/parameter")]
        public IEnumerable<JobParameter> GetParameters(long id) => _database.JobParameters.Where(m => m.Job.Id == id).ToArray();

        [HttpGet("job/{id:long}/feedback")]
        public IEnumerable<JobFeedback> GetFeedback(long id) => _database.JobFeedback.Where(m => m.Job.Id == id).ToArray();

        [HttpGet("job/{id:long}/pipelineOutput")]
        public IEnumerable<JobPipelineOutput> GetPipelineOutput(long id) => _database.JobPipelineOutput.Where(m => m.Job.Id == id).ToArray().OrderBy(m => m.Id);

        [HttpPut("JobFeedback")]
        public async Task<ActionResult<JobFeedback>> PutFeedback([FromBody] JobFeedback feedback)
        {
            var current = _database.JobFeedback.Get(feedback.Id);
            if (current == null)
            {
                return NotFound();
            }
            current.Data = feedback.Data;
            current.Complete = feedback.Complete;
            // The recorded identity is the caller's, and the body's own is ignored. Only Data and
            // Complete are taken from the body.
            current.Identity = await _identityService.GetIdentityAsync();
            _database.JobFeedback.Update(current);
            return current;
        }

        /// <summary>
        /// Stops a job: a queued one ends at once, a running one is canceled on its host.
        /// </summary>
        [HttpDelete("Job/{id:long}")]
        public async Task<IActionResult> Cancel(long id)
        {
            var job = _database.Jobs.Get(id);
            if (job == null)
            {
                return NotFound();
            }
            // Only these three states can still be stopped. Any other state gets a 400 naming the
            // current status.
            if (job.Status != JobStatus.Queued && job.Status != JobStatus.Running && job.Status != JobStatus.WaitingOnFeedback)
            {
                return BadRequest($"Job {id} is {job.Status}.");
            }

            // A queued job is not running anywhere yet, so it goes straight to Canceled. Running
            // or waiting jobs go to Canceling and are told through their port.
            var running = job.Status != JobStatus.Queued;
            job.Status = running ? JobStatus.Canceling : JobStatus.Canceled;
            _database.Jobs.Update(job);
            // A port of 0 or less gives no endpoint, so only the saved status change takes effect.
            if (running && job.Port > 0)
            {
                // The address is loopback, so only a job hosted on this machine can be reached.
                var channel = new Channel($"{IPAddress.Loopback}:{job.Port}", ChannelCredentials.Insecure);
                try
                {
                    await new UniversalDashboardServer.UniversalDashboardServerClient(channel).CancelJobAsync(new nullMessage());
                }
                finally
                {
                    // The channel is shut down in finally, so it closes even when the cancel call
                    // throws. The exception still propagates.
                    await channel.ShutdownAsync();
                }
            }
            return Ok();
        }

        private JobPagedViewModel Populate(JobPagedViewModel page, System.Linq.Expressions.Expression<Func<Job, bool>> filter)
        {
            page.PopulatePage(_database, filter);
            return page;
        }
    }
}
