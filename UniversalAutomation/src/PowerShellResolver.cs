/*
 * Discovers PowerShell executables by probing the PATH and a few fixed install folders, running
 * each one to ask its version. It also matches a version specifier against the versions kept in
 * the database. GetInstalledVersions reads only the disk, GetPowerShellVersion only the stored
 * list, and Parse is where version strings become comparable numbers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UniversalAutomation
{
    /// <summary>
    /// Finds the PowerShell executables of this machine and picks the stored version that a
    /// specifier such as "7", "7.6" or "7.6.10" asks for.
    /// </summary>
    public class PowerShellResolver : IPowerShellResolver
    {
        private static readonly string[] DefaultArguments = { "-NoProfile", "-NonInteractive" };
        private readonly IDatabase _database;

        public PowerShellResolver(IDatabase database)
        {
            _database = database;
        }

        public IEnumerable<PowerShellVersion> GetInstalledVersions()
        {
            var names = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? new[] { "pwsh.exe", "powershell.exe" } : new[] { "pwsh" };
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // PATH comes first, then the fixed folders, then every subfolder of the two install
            // roots; a root that does not exist adds nothing.
            var folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                .Concat(new[] { Path.Combine(home, ".dotnet", "tools"), "/usr/bin", "/usr/local/bin" })
                .Concat(SubFolders("/opt/microsoft/powershell"))
                .Concat(SubFolders(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "PowerShell")));

            // Empty PATH entries are dropped, since combining one with a name would give a path
            // relative to the working directory. The same file reached twice is probed once.
            var executables = folders.Where(m => m.Length > 0)
                .SelectMany(folder => names.Select(name => Path.Combine(folder, name)))
                .Where(File.Exists)
                .Distinct(StringComparer.Ordinal);

            var versions = new List<PowerShellVersion>();
            foreach (var executable in executables)
            {
                var version = ReadVersion(executable);
                if (version != null)
                {
                    versions.Add(new PowerShellVersion { Version = version, Path = executable, Arguments = DefaultArguments });
                }
            }
            return versions;
        }

        /// <summary>
        /// The newest stored version whose number starts with the specifier, else, for a number,
        /// the newest one that is not older than it; with no specifier, the newest of all.
        /// </summary>
        public PowerShellVersion GetPowerShellVersion(string specifier)
        {
            // Sorted newest first, so each FirstOrDefault below returns the newest match; a
            // version that does not parse sorts last.
            var versions = _database.PowerShellVersions.Get().OrderByDescending(m => Parse(m.Version)).ToList();
            if (string.IsNullOrEmpty(specifier))
            {
                return versions.FirstOrDefault();
            }
            var number = Parse(specifier);
            // Example with stored 7.6.10, 7.4.1 and 5.1: '7.4' matches 7.4.1 by prefix. '7.5'
            // matches nothing by prefix, so it falls to the newest version not older than 7.5,
            // which is 7.6.10. '7' never matches 70.x because the prefix carries the dot.
            return versions.FirstOrDefault(m => m.Version == specifier || m.Version.StartsWith(specifier + "."))
                ?? (number == null ? null : versions.FirstOrDefault(m => Parse(m.Version) >= number));
        }

        private static Version Parse(string version)
        {
            // Drops any suffix after '-' and adds '.0' to a bare major number, since Version needs
            // two parts: '7.5.0-preview.1' gives 7.5.0, and '7' gives 7.0.
            var number = version?.Split('-')[0];
            return Version.TryParse(number?.Contains('.') == true ? number : number + ".0", out var result) ? result : null;
        }

        private static IEnumerable<string> SubFolders(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder) : Enumerable.Empty<string>();
        }

        private static string ReadVersion(string executable)
        {
            try
            {
                var startInfo = new ProcessStartInfo(executable) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                foreach (var argument in DefaultArguments.Concat(new[] { "-Command", "$PSVersionTable.PSVersion.ToString()" }))
                {
                    startInfo.ArgumentList.Add(argument);
                }
                using var process = Process.Start(startInfo);
                // Output is read to its end before waiting, so a full pipe cannot stall the child
                // before it exits.
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return process.ExitCode == 0 && output.Length > 0 ? output : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
