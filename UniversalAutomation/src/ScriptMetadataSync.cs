/*
 * Keeps a script's descriptive settings in its ".Meta.ps1" file under ".ua" and copies them back
 * into the stored script when such a file is committed. Set serializes the whole script into that
 * file and Remove deletes the file, both committing under the script owner's name. Sync reads the
 * file at the commit and finds the script by the path the file records. It then overwrites seven
 * fields on that script. A deleted metadata file changes nothing in the database.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.Extensions.Logging;
using UniversalAutomation.Common.Interfaces;

namespace UniversalAutomation
{
    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
    public class ScriptMetadataSync : EntitySync<Script>
    {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;
        private readonly ScriptParameterParser _scriptParameterParser;
        private readonly ILogger _logger;
        private readonly IScriptMetadataSerializer _scriptMetadataSerializer;
        public override int Priority => 3;

        public ScriptMetadataSync(IDatabase database,
                            ScriptParameterParser scriptParameterParser,
                            IGitService gitService,
                            ILogger<ScriptMetadataSync> logger,
                            IScriptMetadataSerializer scriptMetadataSerializer)
        {
            _database = database;
            _scriptParameterParser = scriptParameterParser;
            _gitService = gitService;
            _logger = logger;
            _scriptMetadataSerializer = scriptMetadataSerializer;
        }

        public override void Remove(Script entity)
        {
            // Nothing is committed when the metadata file is already gone.
            var metapath = Path.Combine(".ua", entity.FullPath.Replace(".ps1", ".Meta.ps1"));

            if (_gitService.FileExists(metapath))
            {
                _gitService.DeleteFileAndCommit(metapath, "Deleted script metadata: " + entity.Name, entity.Identity.Name);
            }
        }

        public override void Set(Script entity)
        {
            SetMetadata(entity);
        }

        private void SetMetadata(Script entity)
        {
            // The file is replaced with content built from the Script alone; none of its previous
            // text is read.
            var metadataContent = _scriptMetadataSerializer.Serialize(entity);
            var path = Path.Combine(".ua", entity.FullPath.Replace(".ps1", ".Meta.ps1"));
            _gitService.WriteFileAndCommit(path, metadataContent, "Setting script metadata: " + entity.Name, entity.Identity.Name);
        }

        private void SyncMetaData(GitChange change)
        {
            // This filter is looser than the one in the schedule and tag syncs. ".ua" may appear
            // anywhere in the path and the name only has to end in "ps1", so the three fixed data
            // files are excluded by name below.
            if (!change.Path.Contains(".ua"))
                return;

            if (!change.Path.EndsWith("ps1"))
                return;

            if (change.Path.Equals(".ua/variables.ps1"))
                return;

            if (change.Path.Equals(".ua/settings.ps1"))
                return;

            if (change.Path.Equals(".ua/tags.ps1"))
                return;

            // A Deleted change falls through with no effect.
            if (change.Type == ChangeType.Added ||
                change.Type == ChangeType.Copied ||
                change.Type == ChangeType.Modified)
            {
                var metadataContent = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                var scriptInfo = _scriptMetadataSerializer.Deserialize(metadataContent);
                var script = _database.Scripts.Where(m => m.FullPath == scriptInfo.FullPath).FirstOrDefault();

                if (script == null)
                {
                    _logger.LogInformation("Failed to locate script for metadata file: $" + scriptInfo.FullPath);
                    return;
                }

                // FullPath is rewritten with the same value it was matched on; the name, content
                // and parameters are left as they were.
                script.Description = scriptInfo.Description;
                script.ErrorAction = scriptInfo.ErrorAction;
                script.FullPath = scriptInfo.FullPath;
                script.ManualTime = scriptInfo.ManualTime;
                script.RequiredPowerShellVersion = scriptInfo.RequiredPowerShellVersion;
                script.Status = scriptInfo.Status;
                script.DisableManualInvocation = scriptInfo.DisableManualInvocation;

                _database.Scripts.Update(script);
            }
        }


        public override void Sync(GitChange change) {
            SyncMetaData(change);
        }        
    }
}
