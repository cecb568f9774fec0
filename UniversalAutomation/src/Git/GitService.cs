/*
 * Reads and writes the git repository at one fixed full path through LibGit2Sharp, opening a new
 * Repository in each member and disposing it before returning, so only the path is kept between
 * calls. Reads take content from HEAD's commit tree, not from the working directory. Writes change
 * the working directory, stage the paths they touched and go through the shared Commit helper,
 * which skips commits that would change nothing. GetChangesSinceCommit diffs two commit trees,
 * adds directory entries found by walking both trees, and attaches to each file the newest commit
 * that changed it. Pull and Push both work with the first remote, so one must be added first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation.Git
{
    /// <summary>
    /// The repository at AgentSettings.RepositoryPath, through LibGit2Sharp. Every read is taken
    /// from a commit, so what the syncs see is what is committed.
    /// </summary>
    public class GitService : IGitService
    {
        /// <summary>
        /// The absolute repository path; each member opens it anew and holds no repository between
        /// calls.
        /// </summary>
        private readonly string _path;

        public GitService(AgentSettings settings)
        {
            // GetFullPath resolves a relative RepositoryPath against the current directory once,
            // at construction, so later changes to the current directory do not move the
            // repository.
            _path = Path.GetFullPath(settings.RepositoryPath);
        }

        public string RepositoryBasePath => _path;

        public string HeadSha
        {
            get
            {
                using var repo = new Repository(_path);
                // Tip is null while the branch has no commit, which gives null here.
                return repo.Head.Tip?.Sha;
            }
        }

        public void Initialize()
        {
            // Init runs only when no valid repository is there, so calling Initialize again keeps
            // existing history.
            if (!Repository.IsValid(_path))
            {
                Repository.Init(_path);
            }
        }

        public bool HasRemote()
        {
            using var repo = new Repository(_path);
            // Any remote counts, whatever its name.
            return repo.Network.Remotes.Any();
        }

        public void AddRemote(string name, string url)
        {
            using var repo = new Repository(_path);
            repo.Network.Remotes.Add(name, url);
        }

        public void Pull(string userName, string password)
        {
            using var repo = new Repository(_path);
            // Pull and Push always use the first remote; First throws when there is none.
            var remote = repo.Network.Remotes.First();
            // Fetches with the remote's own refspecs; with no user name the credentials handler is
            // null.
            Commands.Fetch(repo, remote.Name, remote.FetchRefSpecs.Select(m => m.Specification), new FetchOptions { CredentialsProvider = Credentials(userName, password) }, null);

            // The branch to take is chosen in this order: the configured upstream, then the remote
            // branch named like the local head (for head "main" and remote "origin",
            // "origin/main"), then any branch of that remote other than its symbolic HEAD.
            var tracked = repo.Head.TrackedBranch
                ?? repo.Branches[$"{remote.Name}/{repo.Head.FriendlyName}"]
                ?? repo.Branches.FirstOrDefault(m => m.IsRemote && m.RemoteName == remote.Name && !m.FriendlyName.EndsWith("/HEAD"));
            // When the remote has no branch, or it has no commit, there is nothing to take and
            // Pull returns without error.
            if (tracked?.Tip == null)
            {
                return;
            }

            if (repo.Head.Tip == null)
            {
                // Nothing committed here yet: take the remote branch as it is.
                var branch = repo.CreateBranch(tracked.FriendlyName.Substring(remote.Name.Length + 1), tracked.Tip);
                // Records the upstream so that the next Pull finds it as TrackedBranch, the first
                // choice.
                repo.Branches.Update(branch, m => m.TrackedBranch = tracked.CanonicalName);
                // Moves HEAD onto the new branch and fills the working directory from its tip.
                Commands.Checkout(repo, branch);
                return;
            }

            // Default merge options fast-forward when possible, otherwise make a merge commit
            // signed "System".
            var result = repo.Merge(tracked, CreateSignature("System"), new MergeOptions());
            if (result.Status == MergeStatus.Conflicts)
            {
                // The conflicting merge committed nothing, so a hard reset to HEAD drops the
                // partial merge from the index and working tree before the exception reports it.
                repo.Reset(ResetMode.Hard);
                throw new Exception($"Merging {tracked.FriendlyName} conflicts with local changes.");
            }
        }

        public void Push(string userName, string password)
        {
            using var repo = new Repository(_path);
            // A repository without commits has nothing to push.
            if (repo.Head.Tip == null)
            {
                return;
            }
            var remote = repo.Network.Remotes.First();
            // Pushes the head's ref to the same ref name on the remote.
            repo.Network.Push(remote, repo.Head.CanonicalName, new PushOptions { CredentialsProvider = Credentials(userName, password) });
            if (repo.Head.TrackedBranch == null)
            {
                // After the first push, sets the upstream to the same ref on this remote, so that
                // Pull's first choice finds it.
                repo.Branches.Update(repo.Head, m => m.Remote = remote.Name, m => m.UpstreamBranch = repo.Head.CanonicalName);
            }
        }

        public IEnumerable<GitChange> GetAllFiles()
        {
            // A null commit means no old tree, so every file and directory of HEAD comes back as
            // Added.
            return GetChangesSinceCommit(null);
        }

        public IEnumerable<GitChange> GetChangesSinceCommit(string commitId)
        {
            using var repo = new Repository(_path);
            var head = repo.Head.Tip;
            if (head == null)
            {
                // No commit yet, so there are no changes to report.
                return new GitChange[0];
            }
            var since = commitId == null ? null : repo.Lookup<Commit>(commitId);
            // ToArray walks the trees now, while the repository is still open. For a tree holding
            // only "a/b/c.txt", the directories are "a" and "a/b".
            var oldDirectories = Directories(since?.Tree, string.Empty).ToArray();
            var newDirectories = Directories(head.Tree, string.Empty).ToArray();
            // With a null old tree, the diff lists every file of HEAD as added.
            var fileChanges = repo.Diff.Compare<TreeChanges>(since?.Tree, head.Tree);
            // Only the paths that changed are looked up, so the commit walk can stop early.
            var lastCommits = LastCommits(repo, head, since, fileChanges.Select(m => m.Path).ToList());

            // Directories appear before the files in them and disappear after them.
            var changes = newDirectories.Except(oldDirectories).OrderBy(m => m.Length)
                .Select(m => CreateChange(m, true, ChangeType.Added, head, head)).ToList();
            // Each LibGit2Sharp status is parsed by name, so ChangeType needs a member named like
            // each status that occurs. A file with no commit found keeps HEAD as its committer and
            // notes.
            changes.AddRange(fileChanges.Select(m => CreateChange(m.Path, false, Enum.Parse<ChangeType>(m.Status.ToString()), head, lastCommits.GetValueOrDefault(m.Path, head))));
            // Deepest first: "a/b" (length 3) is removed before "a" (length 1).
            changes.AddRange(oldDirectories.Except(newDirectories).OrderByDescending(m => m.Length)
                .Select(m => CreateChange(m, true, ChangeType.Deleted, head, head)));
            return changes;
        }

        public bool FileExists(string path)
        {
            using var repo = new Repository(_path);
            // The indexer takes slash-separated paths and gives null when the path is missing. The
            // Blob test tells a file from a directory. Without a commit the result is false.
            return repo.Head.Tip?[Normalize(path)]?.TargetType == TreeEntryTargetType.Blob;
        }

        public bool DirectoryExists(string path)
        {
            using var repo = new Repository(_path);
            return repo.Head.Tip?[Normalize(path)]?.TargetType == TreeEntryTargetType.Tree;
        }

        public string GetFileContent(string path)
        {
            using var repo = new Repository(_path);
            // Expects the file to exist in HEAD. A missing path or a repository without commits
            // ends in an exception, so callers check FileExists first.
            return ((Blob)repo.Head.Tip[Normalize(path)].Target).GetContentText();
        }

        public string GetFileContentAtCommit(string path, string commitId)
        {
            using var repo = new Repository(_path);
            // The commit id and the path must both exist; otherwise the lookup ends in an
            // exception.
            return ((Blob)repo.Lookup<Commit>(commitId)[Normalize(path)].Target).GetContentText();
        }

        public IEnumerable<ScriptHistory> GetFileHistory(string path)
        {
            using var repo = new Repository(_path);
            if (repo.Head.Tip == null)
            {
                return new ScriptHistory[0];
            }
            // Each commit whose content of the file differs from its first parent's.
            var relativePath = Normalize(path);
            // ToList runs the query before the repository is disposed. Walking newest first, a
            // commit is listed when it has the file and its first parent lacks it or holds a
            // different blob. Commits that delete the file are not listed, and merges are compared
            // only with their first parent.
            return repo.Commits.QueryBy(new CommitFilter { IncludeReachableFrom = repo.Head, SortBy = CommitSortStrategies.Topological | CommitSortStrategies.Time })
                .Where(m => m[relativePath] != null && m.Parents.FirstOrDefault()?[relativePath]?.Target.Id != m[relativePath].Target.Id)
                .Select(m => new ScriptHistory
                {
                    CommitId = m.Sha,
                    Content = ((Blob)m[relativePath].Target).GetContentText(),
                    Author = m.Author.Name,
                    Message = m.Message.TrimEnd(),
                    Timestamp = m.Author.When.UtcDateTime
                }).ToList();
        }

        public void WriteFileAndCommit(string path, string content, string message, string author)
        {
            using var repo = new Repository(_path);
            // Turns backslashes into slashes and trims slashes from both ends: "\scripts\a.ps1"
            // becomes "scripts/a.ps1".
            var relativePath = Normalize(path);
            var fullPath = Path.Combine(_path, relativePath);
            // Creates missing parent directories, such as a new folder that holds only its
            // ".gitkeep".
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            // Null content is written as an empty file.
            File.WriteAllText(fullPath, content ?? string.Empty);
            Commands.Stage(repo, relativePath);
            Commit(repo, message, author);
        }

        /// <summary>
        /// A directory's path removes every file under it.
        /// </summary>
        public void DeleteFileAndCommit(string path, string message, string author)
        {
            using var repo = new Repository(_path);
            // Looks in HEAD, not the working directory. A path not committed there is ignored and
            // no commit is made.
            var entry = repo.Head.Tip?[Normalize(path)];
            if (entry == null)
            {
                return;
            }
            // A directory is expanded to every file under it, with full paths such as "a/b/c.txt".
            // Any other entry is removed by its own path.
            foreach (var file in entry.TargetType == TreeEntryTargetType.Tree ? Files((Tree)entry.Target, entry.Path + "/") : new[] { entry.Path })
            {
                Commands.Remove(repo, file);
            }
            Commit(repo, message, author);
        }

        private static void Commit(Repository repo, string message, string author)
        {
            // Writing what is already committed makes no commit.
            if (repo.Head.Tip != null && !repo.Diff.Compare<TreeChanges>(repo.Head.Tip.Tree, DiffTargets.Index).Any())
            {
                return;
            }
            var signature = CreateSignature(author);
            // The same signature is used as author and committer.
            repo.Commit(message, signature, signature);
        }

        /// <summary>
        /// For each path, the newest commit after since that changed it.
        /// </summary>
        private static Dictionary<string, Commit> LastCommits(Repository repo, Commit head, Commit since, ICollection<string> paths)
        {
            var result = new Dictionary<string, Commit>();
            // Walks the commits reachable from HEAD but not from since, newest first. The first
            // commit that touches a path is therefore the newest one that changed it.
            var commits = repo.Commits.QueryBy(new CommitFilter { IncludeReachableFrom = head, ExcludeReachableFrom = since, SortBy = CommitSortStrategies.Topological });
            foreach (var commit in commits)
            {
                // Stops once every path has its commit.
                if (result.Count == paths.Count)
                {
                    break;
                }
                // Each commit is diffed against its first parent only. A root commit is compared
                // with no tree, so all of its files count as changed.
                foreach (var change in repo.Diff.Compare<TreeChanges>(commit.Parents.FirstOrDefault()?.Tree, commit.Tree))
                {
                    if (paths.Contains(change.Path) && !result.ContainsKey(change.Path))
                    {
                        result[change.Path] = commit;
                    }
                }
            }
            return result;
        }

        private static GitChange CreateChange(string path, bool isDirectory, ChangeType type, Commit head, Commit lastCommit)
        {
            // CommitId is always HEAD's id. Committer and Notes come from the commit that last
            // changed the path.
            return new GitChange
            {
                Path = path,
                IsDirectory = isDirectory,
                Type = type,
                CommitId = head.Sha,
                Committer = lastCommit.Author.Name,
                Notes = lastCommit.Message.TrimEnd()
            };
        }

        private static IEnumerable<string> Directories(Tree tree, string prefix)
        {
            if (tree == null)
            {
                return Enumerable.Empty<string>();
            }
            // Recursion yields each subdirectory followed by its descendants, each with the full
            // path prefix.
            return tree.Where(m => m.TargetType == TreeEntryTargetType.Tree)
                .SelectMany(m => new[] { prefix + m.Name }.Concat(Directories((Tree)m.Target, prefix + m.Name + "/")));
        }

        private static IEnumerable<string> Files(Tree tree, string prefix)
        {
            // Flattens the tree into the full paths of its files, at every depth.
            return tree.SelectMany(m => m.TargetType == TreeEntryTargetType.Tree
                ? Files((Tree)m.Target, prefix + m.Name + "/")
                : new[] { prefix + m.Name });
        }

        private static Signature CreateSignature(string name)
        {
            // The name also serves as the email, and the time is the machine's current time.
            return new Signature(name, name, DateTimeOffset.Now);
        }

        private static CredentialsHandler Credentials(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                // No user name means no handler, so fetch and push go without credentials.
                return null;
            }
            // The same user name and password are given for any URL and credential type that is
            // asked for.
            return (url, user, types) => new UsernamePasswordCredentials { Username = userName, Password = password };
        }

        private static string Normalize(string path)
        {
            // Example: "/a\b/" becomes "a/b".
            return path.Replace('\\', '/').Trim('/');
        }
    }
}
