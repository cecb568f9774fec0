using System;
using Hangfire;
using Microsoft.Extensions.Logging.Abstractions;

namespace UniversalAutomation
{
    /// <summary>
    /// Resolves the time zone names that schedules carry (NodaTime's ids) the way
    /// Schedule.GetTimeZoneInfo does.
    /// </summary>
    public class UaTimeZoneResolver : ITimeZoneResolver
    {
        public TimeZoneInfo GetTimeZoneById(string timeZoneId)
        {
            return new Schedule { TimeZoneString = timeZoneId }.GetTimeZoneInfo(NullLogger.Instance);
        }
    }
}
