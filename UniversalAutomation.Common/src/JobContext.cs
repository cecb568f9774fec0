using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace UniversalAutomation
{
    /// <summary>
    /// The context attributes for a job at creation time
    /// </summary>
    public class JobContext
    {
        /// <summary>
        /// The id of the parent job.
        /// </summary>
        public long ParentJobId { get; set; }
        /// <summary>
        /// The line number from the parent job that's executing the child job.
        /// </summary>
        public int LineNumber { get; set; }
        /// <summary>
        /// The parameters supplied to the job.
        /// </summary>
        public List<JobParameter> JobParameters { get; set; } = new List<JobParameter>();
        /// <summary>
        /// Debug flag.
        /// </summary>
        public bool Debug { get; set; }
        /// <summary>
        /// The computer name at the time the job was created. The agent will use this as a fallback if the computer is unavailable by the time the job is executed.
        /// </summary>
        public string Computer { get; set; }
        /// <summary>
        /// Preferred behavior for a non-terminating error execution.
        /// Allowable values are ContinueError, StopError, or InquireError
        /// </summary>
        public ActionPreference? ErrorAction { get; set; }

        /// <summary>
        /// The PowerShell version (or higher) to use when executing the job.
        /// </summary>
        public string PowerShellVersion { get; set; }

        /// <summary>
        /// A note that was associated with the job creation, typically used for invoked jobs.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// A credential was supplied with user name and secret variable.
        /// </summary>
        public Credential Credential { get; set; }
    }
}
