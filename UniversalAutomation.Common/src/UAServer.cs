/*
 * Stops a server held either as a child Process or as an in-process PowerShell instance. Stop
 * kills the process, or sends it Ctrl+C through the Win32 console and waits for it to exit.
 * Otherwise it stops and disposes the PowerShell instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management.Automation;
using System.ComponentModel;

namespace UniversalAutomation
{
    public class UAServer
    {
        private PowerShell _ps;
        private Process _process;

        /// <summary>
        /// Shared slot for one instance; nothing in this class sets it.
        /// </summary>
        public static UAServer Instance { get; set; }

        // Managing windows shell is painful in .net core.
        // https://github.com/dotnet/corefx/issues/30213

        // Signatures for win32 console interop
        private delegate bool ConsoleCtrlDelegate(uint CtrlType);

        // Enumerated type for the control messages sent to the handler routine
        private const int CTRL_C_EVENT = 0;

        // P/Invoke required:
        [DllImport("kernel32.dll")]
        private static extern bool GenerateConsoleCtrlEvent(uint dwCtrlEvent, uint dwProcessGroupId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AttachConsole(uint dwProcessId);

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool FreeConsole();

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern int GetLastError();

        [DllImport("kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(ConsoleCtrlDelegate HandlerRoutine, bool Add);

        public UAServer(PowerShell ps)
        {
            _ps = ps;
        }

        public UAServer(Process process)
        {
            _process = process;
        }

        public void Stop(bool force)
        {
            if (_process != null)
            {
                // Force kills the process at once and returns before the PowerShell branch.
                if (force)
                {
                    _process.Kill();
                    return;
                }
                else
                {
                    // Attaching to the target's console lets this process send it console control
                    // events; if attaching fails, the Win32 error code is thrown.
                    if (AttachConsole((uint)_process.Id))
                    {
                        // A null handler with true makes this process ignore Ctrl+C, because the
                        // event sent below also reaches this process once it shares the console.
                        SetConsoleCtrlHandler(null, true);
                        try
                        {
                            // Process group 0 sends Ctrl+C to every process on the console; if
                            // sending fails, Stop returns without waiting or reaching the
                            // PowerShell branch.
                            if (!GenerateConsoleCtrlEvent(CTRL_C_EVENT, 0))
                            {
                                Console.WriteLine("Failed to send event");
                                return;
                            }

                            // Blocks until the process exits, with no timeout.
                            _process.WaitForExit();
                            _process.Dispose();
                        }
                        finally
                        {
                            // Must not leave the shell handler disabled
                            FreeConsole();
                            SetConsoleCtrlHandler(null, false);
                        }
                    }
                    else
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
            }

            // Setting the field to null makes later calls skip this block.
            if (_ps != null)
            { 
                _ps.Stop();
                _ps.Dispose();
                _ps = null;
            }
        }
    }
}
