/*
 * Holds a schedule in one of three forms, a cron expression, a one-time date or a repeat delay,
 * plus an optional time zone name and a credential given as a user name and a password variable
 * name. The constructors each fill one form, either from a Schedule or from raw values. Valid
 * reports whether any form is set, and Equals compares forms against another ScheduleInfo or a
 * Schedule.
 */
using System;

namespace UniversalAutomation
{
    /// <summary>
    /// Generally useful class for defining a schedule
    /// </summary>
    public class ScheduleInfo
    {
        /// <summary>
        /// Continuous takes precedence and copies only Delay. Otherwise OneTime beats Cron.
        /// The credential is copied as its user name and the name of its password variable.
        /// </summary>
        public ScheduleInfo(Schedule schedule)
        {
            UserName = schedule.UserName;
            // A null Password leaves PasswordVariable null; only the variable's name is kept, not
            // the Variable itself.
            PasswordVariable = schedule.Password?.Name;
            if (schedule.Continuous)
            {
                // TimeZone stays null for continuous schedules, and Cron and OneTime stay null
                // even when the Schedule has them set.
                Delay = schedule.Delay;
            }
            else if (schedule.OneTime.HasValue)
            {
                OneTime = schedule.OneTime;
                TimeZone = schedule.TimeZoneString;
            }
            else
            {
                Cron = schedule.Cron;
                TimeZone = schedule.TimeZoneString;
            }
        }

        /// <summary>
        /// No credential is given here, so UserName and PasswordVariable stay null.
        /// </summary>
        public ScheduleInfo(DateTime oneTime, string timeZone)
        {
            OneTime = oneTime;
            TimeZone = timeZone;
        }

        public ScheduleInfo(DateTime oneTime, string timeZone, string userName, string passwordVariable)
        {
            OneTime = oneTime;
            TimeZone = timeZone;
            UserName = userName;
            PasswordVariable = passwordVariable;
        }

        public ScheduleInfo(string cron, string timeZone)
        {
            Cron = cron;
            TimeZone = timeZone;
        }

        public ScheduleInfo(string cron, string timeZone, string userName, string passwordVariable)
        {
            Cron = cron;
            TimeZone = timeZone;
            UserName = userName;
            PasswordVariable = passwordVariable;
        }

        /// <summary>
        /// TimeZone stays null with this overload.
        /// </summary>
        public ScheduleInfo(string cron)
        {
            Cron = cron;
        }

        public ScheduleInfo(string cron, string userName, string passwordVariable)
        {
            Cron = cron;
            UserName = userName;
            PasswordVariable = passwordVariable;
        }

        /// <summary>
        /// Example: 90 becomes 00:01:30.
        /// </summary>
        public ScheduleInfo(double delaySeconds)
        {
            // TimeSpan.FromSeconds throws for NaN or values too large for a TimeSpan; negative
            // values are accepted as they are.
            Delay = TimeSpan.FromSeconds(delaySeconds);
        }

        public ScheduleInfo(double delaySeconds, string userName, string passwordVariable)
        {
            Delay = TimeSpan.FromSeconds(delaySeconds);
            UserName = userName;
            PasswordVariable = passwordVariable;
        }

        public TimeSpan? Delay { get; set; }

        public string Cron { get; set; }

        public string TimeZone { get; set; }

        public string UserName { get; set; }

        public string PasswordVariable { get; set; }

        public DateTime? OneTime { get; set; }

        /// <summary>
        /// Uses the same rule as Schedule.Valid. For example, new ScheduleInfo("") sets no form and
        /// reads as invalid.
        /// </summary>
        public bool Valid {
            get
            {
                return (OneTime.HasValue || !string.IsNullOrEmpty(Cron) || Delay.HasValue);
            }
        }

        /// <summary>
        /// Accepts either a ScheduleInfo or a Schedule. True when any one form matches, using the
        /// same rules as Schedule.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var si = obj as ScheduleInfo;
            var schedule = obj as Schedule;
            // Any other type, and null, compares unequal.
            if (si == null && schedule == null) return false;
            if (si != null)
            {
                // An empty Cron on both sides is not a match, so the check falls through to Delay
                // and OneTime.
                if (!string.IsNullOrEmpty(si.Cron) && si.Cron == Cron) return true;
                if (si.Delay.HasValue && Delay.HasValue &&
                    si.Delay.Value == Delay.Value) return true;
                if (si.OneTime.HasValue && OneTime.HasValue &&
                    si.OneTime.Value == OneTime.Value) return true;
            }
            if (schedule != null)
            {
                // Time zone and credentials are ignored, so the same cron in two different time
                // zones still compares equal.
                if (!string.IsNullOrEmpty(schedule.Cron) && schedule.Cron == Cron) return true;
                if (schedule.Delay.HasValue && Delay.HasValue &&
                    schedule.Delay.Value == Delay.Value) return true;
                if (schedule.OneTime.HasValue && OneTime.HasValue &&
                    schedule.OneTime.Value == OneTime.Value) return true;
            }
            return false;
        }
    }
}
