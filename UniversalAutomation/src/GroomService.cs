/*
 * Removes jobs older than the configured number of days, together with their output, parameters,
 * pipeline output and feedback rows, and deletes the job row last. Only the first Settings row is
 * read. With no settings, or with GroomDays zero or negative, nothing is deleted.
 */
using System;
using System.Linq;

namespace UniversalAutomation
{
    /// <summary>
    /// Deletes jobs older than Settings.GroomDays, with everything stored for them.
    /// </summary>
    public class GroomService
    {
        private readonly IDatabase _database;

        public GroomService(IDatabase database)
        {
            _database = database;
        }

        public void Groom()
        {
            var settings = _database.Settings.FirstOrDefault();
            if (settings == null || settings.GroomDays <= 0)
            {
                return;
            }

            // With GroomDays 30, the cutoff is 30 days before now in UTC. CreatedTime is compared
            // with it as stored, so it is expected to be in UTC.
            var before = DateTime.UtcNow.AddDays(-settings.GroomDays);
            // ToArray fixes the set of jobs before any rows are deleted.
            foreach (var job in _database.Jobs.Where(m => m.CreatedTime < before).ToArray())
            {
                // Rows that point to the job are deleted first, so none are left referring to a
                // removed job.
                foreach (var item in _database.JobOutput.Where(m => m.Job.Id == job.Id).ToArray()) _database.JobOutput.Delete(item);
                foreach (var item in _database.JobParameters.Where(m => m.Job.Id == job.Id).ToArray()) _database.JobParameters.Delete(item);
                foreach (var item in _database.JobPipelineOutput.Where(m => m.Job.Id == job.Id).ToArray()) _database.JobPipelineOutput.Delete(item);
                foreach (var item in _database.JobFeedback.Where(m => m.Job.Id == job.Id).ToArray()) _database.JobFeedback.Delete(item);
                _database.Jobs.Delete(job);
            }
        }
    }
}
