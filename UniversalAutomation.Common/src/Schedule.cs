using Microsoft.Extensions.Logging;
using NodaTime;
using System;
using System.Linq;

namespace UniversalAutomation
{
    /// <summary>
    /// The schedule class uses cron patterns to determine when a job is due.
    /// The UI provides a helper to create a cron expression by selecting a timebase.
    /// Anything can be specified in the Cron textbox but only expressions matching these patterns will be save from the UI.
    /// https://crontab.guru/
    /// 
    /// The various options can also be calculated here, but parsing from time strings is
    /// is complicated.
    /// "*     *     *     *     *     command/script to be executed"
    /// Minute      0 - 59
    /// Hour        0 - 23
    /// Day         1 - 31
    /// Month       1 - 12 (or JAN-DEC)
    /// Day of week 0 - 7 (Sun-Sat or SUN-SAT)
    /// 
    /// Hourly - 0 * * * *
    /// Daily - 0 0 * * *
    /// Weekly - 0 0 * * 0
    /// Weekdays - 0 0 * * 1-5
    /// Weekends - 0 0 * * 6,0
    /// Monthly - 0 0 1 * *
    /// Yearly - 0 0 1 1 *
    /// 
    /// No restrictions on day of week: *
    /// Sundays: 0,7
    /// Mondays: 1
    /// Tuesdays: 2
    /// Wednesdays: 3
    /// Thursdays: 4
    /// Fridays: 5
    /// Saturdays: 6
    /// January: 1
    /// February: 2
    /// March: 3
    /// April: 4
    /// May: 5
    /// June: 6
    /// July :7
    /// August: 8
    /// September: 9
    /// October: 10
    /// November: 11
    /// December: 12
    /// 
    /// No restrictions: *
    /// Sunday: 0,7
    /// Monday: 1
    /// Tuesday: 2
    /// Wednesday: 3
    /// Thursday: 4
    /// Friday: 5
    /// Saturday: 6
    /// 
    /// What is a complicated, but precise schedule? Only run every two hours from 7am to 3pm?
    /// 0 7-16/2 * * *
    /// 
    /// Only on Mondays at 11am?
    /// 0 11 * * 1
    /// 
    /// On the 1st and 15th of each month at 2am?
    /// 0 2 1,15 * *
    /// 
    /// Hourly on January 1st?
    /// 0 * 1 1 *
    /// 
    /// Twice an hour between 7am and 9am Mon-Fri?
    /// 0,30 7-9 * * 1-5
    /// </summary>
    public class Schedule : IModel
    {

        public long Id { get; set; }

        public Identity Identity { get; set; }

        public AppToken AppToken { get; set; }

        public string Cron { get; set; }

        public DateTime NextExecution { get; set; }

        public string Description { get; set; }

        public Script Script { get; set; }

        public string TimeZoneString { get; set; }

        public bool Continuous { get; set; }

        public TimeSpan? Delay { get; set; }

        public string UserName { get; set; }

        public Variable Password { get; set; }

        /// <summary>
        /// This will be interpreted as UTC.
        /// </summary>
        public DateTime? OneTime { get; set; }

        /// <summary>
        /// True when at least one of OneTime, a non-empty Cron or Delay is set.
        /// </summary>
        public bool Valid
        {
            get
            {
                return (OneTime.HasValue || !string.IsNullOrEmpty(Cron) || Delay.HasValue);
            }
        }

        /// <summary>
        /// Equal when any one form matches: same non-empty Cron, same Delay or same OneTime. Two
        /// schedules for different scripts with the same cron compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var schedule = obj as Schedule;
            if (schedule == null) return false;
            if (!string.IsNullOrEmpty(schedule.Cron) && schedule.Cron == Cron) return true;
            if (schedule.Delay.HasValue && Delay.HasValue &&
                schedule.Delay.Value == Delay.Value) return true;
            if (schedule.OneTime.HasValue && OneTime.HasValue &&
                schedule.OneTime.Value == OneTime.Value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The current time zone info for this value.
        /// </summary>
        /// <returns></returns>
        public TimeZoneInfo GetTimeZoneInfo(ILogger logger)
        {
            if (string.IsNullOrEmpty(TimeZoneString))
            {
                return TimeZoneInfo.Utc;
            }
            try
            {
                var nodaTimeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(TimeZoneString);
                if (nodaTimeZone == null)
                {
                    return TimeZoneInfo.Utc;
                }
                // The offset is taken at the current instant and applied as a fixed offset. For
                // example, America/New_York read in July gives UTC-4 for every date.
                var timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(TimeZoneString, TimeSpan.FromSeconds(nodaTimeZone.GetUtcOffset(Instant.FromDateTimeUtc(DateTime.UtcNow)).Seconds),
                    TimeZoneString, TimeZoneString);
                return timeZoneInfo;
            }
            catch (Exception ex)
            {
                logger.LogWarning($"Failed to find time zone '{TimeZoneString}'. Returning UTC. Exception was {ex}");
                return TimeZoneInfo.Utc;
            }
        }
    }
}
