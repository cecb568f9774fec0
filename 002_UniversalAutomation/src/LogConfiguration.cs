using System;
using Serilog;
using Serilog.Events;

namespace UniversalAutomation
{
    /// <summary>
    /// Points the server's Serilog logger at the settings: the level, the console, the log file
    /// when one is set and the Azure blob container when both of its settings are set.
    /// </summary>
    public class LogConfiguration : ILogConfiguration
    {
        public void Configure(Settings settings)
        {
            if (!Enum.TryParse(settings.LogLevel, true, out LogEventLevel level))
            {
                level = LogEventLevel.Information;
            }

            var configuration = new LoggerConfiguration()
                .MinimumLevel.Is(level)
                .WriteTo.Console();

            if (!string.IsNullOrEmpty(settings.LoggingFilePath))
            {
                configuration.WriteTo.File(settings.LoggingFilePath);
            }

            if (!string.IsNullOrEmpty(settings.LoggingAzureStorageAccountConnectionString) && !string.IsNullOrEmpty(settings.LoggingAzureStorageContainerName))
            {
                configuration.WriteTo.AzureBlobStorage(settings.LoggingAzureStorageAccountConnectionString, settings.LoggingAzureStorageContainerName);
            }

            var previous = Log.Logger;
            Log.Logger = configuration.CreateLogger();
            (previous as IDisposable)?.Dispose();
        }
    }
}
