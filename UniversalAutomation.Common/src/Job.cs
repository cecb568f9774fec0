/*
 * Persisted record of one script run. It links the script and the commit it ran at, the token and
 * identity that started it, the agent and target computers, and its parent job. It also holds
 * timing, status, progress fields, captured output and the parameters it ran with.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalAutomation
{
    public class Job : IModel
    {
        public long Id { get; set; }

        public DateTime CreatedTime { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public JobStatus Status { get; set; }

        public string Output { get; set; }

        public Script Script { get; set; }

        public string ScriptCommitId { get; set; }

        public AppToken AppToken { get; set; }

        public Identity Identity { get; set; }

        /// <summary>
        /// ParentJob and Children link invoked jobs to the job that ran them, so jobs form a tree.
        /// </summary>
        public Job ParentJob { get; set; }

        public int ParentLineNumber { get; set; }

        public bool Debug { get; set; }

        public string ComputerName { get; set; }

        public int Port { get; set; }

        public int ProcessId { get; set; }

        public int RunspaceId { get; set; }

        public string Activity { get; set; }

        public string CurrentOperation { get; set; }

        public int PercentComplete { get; set; }

        public int SecondsRemaining { get; set; }

        public string StatusDescription { get; set; }

        public string PowerShellVersion { get; set; }

        public Computer Agent { get; set; }

        public Computer Computer { get; set; }

        public ActionPreference ErrorAction { get; set; }
        
        public IEnumerable<Job> Children { get; set; }

        public IEnumerable<JobOutput> JobOutput { get; set; }

        public IEnumerable<JobParameter> Parameters { get; set; }

        public string Notes { get; set; }

        public string UserName { get; set; }
        /// <summary>
        /// Held as a Variable, like Credential.Password, rather than as a string.
        /// </summary>
        public Variable Password { get; set; }
    }
}
