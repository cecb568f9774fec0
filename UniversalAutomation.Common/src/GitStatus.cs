using System;

namespace UniversalAutomation
{
    /// <summary>
    /// Single record describing the repository's most recent sync. Result and ResultMessage
    /// describe only the last cycle.
    /// </summary>
    public class GitStatus : IModel
    {
        public long Id { get; set; }
        /// <summary>
        /// Latest Commit Id
        /// </summary>
        public string CommitId { get; set; }
        /// <summary>
        /// Timestamp of the last commit
        /// </summary>
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Time since last synchronization cycle
        /// </summary>
        public TimeSpan SyncTime { get; set; }
        /// <summary>
        /// Number of changes since previous commit
        /// </summary>
        public int Changes { get; set; }
        /// <summary>
        /// Verified current location of the repository
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Verified current remote of the repository
        /// </summary>
        public string Remote { get; set; }
        /// <summary>
        /// Result of last sync
        /// </summary>
        public GitStatusResult Result { get; set; }
        /// <summary>
        /// Result message of last sync
        /// </summary>
        public string ResultMessage { get; set; }
    }
}
