/*
 * Serves the gRPC calls that a running job's host makes, bound to one job id, and stores each call
 * in database rows of that job. Writes become JobOutput rows, while progress and runspace reports
 * overwrite fields of the Job row. requestFeedback stores a feedback row, marks the job as
 * waiting, and polls every half second until the feedback is complete or the job is being
 * canceled.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using UniversalAutomationProtocol;

namespace UniversalAutomation
{
    /// <summary>
    /// The server's side of a running job: stores what the job's host writes and reports, and
    /// answers its questions once a user has given feedback.
    /// </summary>
    public class JobCallbackService : UniversalDashboardClientService.UniversalDashboardClientServiceBase
    {
        private readonly IDatabase _database;
        /// <summary>
        /// Each instance serves exactly one job.
        /// </summary>
        private readonly long _jobId;

        public JobCallbackService(IDatabase database, long jobId)
        {
            _database = database;
            _jobId = jobId;
        }

        public override Task<nullMessage> write(writeHostRequest request, ServerCallContext context)
        {
            _database.JobOutput.Insert(new JobOutput
            {
                Job = new Job { Id = _jobId },
                Message = request.Message,
                Data = request.Data,
                Type = Enum.TryParse(request.Type, out JobOutputType type) ? type : JobOutputType.Information,
                Timestamp = DateTime.UtcNow
            });
            return Task.FromResult(new nullMessage());
        }

        public override Task<nullMessage> reportProgress(reportProgressRequest request, ServerCallContext context)
        {
            // Each report overwrites the progress fields, so only the latest one is kept.
            var job = _database.Jobs.Get(_jobId);
            job.Activity = request.Activity;
            job.CurrentOperation = request.CurrentOperation;
            job.PercentComplete = request.PercentComplete;
            job.SecondsRemaining = request.SecondsRemaining;
            job.StatusDescription = request.StatusDescription;
            _database.Jobs.Update(job);
            return Task.FromResult(new nullMessage());
        }

        public override Task<nullMessage> reportRunspace(reportRunspaceRequest request, ServerCallContext context)
        {
            var job = _database.Jobs.Get(_jobId);
            job.RunspaceId = request.RunspaceId;
            _database.Jobs.Update(job);
            return Task.FromResult(new nullMessage());
        }

        /// <summary>
        /// The job waits on feedback until Set-UAJobFeedback completes it, or until it is stopped.
        /// </summary>
        public override async Task<requestFeedbackResponse> requestFeedback(requestFeedbackRequest request, ServerCallContext context)
        {
            var feedback = _database.JobFeedback.Insert(new JobFeedback { Job = new Job { Id = _jobId }, Message = request.Message });
            var job = _database.Jobs.Get(_jobId);
            job.Status = JobStatus.WaitingOnFeedback;
            _database.Jobs.Update(job);

            while (true)
            {
                // Uses the call's cancellation token: when the client ends the call, Delay throws
                // and the method ends with the job still WaitingOnFeedback.
                await Task.Delay(500, context.CancellationToken);
                job = _database.Jobs.Get(_jobId);
                // Canceling and Canceled both answer with Cancel set. The job's status is left as
                // it is.
                if (job.Status == JobStatus.Canceling || job.Status == JobStatus.Canceled)
                {
                    return new requestFeedbackResponse { Cancel = true };
                }
                feedback = _database.JobFeedback.Get(feedback.Id);
                if (feedback.Complete)
                {
                    job.Status = JobStatus.Running;
                    _database.Jobs.Update(job);
                    // Null data becomes an empty string because protobuf string fields do not
                    // accept null. The job goes back to Running before the answer is sent.
                    return new requestFeedbackResponse { Response = feedback.Data ?? string.Empty };
                }
            }
        }
    }
}
