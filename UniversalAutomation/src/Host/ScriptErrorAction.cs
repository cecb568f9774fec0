using System.Management.Automation;

namespace UniversalAutomation.Host
{
    /// <summary>
    /// The protocol carries a job's error action as the int value of its ActionPreference.
    /// </summary>
    public static class ScriptErrorAction
    {
        public const int Stop = (int)ActionPreference.Stop;
    }
}
