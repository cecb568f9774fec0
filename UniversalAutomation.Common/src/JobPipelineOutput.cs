/*
 * Pipeline output from a job, stored as CLIXML text in Data.
 */
using System;

namespace UniversalAutomation
{
    public class JobPipelineOutput : IModel
    {
        public long Id { get; set; }

        public string Type { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// Converted again on each read, so the keys differ from one read to the next; Data that
        /// cannot be parsed comes back unchanged.
        /// </summary>
        public string JsonData
        {
            get
            {
                try
                {
                    return CliXmlToJson.ToJson(Data);
                }
                catch
                {
                    return Data;
                }
            }
        }

        public Job Job { get; set; }
    }
}
