/*
 * Like JobDayHistory, but for one script: a script id, a day and a count.
 */
using System;

namespace UniversalAutomation
{
    public class ScriptJobDayHistory
    {
        public long ScriptId;
        public DateTime JobDay;
        public int Count;
    }
}
