/*
 * A named, typed parameter value stored on a job as text.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    public class JobParameter : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        public Job Job { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Deserializes Value from CLIXML on each read; any failure returns the raw string, so
        /// callers may get either a rebuilt object or a plain string.
        /// </summary>
        public object DeserializedValue
        {
            get
            {
                try
                {
                    return PSSerializer.Deserialize(Value);
                }
                catch
                {
                    return Value;
                }
            }
        }
    }
}
