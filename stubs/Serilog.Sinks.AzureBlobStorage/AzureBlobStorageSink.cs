// Stand-in for the Serilog.Sinks.AzureBlobStorage package, which no registry serves here. It hands
// each event on to Azure.Storage.Blobs: one append blob a day in the given container.
using System;
using System.IO;
using System.Text;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
using Serilog.Sinks.AzureBlobStorage;

namespace Serilog
{
    public static class AzureBlobStorageLoggerConfigurationExtensions
    {
        public static LoggerConfiguration AzureBlobStorage(this LoggerSinkConfiguration sinkConfiguration, string connectionString, string storageContainerName,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose)
        {
            var container = new BlobServiceClient(connectionString).GetBlobContainerClient(storageContainerName);
            return sinkConfiguration.Sink(new AzureBlobStorageSink(container), restrictedToMinimumLevel);
        }
    }
}

namespace Serilog.Sinks.AzureBlobStorage
{
    public class AzureBlobStorageSink : ILogEventSink
    {
        private readonly BlobContainerClient _container;
        private readonly MessageTemplateTextFormatter _formatter = new MessageTemplateTextFormatter("{Timestamp:o} [{Level:u3}] {Message:lj}{NewLine}{Exception}");
        private readonly object _lock = new object();
        private bool _containerCreated;

        public AzureBlobStorageSink(BlobContainerClient container)
        {
            _container = container;
        }

        public void Emit(LogEvent logEvent)
        {
            var text = new StringWriter();
            _formatter.Format(logEvent, text);
            lock (_lock)
            {
                if (!_containerCreated)
                {
                    _container.CreateIfNotExists();
                    _containerCreated = true;
                }
                var blob = _container.GetAppendBlobClient($"{logEvent.Timestamp.UtcDateTime:yyyyMMdd}-log.txt");
                blob.CreateIfNotExists();
                using var content = new MemoryStream(Encoding.UTF8.GetBytes(text.ToString()));
                blob.AppendBlock(content);
            }
        }
    }
}
