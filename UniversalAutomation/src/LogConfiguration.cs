using System;
using Serilog;
using Serilog.Events;
using Serilog.Extensions.Hosting;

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

            LoggerConfiguration Apply(LoggerConfiguration configuration)
            {
                configuration.MinimumLevel.Is(level).WriteTo.Console();

                if (!string.IsNullOrEmpty(settings.LoggingFilePath))
                {
                    configuration.WriteTo.File(settings.LoggingFilePath);
                }

                if (!string.IsNullOrEmpty(settings.LoggingAzureStorageAccountConnectionString) && !string.IsNullOrEmpty(settings.LoggingAzureStorageContainerName))
                {
                    configuration.WriteTo.AzureBlobStorage(settings.LoggingAzureStorageAccountConnectionString, settings.LoggingAzureStorageContainerName);
                }
                return configuration;
            }

            // The loggers that ASP.NET Core hands out keep the logger they were made from, so the
            // first one is made reloadable and later settings reload it.
            if (Log.Logger is ReloadableLogger reloadable)
            {
                reloadable.Reload(Apply);
            }
            else
            {
                Log.Logger = Apply(new LoggerConfiguration()).CreateBootstrapLogger();
            }
        }
    }
}
