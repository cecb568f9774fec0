using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace UniversalAutomation
{
    /// <remarks>
    /// This is a synchronous, blocking class.
    /// </remarks>
    public class GitSyncService : IGitSyncService
    {
        private readonly IGitService _gitService;
        private readonly IDatabase _database;
        private readonly ILogger _logger;
        private readonly AgentSettings _settings;
        private readonly IEnumerable<IEntitySync> _entitySyncs;

        public GitSyncService(IGitService gitService, AgentSettings settings, IDatabase database, ILogger<GitSyncService> logger, IEnumerable<IEntitySync> entitySyncs)
        {
            _gitService = gitService;
            _settings = settings;
            _database = database;
            _logger = logger;
            _entitySyncs = entitySyncs;
        }

        /// <summary>
        /// Object that we lock on during sync operations. Use a static property to make sure that lock is on a process level rather than class instance.
        /// </summary>
        private static object SyncLock = new object();
        private static object WriteLock = new object();

        public void Sync()
        {
            lock (SyncLock)
            {
                try
                {
                    // Errors are only logged here, so callers of Sync, Set and Remove never see a
                    // sync failure.
                    TrySync();
                }
                catch (Exception ex)
                {
                    _logger.LogError("Failed to sync: {0} {1}", ex.Message, ex.StackTrace);
                }
            }
        }

        public void Set(object obj)
        {
            // This is a lazy query, so Any and the foreach each run the filter. Types must match
            // exactly, so a subclass instance does not match a handler registered for its base
            // type.
            var entitySyncs = _entitySyncs.Where(m => m.EntityType == obj.GetType()).OrderBy(m => m.Priority);

            if(!entitySyncs.Any())
            {
                throw new Exception($"Unknown entity type: {obj.GetType()}");
            }

            lock (SyncLock)
            {
                foreach(var entitySync in entitySyncs)
                {
                    entitySync.Set(obj);
                    // Sync takes SyncLock again, but C# locks are re-entrant for the same thread,
                    // so this does not deadlock. Each handler's write gets its own full pull, push
                    // and apply pass.
                    Sync();
                }
            }
        }

        public void Remove(object obj)
        {
            var entitySyncs = _entitySyncs.Where(m => m.EntityType == obj.GetType()).OrderBy(m => m.Priority);

            if(!entitySyncs.Any())
            {
                throw new Exception($"Unknown entity type: {obj.GetType()}");
            }

            lock (SyncLock)
            {
                foreach(var entitySync in entitySyncs)
                {
                    entitySync.Remove(obj);
                    Sync();
                }
            }
        }

        private void TrySync()
        {
            _logger.LogDebug("Starting sync...");

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Pull all the latest commits from the remote (if we have a remote and one was configured)
            if(_gitService.HasRemote())
            {
                _logger.LogDebug("Git has remote. Starting pull");
                _gitService.Pull(_settings.GitRemoteUserName, _settings.GitRemotePassword);
            }
            else if(_settings.GitRemote != null)
            {
                _logger.LogDebug("Git doesn't have remote but one is configured. Configuring remote in git.");
                _gitService.AddRemote("origin", _settings.GitRemote);

                // A failed first pull from a new remote is only a warning, so the push below still
                // runs.
                try
                {
                    _gitService.Pull(_settings.GitRemoteUserName, _settings.GitRemotePassword);
                }
                catch(Exception ex)
                {
                    _logger.LogWarning("Failed to pull from new remote. {0}", ex.Message);
                }
            }

            if(_gitService.HasRemote())
            {
                _logger.LogDebug("Git has remote. Starting push");
                // The push runs on every sync, even when HEAD is already recorded and nothing is
                // applied.
                _gitService.Push(_settings.GitRemoteUserName, _settings.GitRemotePassword);
            }

            // check if the current HEAD is in our history, if so then ignore
            if(_database.GitStatus.Where(m => m.CommitId == _gitService.HeadSha).Exists())
            {
                _logger.LogDebug("No changes.");
                return;
            }

            // find the last commit we applied without failure to know where to diff from, so a
            // failed commit's changes are applied again with the next one
            var lastStatus = _database.GitStatus.Get().Where(m => m.Result == GitStatusResult.Success).OrderByDescending(m => m.Timestamp).FirstOrDefault();

            var newStatus = new GitStatus();
            newStatus.Timestamp = DateTime.UtcNow;

            IEnumerable<GitChange> changes;
            if(lastStatus == null)
            {
                _logger.LogDebug("First sync. Getting all files.");
                changes = _gitService.GetAllFiles();
            }
            else
            {
                _logger.LogDebug("Getting changes since {0}", lastStatus.CommitId);
                changes = _gitService.GetChangesSinceCommit(lastStatus.CommitId);
            }
            // Count enumerates the changes, and each handler's loop enumerates them again. If the
            // sequence is lazy, git is read once per pass.
            newStatus.Changes = changes.Count();
            newStatus.CommitId = _gitService.HeadSha;
            newStatus.Location = _gitService.RepositoryBasePath;
            newStatus.Remote = _settings.GitRemote;

            _logger.LogDebug("Latest commit Id: {0}, Number of changes since last sync: {1}", newStatus.CommitId, newStatus.Changes);

            var result = GitStatusResult.Running;
            var resultMessage = string.Empty;

            try
            {
                // Every handler receives every change, not only changes for its own entity type.
                // Priority order decides which handler goes first.
                foreach(var entitySync in _entitySyncs.OrderBy(m => m.Priority))
                {                
                    // add or delete everything returned by git
                    // order tries to group everything in one kind of entity type at a time to make it less likely to fail due to foreign keys etc
                    foreach(var change in changes)
                    {
                        entitySync.Sync(change);
                    }
                }

                result = GitStatusResult.Success;

                resultMessage = $"Latest commit Id: {newStatus.CommitId}, Number of changes since last sync: {newStatus.Changes}";
            }
            catch(Exception ex)
            {
                // The error is stored rather than rethrown, so the status row is still written.
                // Changes applied by earlier handlers stay in place.
                resultMessage = ex.Message;
                result = GitStatusResult.Failed;
            }

            // before we write anything, check if anything is older than a day and delete before we write the new thing
            var removeDateTime = DateTime.UtcNow.AddDays(-1);
            // The rows are materialised before deleting, so the query is not enumerated while rows
            // are removed. The cutoff is 24 hours before now in UTC; a run at 10:00 removes rows
            // older than 10:00 the previous day. The row diffed from stays.
            var oldStatuses = _database.GitStatus.Where(m => m.Timestamp < removeDateTime).ToList().Where(m => m.Id != lastStatus?.Id);
            foreach(var old in oldStatuses)
            {
                _database.GitStatus.Delete(old);
            }

            _logger.LogDebug("Sync took: {0}", stopwatch.Elapsed);

            newStatus.SyncTime = stopwatch.Elapsed;
            newStatus.Result = result;
            newStatus.ResultMessage = resultMessage;
            newStatus = _database.GitStatus.Insert(newStatus);

            _logger.LogDebug("Sync done. Status Id: {0}", newStatus.Id);
        }
    }
}
