/*
 * Persisted server settings covering paths, polling, job limits and logging.
 */
using System;

namespace UniversalAutomation
{
    public class Settings : IModel
    {
        public long Id { get; set; }

        public string ConfigurationPath { get; set; }

        /// <summary>
        /// Starts at int.MinValue, not zero, until it is assigned.
        /// </summary>
        public int GroomDays { get; set; } = int.MinValue;

        public TimeSpan PollingInterval { get; set; }

        /// <summary>
        /// Starts at int.MaxValue, so until it is assigned the limit is the largest int.
        /// </summary>
        public int ConcurrentJobLimit { get; set; } = int.MaxValue;

        public string LoggingAzureStorageAccountConnectionString { get; set; }

        public string LoggingAzureStorageContainerName { get; set; }

        public string LoggingFilePath { get; set; }

        public string LogLevel { get; set; }

        public string DefaultPowerShellVersion { get; set; }

        public string RepositoryPath { get; set; }

        public string DatabasePath { get; set; }
    }
}
