/*
 * One changed path from a commit: directory flag, change type, commit id, committer and notes.
 */
using System;

namespace UniversalAutomation
{
    public class GitChange
    {
        public bool IsDirectory { get; set; }
        public string Path { get; set; }
        public ChangeType Type { get; set; }
        public string CommitId { get; set; }
        public string Committer { get; set; }
        public string Notes { get; set; }
    }
}
