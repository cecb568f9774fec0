/*
 * Declares job scheduling: enqueueing an expression-based job that returns an id string, looking
 * up the next run time by job id, removing a recurring job, and scheduling a script on a schedule.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Hangfire;
using Hangfire.Server;

namespace UniversalAutomation
{
    public interface IJobService
    {
        string Enqueue<T>(Expression<Func<T, Task>> job);
        DateTime GetNextExecutionTime(string jobId);
        void RemoveRecurringJob(string id);
        void ScheduleJob(Script script, Schedule schedule);
    }
}
