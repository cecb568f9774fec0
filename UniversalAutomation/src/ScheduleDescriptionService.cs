/*
 * Writes a one-sentence Description onto the schedule it is given.
 */
namespace UniversalAutomation
{
    /// <summary>
    /// Describes a schedule in a plain sentence built from its own fields.
    /// </summary>
    public class ScheduleDescriptionService : IScheduleDescriptionService
    {
        public void SetDescription(Schedule schedule)
        {
            var zone = string.IsNullOrEmpty(schedule.TimeZoneString) ? "UTC" : schedule.TimeZoneString;
            // Uses the same branch order as JobService.ScheduleJob, so the text names the kind
            // that actually runs. The zone, defaulting to UTC, appears only for cron, and a null
            // Delay prints as 00:00:00.
            if (schedule.Continuous)
            {
                schedule.Description = $"Runs continuously, {schedule.Delay.GetValueOrDefault()} after each run ends.";
            }
            else if (schedule.OneTime.HasValue)
            {
                schedule.Description = $"Runs once at {schedule.OneTime.Value:yyyy-MM-dd HH:mm:ss} UTC.";
            }
            else
            {
                schedule.Description = $"Runs on the cron schedule '{schedule.Cron}' in time zone {zone}.";
            }
        }
    }
}
