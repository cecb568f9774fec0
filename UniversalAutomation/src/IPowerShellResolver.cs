/*
 * Declares a list of installed PowerShell versions and a lookup of one version by a specifier
 * string.
 */
using System.Collections.Generic;

namespace UniversalAutomation
{
    public interface IPowerShellResolver
    {
        IEnumerable<PowerShellVersion> GetInstalledVersions();
        PowerShellVersion GetPowerShellVersion(string specifier);
    }
}
