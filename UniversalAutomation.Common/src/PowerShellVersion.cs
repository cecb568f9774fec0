/*
 * An installed PowerShell version, with its version string, executable path and launch arguments.
 */
using System;

namespace UniversalAutomation
{
    public class PowerShellVersion : IModel
    {
        public long Id { get; set; }

        public string Version { get; set; }

        public string Path { get; set; }

        public string[] Arguments { get; set; }

        /// <summary>
        /// Shown as its version string.
        /// </summary>
        public override string ToString()
        {
            return Version;
        }
    }
}
