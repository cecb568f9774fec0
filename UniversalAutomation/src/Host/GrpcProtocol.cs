using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Management.Automation;
using System.Management.Automation.Host;
using Grpc.Core;

namespace UniversalAutomation.Host
{
    class GrpcProtocol : IProtocol, IDisposable
    {
        /// <summary>
        /// Both are set once in the constructor. The channel is the object that Dispose shuts down.
        /// </summary>
        UniversalAutomationProtocol.UniversalDashboardClientService.UniversalDashboardClientServiceClient _client = null;
        Channel _channel = null;

        public GrpcProtocol(int port)
        {
            // The loopback address means only a service on the same machine is reached. Both size
            // limits are raised to Int32.MaxValue so that large messages are not rejected by
            // gRPC's default limits.
            this._channel = new Channel($"127.0.0.1:{port}", ChannelCredentials.Insecure, new ChannelOption[]{
                new ChannelOption("grpc.max_receive_message_length", Int32.MaxValue), 
                new ChannelOption("grpc.max_send_message_length", Int32.MaxValue)
                });
            this._client = new UniversalAutomationProtocol.UniversalDashboardClientService.UniversalDashboardClientServiceClient(this._channel);
        }

        public void ReportRunspaceId(int id)
        {
            this._client.reportRunspace(new UniversalAutomationProtocol.reportRunspaceRequest() { RunspaceId = id });
        }

        public Dictionary<string, PSObject> Prompt(string caption, string message, System.Collections.ObjectModel.Collection<FieldDescription> descriptions)
        {
            // Each field is sent and answered in turn, and each answer is kept under its name.
            var dict = new Dictionary<string, PSObject>();
            foreach (var description in descriptions)
            {
                // Only the field name is sent. The caption, the message and the field types are
                // not passed on, and the reply's Cancel flag is not checked here, unlike in
                // ReadLine.
                var result = this._client.requestFeedback(new UniversalAutomationProtocol.requestFeedbackRequest() { Message = description.Name });
                // Add throws if two descriptions share a name, so a single duplicate fails the
                // whole prompt.
                dict.Add(description.Name, result.Response);
            }
            return dict;
        }

        public int PromptForChoice(string caption, string message, System.Collections.ObjectModel.Collection<ChoiceDescription> choices, int defaultChoice)
        {
            return -1;
        }

        public PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
        {
            return null;
        }

        public PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
        {
            return null;
        }
        public string ReadLine()
        {
            // The fixed text "Read-Host" is the only content of the request. The reply carries
            // either the typed text or a cancel flag.
            var result = this._client.requestFeedback(new UniversalAutomationProtocol.requestFeedbackRequest() { Message = "Read-Host" });
            // A cancel from the service is turned into an exception, so the read ends as a script
            // error instead of returning text.
            if(result.Cancel)
            {
                throw new Exception("Script cancelled");
            }
            return result.Response;
        }

        public SecureString ReadLineAsSecureString()
        {
            return null;
        }

        public void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            // The colors are dropped, so this sends the same Information message as Write(string).
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = value, Type = "Information" });
        }

        public void Write(string value)
        {
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = value, Type = "Information" });
        }

        public void WriteDebugLine(string message)
        {
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = message, Type = "Debug" });
        }

        public void WriteErrorLine(string value)
        {
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = value, Type = "Error" });
        }

        public void WriteLine(string value)
        {
            // No newline is added, so WriteLine and Write send identical requests.
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = value, Type = "Information" });
        }

        public void WriteProgress(long sourceId, ProgressRecord record)
        {
            // The numbers are copied as they are, including the -1 that ProgressRecord uses for an
            // unknown percentage or time.
            var progressOutput = new UniversalAutomationProtocol.reportProgressRequest()
            {
                PercentComplete = record.PercentComplete,
                SecondsRemaining = record.SecondsRemaining
            };
            if (!string.IsNullOrEmpty(record.Activity))
                progressOutput.Activity = record.Activity;
            if (record.Activity != null)
                progressOutput.Activity = record.Activity;
            // The null checks keep null strings out of the generated request, whose string
            // properties reject null. Any field left unset keeps its default empty value.
            if (record.CurrentOperation != null)
                progressOutput.CurrentOperation = record.CurrentOperation;
            if (record.StatusDescription != null)
                progressOutput.StatusDescription = record.StatusDescription;
            this._client.reportProgress(progressOutput);
        }

        public void WriteVerboseLine(string message)
        {
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = message, Type = "Verbose" });
        }

        public void WriteWarningLine(string message)
        {
            this._client.write(new UniversalAutomationProtocol.writeHostRequest() { Message = message, Type = "Warning" });
        }
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Wait blocks the caller until the channel has finished shutting down.
                    this._channel.ShutdownAsync().Wait();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // The class has no finalizer, so the channel is shut down only through this call.
            Dispose(true);
        }
        #endregion
    }
}
