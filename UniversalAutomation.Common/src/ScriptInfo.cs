using System.Management.Automation;
namespace UniversalAutomation
{
    /// <summary>
    /// A simple class for profiles with the most basic metadata values.
    /// This is used to return a set of useful values to the users without
    /// every exposing the script body, etc.
    /// </summary>
    public class ScriptInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public double ManualTime { get; set; }
        /// <summary>
        /// Arrays default to empty, so a new instance never has null Tags or Schedules.
        /// </summary>
        public string[] Tags { get; set; } = new string[0];
        public ScheduleInfo[] Schedules { get; set; } = new ScheduleInfo[0];
        public ScriptStatus Status { get; set; }
        public string FullPath { get; set; }
        public string RequiredPowerShellVersion { get; set; }
        public ActionPreference ErrorAction { get; set; }
        public bool DisableManualInvocation { get; set; }
    }
}
