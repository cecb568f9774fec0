/*
 * Hosts a gRPC service that runs one PowerShell script per ExecuteScript call in a fresh runspace
 * and returns success, errors and collected output. Start or StartTest must run first: it creates
 * the logger and the server and binds an OS-chosen localhost port; Start then blocks until
 * ShutdownServer releases it or the parent process exits. During a run, CancelJob and
 * ExecuteScript coordinate through the shared _canceled flag and _jobWaitEvent, and error events
 * set _hadErrors, which decides the outcome. Progress and error records stream out as they happen
 * through a GrpcProtocol built from the port in the request.
 */
using Grpc.Core;
using Microsoft.PowerShell;
using Serilog;
using Serilog.Sinks.AzureBlobStorage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UniversalAutomationProtocol;

namespace UniversalAutomation.Host
{
    public class EntryPoint : UniversalDashboardServer.UniversalDashboardServerBase
    {
        private Grpc.Core.Server _server;
        /// <summary>
        /// Created anew for each run; CancelJob sets it so the waiting run wakes before the script
        /// finishes.
        /// </summary>
        private ManualResetEvent _jobWaitEvent;
        /// <summary>
        /// Released by ShutdownServer to end the blocking wait in Start; StartTest never creates
        /// it.
        /// </summary>
        private ManualResetEvent _processWaitEvent;
        /// <summary>
        /// Set by CancelJob and read both when a run's wait event is created and after the wait
        /// returns.
        /// </summary>
        private bool _canceled = false;
        /// <summary>
        /// True only after StartTest, so ShutdownServer leaves the never-created process wait event
        /// alone.
        /// </summary>
        private bool _test = false;
        private ILogger _logger;
        /// <summary>
        /// Set from the error stream handler; under ErrorAction Stop it turns the run into a
        /// failure.
        /// </summary>
        private bool _hadErrors = false;

        /// <summary>
        /// Builds the session, wraps the script in a pipeline, waits for it or for cancellation,
        /// and folds the result into the response. Every exception is caught and returned as
        /// Success false with message and stack trace, so the call itself does not fault.
        /// </summary>
        public override async Task<executeScriptResponse> ExecuteScript(executeScriptRequest request, ServerCallContext context)
        {
            _logger.Verbose("ExecuteScript");

            await Task.CompletedTask;

            var response = new executeScriptResponse();

            try
            {
                // The module is loaded from the directory of the running assembly, so it must ship
                // beside it.
                var modulePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "UniversalAutomation.psm1");
                _logger.Verbose("Module path: {modulePath}", modulePath);

                var sessionState = InitialSessionState.CreateDefault2();
                // Execution policy is only set on Windows; on other platforms the default is kept.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    sessionState.ExecutionPolicy = ExecutionPolicy.Bypass;
                }

                sessionState.ImportPSModule(new Microsoft.PowerShell.Commands.ModuleSpecification[] { new Microsoft.PowerShell.Commands.ModuleSpecification(modulePath) });
                // The parent job id and then each request variable become session variables before
                // the runspace opens, so the script and the helper statements below can read them.
                sessionState.Variables.Add(new SessionStateVariableEntry("parentJobId", request.ParentId, string.Empty));

                foreach (var variable in request.Variables)
                {
                    sessionState.Variables.Add(new SessionStateVariableEntry(variable.Name, variable.Value, string.Empty));
                }

                // The host built on this protocol sends host output to the caller's port; the
                // runspace id is reported right after opening, before any command runs.
                var protocol = new GrpcProtocol(request.Port);
                using var runspace = RunspaceFactory.CreateRunspace(new AutomationHost(protocol), sessionState);
                runspace.Open();

                _logger.Verbose("Report runspace: {Id}", runspace.Id);
                protocol.ReportRunspaceId(runspace.Id);

                // Parse the script.
                ScriptBlockAst tree = ScriptBlock.Create(request.Script).Ast as ScriptBlockAst;

                // If it doesn't have a parameter block, add one.
                if (tree.ParamBlock == null && request.Parameters.Any())
                {
                    // Builds a typed param block so the request's parameters bind by name; for
                    // Name of type string and Count of type int it yields
                    // "param([string]$Name,[int]$Count)" plus a newline. A script that already
                    // declares a param block is left unchanged.
                    var paramBlock = new StringBuilder();
                    paramBlock.Append("param(");

                    foreach (var param in request.Parameters)
                    {
                        paramBlock.Append($"[{param.Type}]${param.Name},");
                    }

                    // Drops the trailing comma left by the loop; the block is only built when at
                    // least one parameter exists, so there is always one to drop.
                    paramBlock.Remove(paramBlock.Length - 1, 1);

                    paramBlock.Append(")");
                    paramBlock.AppendLine();

                    request.Script = paramBlock.ToString() + request.Script;
                }

                using (PowerShell powerShellInstance = PowerShell.Create())
                {
                    powerShellInstance.Runspace = runspace;

                    // Wait-Debugger runs as its own first statement, pausing before anything else
                    // runs.
                    if (request.Debug)
                    {
                        powerShellInstance.AddCommand("Wait-Debugger").AddStatement();
                    }

                    // Statements run in order: connect to the API, load $UAJob and $UAScript (and
                    // $UASchedule when a UAScheduleId variable was passed), then the script.
                    // Lookup failures only warn, so the script still runs.
                    powerShellInstance.AddCommand("Connect-UAServer")
                        .AddParameter("ComputerName", request.ApiUrl);

                    if (!string.IsNullOrEmpty(request.AppToken))
                    {
                        powerShellInstance.AddParameter("AppToken", request.AppToken);
                    }

                    powerShellInstance.AddStatement()
                        .AddScript("try { $UAJob = Get-UAJob -Id $UAJobId } catch { Write-Warning $_ }");

                    powerShellInstance.AddStatement()
                        .AddScript("try { $UAScript = Get-UAScript -Id $UAScriptId } catch { Write-Warning $_ }");

                    if (request.Variables.Any(m => m.Name == "UAScheduleId"))
                    {
                        powerShellInstance.AddStatement()
                            .AddScript("try { $UASchedule = Get-UASchedule -Id $UAScheduleId } catch { Write-Warning $_ }");
                    }

                    powerShellInstance.AddStatement()
                        .AddScript(request.Script);

                    // AddParameter attaches to the last added command, the script, so each value,
                    // deserialized from its CLIXML text, binds to the script's parameters.
                    foreach (var param in request.Parameters)
                    {
                        powerShellInstance.AddParameter(param.Name, PSSerializer.Deserialize(param.Value));
                    }

                    var pipelineOutput = new List<string>();
                    // AddCommand without AddStatement pipes the script's output into
                    // Out-UAPipeline and then Out-Default; the list handed over is read after the
                    // run and becomes ScriptOutput.
                    powerShellInstance.AddCommand("Out-UAPipeline")
                        .AddParameter("Collection", pipelineOutput);

                    powerShellInstance.AddCommand("Out-Default");

                    // Progress records are forwarded to the caller as they arrive rather than
                    // after the run.
                    powerShellInstance.Streams.Progress.DataAdded += (sender, args) => {
                        var outputRecord = ((PSDataCollection<ProgressRecord>)sender)[args.Index];
                        protocol.WriteProgress(0, outputRecord);
                    };

                    powerShellInstance.Streams.Error.DataAdded += (sender, args) => {

                        // Each error goes out with its script stack trace appended and raises the
                        // shared _hadErrors flag read after the run.
                        var error = ((PSDataCollection<ErrorRecord>)sender)[args.Index];
                        protocol.WriteErrorLine(error.ToString() + Environment.NewLine + error.ScriptStackTrace);
                        _hadErrors = true;

                    };

                    // Starts signaled if a cancel arrived earlier, so the wait below returns at
                    // once.
                    _jobWaitEvent = new ManualResetEvent(_canceled);

                    var asyncResult = powerShellInstance.BeginInvoke();

                    // The invocation reports Completed after each of its statements, so its end is
                    // awaited on its own handle; CancelJob sets the other.
                    WaitHandle.WaitAny(new[] { asyncResult.AsyncWaitHandle, _jobWaitEvent });

                    // Only a cancel stops the pipeline; a run that finished on its own skips this.
                    if (_canceled)
                    {
                        powerShellInstance.Stop();
                    }

                    // EndInvoke rethrows a terminating failure of the pipeline, which the catch
                    // below turns into a failed response.
                    powerShellInstance.EndInvoke(asyncResult);

                    // Collected output is attached whether or not the run then counts as failed.
                    if (pipelineOutput.Any())
                    {
                        response.ScriptOutput.AddRange(pipelineOutput.Select(m => new scriptOutput { Data = m }));
                    }

                    // Errors fail the run only under ErrorAction Stop; any other setting reports
                    // success even when errors were written.
                    if (request.ErrorAction == ScriptErrorAction.Stop)
                    {
                        if (powerShellInstance.HadErrors || _hadErrors)
                        {
                            response.Success = false;
                            return response;
                        }
                    }

                    response.Success = true;
                    return response;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Job failed. {Message} {StackTrace}", e.Message, e.StackTrace);
                response.Error = e.Message + Environment.NewLine + e.StackTrace;
                response.Success = false;
                return response;
            }
        }

        /// <summary>
        /// Only raises the flag and wakes a waiting run; the null check covers a cancel before any
        /// run has created the event. It returns without waiting for the script to stop.
        /// </summary>
        public override async Task<nullMessage> CancelJob(nullMessage request, ServerCallContext context)
        {
            _logger.Information("Cancel job requested.");

            await Task.CompletedTask;

            _canceled = true;
            _jobWaitEvent?.Set();

            return new nullMessage();
        }

        public override async Task<nullMessage> ShutdownServer(nullMessage request, ServerCallContext context)
        {
            _logger.Information("Shutdown server requested.");

            // In test mode there is no process wait event, so nothing is released.
            if (!_test)
            {
                _processWaitEvent.Set();
            }

            await Task.CompletedTask;

            return new nullMessage();
        }

        /// <summary>
        /// Blocks the calling thread for the life of the process: sets up logging, the parent
        /// watch, assembly and native library loading, then serves gRPC until ShutdownServer.
        /// </summary>
        public void Start(int parentProcessId)
        {
            _processWaitEvent = new ManualResetEvent(false);

            _logger = new LoggerConfiguration()
                .MinimumLevel.Is(Serilog.Events.LogEventLevel.Verbose)
                .WriteTo.Console()
                .CreateLogger();

            try
            {
                // If the given parent process exits, this process exits with code 1; if it cannot
                // be found, the error is only logged and the server starts anyway.
                var process = Process.GetProcessById(parentProcessId);
                process.EnableRaisingEvents = true;
                process.Exited += (sender, e) => {
                    _logger.Warning("Parent process {parentProcessId} exited. Terminating.", parentProcessId);
                    Environment.Exit(1);
                };
            }
            catch (Exception e)
            {
                _logger.Error("Failed to locate parent process. {Message}", e.Message);
            }

            _logger.Verbose("Start");

            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.OnAssemblyResolve;

            // Native binaries cannot be resolved in the same way as managed assemblies, so we have to manually load them.
            _logger.Verbose("Loading native binaries");
            NativeBinaryLoader.LoadNativeLibraries();

            // Message size limits are raised to int.MaxValue in both directions so large scripts
            // and outputs fit.
            _server = new Grpc.Core.Server(new[]
            {
                new ChannelOption("grpc.max_receive_message_length", int.MaxValue),
                new ChannelOption("grpc.max_send_message_length", int.MaxValue)
            })
            {
                // Port 0 lets the OS choose a free port; BoundPort gives the one actually bound
                // once the server has started.
                Services = { UniversalDashboardServer.BindService(this) },
                Ports = { new ServerPort("localhost", 0, ServerCredentials.Insecure) }
            };

            _logger.Verbose("Starting GRPC server.");

            _server.Start();
            _logger.Verbose("Bound port is {BoundPort}", _server.Ports.First().BoundPort);

            // Written straight to standard output in the fixed form boundport:<n>, independent of
            // the logger's format.
            Console.WriteLine("boundport:" + _server.Ports.First().BoundPort);

            _logger.Verbose("Waiting for messages.");

            // Holds here until ShutdownServer sets the event, then waits for the server to finish
            // shutting down.
            _processWaitEvent.WaitOne();

            _server.ShutdownAsync().Wait();

            _logger.Verbose("Done waiting for messages.");
        }

        /// <summary>
        /// Starts the same service without blocking and returns the bound port; unlike Start it
        /// sets no message size limits, parent watch or assembly resolver, and it sets _test so
        /// ShutdownServer skips the missing wait event.
        /// </summary>
        public int StartTest()
        {
            _logger = new LoggerConfiguration()
                .MinimumLevel.Is(Serilog.Events.LogEventLevel.Verbose)
                .WriteTo.Console()
                .CreateLogger();

            _test = true;

            NativeBinaryLoader.LoadNativeLibraries();

            _server = new Grpc.Core.Server
            {
                Services = { UniversalDashboardServer.BindService(this) },
                Ports = { new ServerPort("localhost", 0, ServerCredentials.Insecure) }
            };

            _server.Start();

            return _server.Ports.First().BoundPort;
        }
    }
}
