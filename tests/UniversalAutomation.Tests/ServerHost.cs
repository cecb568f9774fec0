/*
 * Runs the built server as a child process, one per instance, in a new temp folder on a free
 * loopback port, and lets tests run cmdlet scripts against it. Start launches the process and
 * blocks until it answers HTTP. Stop asks it to exit through its alive endpoint, and Dispose kills
 * it if it is still running and then deletes the folder. Invoke builds a new in-process PowerShell
 * for each call, with the module loaded and every UA cmdlet's ComputerName set to this server.
 * Single, Many and WaitFor unwrap or poll that result.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UniversalAutomation.Tests
{
    /// <summary>
    /// The server, started from its output folder as a user starts it, on a free port and in a
    /// folder of its own; the cmdlets run against it in a runspace of this process.
    /// </summary>
    public class ServerHost : IDisposable
    {
        /// <summary>
        /// Passed as --JwtSigningKey on each start.
        /// </summary>
        public const string SigningKey = "a signing key that is long enough for HS256";

        /// <summary>
        /// The configuration folder name is read from the parent of the test's base directory, so
        /// the server built in the same configuration is started.
        /// </summary>
        public static readonly string OutputFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..",
            "UniversalAutomation", "bin", new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0"));

        private readonly string[] _arguments;
        private Process _process;

        public ServerHost(params string[] arguments)
        {
            _arguments = arguments;
            // The working directory of every start, holding the server's Repository.
            Folder = Directory.CreateTempSubdirectory("ua").FullName;
            // Chosen once per instance, so a Start after Stop reuses the port.
            Port = FreePort();
            Start();
        }

        public string Folder { get; }
        public int Port { get; }
        public string Url => $"http://localhost:{Port}";
        public string Repository => Path.Combine(Folder, "Repository");

        public void Start()
        {
            var startInfo = new ProcessStartInfo(Path.Combine(OutputFolder, "UniversalAutomation")) { WorkingDirectory = Folder, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { "--Port", Port.ToString(), "--JwtSigningKey", SigningKey }.Concat(_arguments))
            {
                startInfo.ArgumentList.Add(argument);
            }
            _process = Process.Start(startInfo);
            // The handlers discard lines; reading asynchronously drains both pipes, so the server
            // never blocks writing to them.
            _process.OutputDataReceived += (sender, args) => { };
            _process.ErrorDataReceived += (sender, args) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Returns on the first HTTP response, waiting up to two minutes.
            WaitUntilAnswering(Port, _process);
        }

        public void Stop()
        {
            using (var client = new HttpClient())
            {
                client.DeleteAsync(Url + "/api/v1/alive").Result.EnsureSuccessStatusCode();
            }
            // After the DELETE on the alive endpoint, the server must exit within 30 s.
            Assert.True(_process.WaitForExit(30000));
        }

        /// <summary>
        /// Runs a script with the cmdlets, connected to this server; any error fails.
        /// </summary>
        public Collection<PSObject> Invoke(string script, params object[] arguments)
        {
            var state = InitialSessionState.CreateDefault2();
            state.ImportPSModule(typeof(RestService).Assembly.Location);
            using var shell = PowerShell.Create(state);
            // $PSDefaultParameterValues gives ComputerName to every command matching *-UA*. It is
            // set in its own statement first, and the arguments added below bind to the test's
            // script, which reads them as $args.
            shell.AddScript($"$PSDefaultParameterValues['*-UA*:ComputerName'] = '{Url}'").AddStatement().AddScript(script);
            foreach (var argument in arguments)
            {
                shell.AddArgument(argument);
            }
            var output = shell.Invoke();
            if (shell.HadErrors)
            {
                // Non-terminating errors don't make Invoke throw, so HadErrors turns them into one
                // exception whose message joins all error records.
                throw new Exception(string.Join(Environment.NewLine, shell.Streams.Error));
            }
            return output;
        }

        /// <summary>
        /// Throws unless exactly one object is written, then casts its BaseObject.
        /// </summary>
        public T Single<T>(string script, params object[] arguments) => (T)Invoke(script, arguments).Single().BaseObject;

        public T[] Many<T>(string script, params object[] arguments) => Invoke(script, arguments).Select(m => (T)m.BaseObject).ToArray();

        /// <summary>
        /// Polls a script until its result holds, for work the server finishes in the background.
        /// </summary>
        public T WaitFor<T>(string script, Func<T, bool> condition, int seconds = 60)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                // Only the first output is tested, and no output gives null, so conditions use m?.
                // for classes. After the deadline the last result is returned rather than thrown,
                // and the caller's assertion decides.
                var result = (T)Invoke(script).FirstOrDefault()?.BaseObject;
                if (condition(result) || DateTime.UtcNow > until)
                {
                    return result;
                }
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            // Killed only if Stop hasn't already ended it.
            if (!_process.HasExited)
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// One server that the tests of a class share.
        /// </summary>
        public sealed class Shared : ServerHost
        {
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is released at once so the server can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitUntilAnswering(int port, Process process)
        {
            using var client = new HttpClient();
            var until = DateTime.UtcNow.AddMinutes(2);
            while (true)
            {
                // Each attempt first checks the process, so a server that crashed fails the wait
                // at once.
                Assert.False(process.HasExited, "The server exited.");
                try
                {
                    // Any HTTP response, even an error status, counts as answering. Only a failed
                    // connection is retried, every 300 ms until two minutes pass, after which the
                    // exception propagates.
                    client.GetAsync($"http://localhost:{port}/").GetAwaiter().GetResult();
                    return;
                }
                catch (HttpRequestException) when (DateTime.UtcNow < until)
                {
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Runs a script in pwsh, as a user does, and answers what it wrote.
        /// </summary>
        public static string Pwsh(string script, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo("pwsh") { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
            // With $ErrorActionPreference set to Stop, an error ends the command with a nonzero
            // exit code, and plain-text rendering keeps ANSI escapes out of the output.
            foreach (var argument in new[] { "-NoProfile", "-NonInteractive", "-Command", "$ErrorActionPreference = 'Stop'; $PSStyle.OutputRendering = 'PlainText'; " + script })
            {
                startInfo.ArgumentList.Add(argument);
            }
            using var process = Process.Start(startInfo);
            // Standard error is read in the background while standard output is read to its end,
            // so neither pipe fills up and stalls the process.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // On failure, the message holds both output and error text.
            Assert.True(process.ExitCode == 0, output + error.Result);
            return output;
        }
    }
}
