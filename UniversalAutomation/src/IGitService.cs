using System.Collections.Generic;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    /// <summary>
    /// The repository that holds scripts, tags, variables, settings and schedules. Paths are
    /// relative to the repository and may use either separator.
    /// </summary>
    public interface IGitService
    {
        string RepositoryBasePath { get; }
        /// <summary>
        /// The commit id of HEAD, or null while the repository has no commit.
        /// </summary>
        string HeadSha { get; }
        void Initialize();
        bool HasRemote();
        void AddRemote(string name, string url);
        void Pull(string userName, string password);
        void Push(string userName, string password);
        /// <summary>
        /// Every file and directory of HEAD, as added.
        /// </summary>
        IEnumerable<GitChange> GetAllFiles();
        /// <summary>
        /// The files and directories that differ between the given commit and HEAD.
        /// </summary>
        IEnumerable<GitChange> GetChangesSinceCommit(string commitId);
        bool FileExists(string path);
        bool DirectoryExists(string path);
        string GetFileContent(string path);
        string GetFileContentAtCommit(string path, string commitId);
        IEnumerable<ScriptHistory> GetFileHistory(string path);
        void WriteFileAndCommit(string path, string content, string message, string author);
        void DeleteFileAndCommit(string path, string message, string author);
    }
}
