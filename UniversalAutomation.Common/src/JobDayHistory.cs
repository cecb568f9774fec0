/*
 * Pairs a day with a count, using public fields rather than properties.
 */
using System;

namespace UniversalAutomation
{
    public class JobDayHistory
    {
        public DateTime JobDay;
        public int Count;
    }
}
