/*
 * One message a job produced, with its output type, extra data, time stamp and owning Job.
 */
using System;

namespace UniversalAutomation
{
    public class JobOutput : IModel
    {
        public long Id { get; set; }

        public string Message { get; set; }

        public JobOutputType Type { get; set; }

        public string Data { get; set; }

        public Job Job { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
