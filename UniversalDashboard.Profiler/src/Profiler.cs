using System;
using StackExchange.Profiling;

namespace UniversalDashboard
{
    public static class Profiler
    {
        /// <summary>
        /// Wraps MiniProfiler's current Step; disposing the returned object ends the timed step.
        /// </summary>
        public static IDisposable Step(string name)
        {
            return MiniProfiler.Current.Step(name);
        }
    }
}
