/*
 * Mirrors script files between the repository and the database. Set writes a script's content to
 * its path and Remove deletes that file, both as commits under the owner's name. Sync handles
 * committed ".ps1" files outside ".ua". An addition stores a new script in the folder its path
 * names, together with the parameters parsed from its content. A modification refreshes the
 * content, identity and parameters. A deletion removes the script with its schedules and their
 * recurring jobs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace UniversalAutomation {

    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
    public class ScriptSync : EntitySync<Script> {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;
        private readonly ScriptParameterParser _scriptParameterParser;
        private readonly ILogger _logger;
        private readonly IIdentityService _identityService;
        private readonly IJobService _jobService;
        public override int Priority => 2;

        public ScriptSync(IDatabase database, ScriptParameterParser scriptParameterParser, IGitService gitService,
            ILogger<ScriptSync> logger, IIdentityService identityService, IJobService jobService) {
            this._database = database;
            this._scriptParameterParser = scriptParameterParser;
            this._gitService = gitService;
            this._logger = logger;
            this._identityService = identityService;
            this._jobService = jobService;
        }

        public override void Remove(Script entity) {
            // The repository path is the script's FullPath as stored; when no file is there, there
            // is nothing to commit.
            if (_gitService.FileExists(entity.FullPath)) {
                _gitService.DeleteFileAndCommit(entity.FullPath, "Deleted script: " + entity.Name, entity.Identity.Name);
            }
        }

        public override void Set(Script entity) {
            // The suffix test ignores case, so "Job.PS1" is kept while "Job" becomes "Job.ps1";
            // FullPath and Name are checked separately.
            if (!entity.FullPath.ToLower().EndsWith(".ps1"))
                entity.FullPath += ".ps1";

            if (!entity.Name.ToLower().EndsWith(".ps1"))
                entity.Name += ".ps1";

            // Notes given by the caller replace the default commit message.
            var commitNotes = string.IsNullOrEmpty(entity.CommitNotes)
                ? "Setting script content: " + entity.Name
                : entity.CommitNotes;
            _gitService.WriteFileAndCommit(entity.FullPath, entity.Content, commitNotes, entity.Identity.Name);
        }

        private void SyncScript(GitChange change) {
            if (change.IsDirectory)
                return;

            if (!change.Path.EndsWith("ps1"))
                return;

            // Files under ".ua" hold metadata and data, which the metadata, schedule, tag and
            // settings syncs read instead.
            if (change.Path.StartsWith(".ua"))
                return;

            _logger.LogDebug("Syncing script...");

            var author = _identityService.GetOrCreateIdentity(change.Committer);
            // A commit applied again after a failed sync updates the script it added before.
            var type = change.Type == ChangeType.Added && _database.Scripts.Where(m => m.FullPath == change.Path).Exists() ? ChangeType.Modified : change.Type;

            if (type == ChangeType.Added || type == ChangeType.Copied) {
                // Walks the folder segments from the root folder, id 1, matching each name under
                // the current parent. For "Ops/Nightly/Backup.ps1", with "Ops" stored as id 5
                // under the root and "Nightly" stored under 5, the script lands in "Nightly".
                long folderId = 1;
                Folder parentFolder = null;
                var foldersInPath = change.Path.Split('/').Where(x => !x.EndsWith(".ps1"));
                foreach (var path in foldersInPath) {
                    parentFolder = _database.Folders.Where(m => m.Parent.Id == folderId && m.Name == path)
                        .FirstOrDefault();
                    // One missing segment ends the walk with no folder, so the script falls back
                    // to the root rather than to the deepest folder found. A top-level file has no
                    // folder segments and also lands at the root.
                    if (parentFolder == null)
                        break;
                    folderId = parentFolder.Id;
                }
                if (parentFolder == null) {
                    parentFolder = new Folder() {
                        Id = 1
                    };
                }

                var content = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                // Parameters are parsed before the script row exists; each is linked to the script
                // and stored only after the script is inserted.
                var scriptParameters = _scriptParameterParser.GetParameters(content).ToList();

                var script = new Script {
                    CommitId = change.CommitId,
                    Content = content,
                    CreatedTime = DateTime.UtcNow,
                    FullPath = change.Path,
                    Name = change.Path.Split('/').Last(),
                    Status = ScriptStatus.Published,
                    Folder = parentFolder,
                    Identity = author,
                    CommitNotes = change.Notes
                };
                _database.Scripts.Insert(script);


                foreach (var item in scriptParameters) {
                    item.Script = script;
                    _database.ScriptParameters.Insert(item);
                }
                
            }

            if (type == ChangeType.Deleted) {
                var script = _database.Scripts.Where(m => m.FullPath == change.Path).FirstOrDefault();

                if (script == null) {
                    _logger.LogInformation("Failed to locate script: " + change.Path);
                    return;
                }

                // Schedules are looked up by the id of the script just deleted, and each one also
                // loses its recurring job, keyed by its id as a string.
                _database.Scripts.Delete(script);

                var schedules = _database.Schedules.Where(m => m.Script.Id == script.Id).ToArray();
                foreach (var sched in schedules) {
                    _database.Schedules.Delete(sched);
                    _jobService.RemoveRecurringJob(sched.Id.ToString());
                }
            }

            if (type == ChangeType.Modified) {
                var script = _database.Scripts.Where(m => m.FullPath == change.Path).FirstOrDefault();

                if (script == null) {
                    _logger.LogInformation("Failed to locate script: " + change.Path);
                    return;
                }

                // Content is read at the change's commit, so replaying an older change stores that
                // commit's text.
                script.Content = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                script.Identity = author;
                _database.Scripts.Update(script);

                var scriptParameters = _scriptParameterParser.GetParameters(script.Content).ToList();

                // Parameters are replaced as a set: every stored one for the script is deleted,
                // then the newly parsed ones are inserted.
                var deleteScriptParameters = _database.ScriptParameters.Where(m => m.Script.Id == script.Id)
                    .ToArray();
                foreach (var item in deleteScriptParameters) {
                    _database.ScriptParameters.Delete(item);
                }

                foreach (var item in scriptParameters) {
                    item.Script = script;
                    _database.ScriptParameters.Insert(item);
                }
            }
        }

        public override void Sync(GitChange change) {
            SyncScript(change);
        }

    }

}
