/*
 * Keeps the links between scripts and tags in the tag list of each script's ".Meta.ps1" file under
 * ".ua". Set and Remove load the script and tag from the database, then add or drop the tag's name
 * in that file and commit it as "System". Both stop without a commit when the file does not exist.
 * Sync reads a committed metadata file and rebuilds the script's links from the names it lists,
 * and a deleted file removes every link of its script. Names in the file are compared ignoring
 * case, while tag lookups in the database match case exactly.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UniversalAutomation.Common.Interfaces;

namespace UniversalAutomation
{
    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
    public class ScriptTagSync : EntitySync<ScriptTag>
    {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;
        private readonly ILogger _logger;
        private readonly IScriptMetadataSerializer _scriptMetadataSerializer;
        private readonly IIdentityService _identityService;

        public ScriptTagSync(IDatabase database,
                        IGitService gitService,
                        ILogger<ScriptTagSync> logger, 
                        IScriptMetadataSerializer scriptMetadataSerializer, 
                        IIdentityService identityService)
        {
            _database = database;
            _gitService = gitService;
            _logger = logger;
            _scriptMetadataSerializer = scriptMetadataSerializer;
            _identityService = identityService;
        }

        public override int Priority => 3;

        public override void Remove(ScriptTag entity)
        {
            // Both rows are loaded again by id, so the names used below come from the database
            // rather than from the passed entity.
            var script = _database.Scripts.Get(entity.Script.Id);
            var tag = _database.Tags.Get(entity.Tag.Id);
            if(script == null || tag == null)
            {
                _logger.LogInformation("Script or tag doesn't exist.");
                return;
            }
            var path = Path.Combine(".ua", script.FullPath.Replace(".ps1", ".Meta.ps1"));
            // As in Set, with no metadata file the tag is not recorded in the repository, so there
            // is nothing to remove.
            if (!_gitService.FileExists(path))
            {
                _logger.LogInformation("Path does not exist. " + path);
                return;
            }
            var content = _gitService.GetFileContent(path);
            var scriptInfo = _scriptMetadataSerializer.Deserialize(content);
            // Every entry equal to the tag name ignoring case is dropped, e.g. removing "Prod"
            // also drops "PROD".
            scriptInfo.Tags = scriptInfo.Tags.Where(m=>!m.Equals(tag.Name, System.StringComparison.OrdinalIgnoreCase)).ToArray();
            var metadataContent = _scriptMetadataSerializer.Serialize(scriptInfo);
            // The commit is attributed to "System" rather than to a user.
            _gitService.WriteFileAndCommit(path, metadataContent, "Deleted tag: " + tag.Name, "System");
        }

        public override void Set(ScriptTag entity)
        {
            var script = _database.Scripts.Get(entity.Script.Id);
            var tag = _database.Tags.Get(entity.Tag.Id);
            if(script == null || tag == null)
            {
                _logger.LogInformation("Script or tag doesn't exist.");
                return;
            }
            var path = Path.Combine(".ua", script.FullPath.Replace(".ps1", ".Meta.ps1"));
            if (!_gitService.FileExists(path))
            {
                _logger.LogInformation("Path does not exist. " + path);
                return;
            }
            var content = _gitService.GetFileContent(path);
            var scriptInfo = _scriptMetadataSerializer.Deserialize(content);

            // A name already present in any casing means no change and no commit.
            if (scriptInfo.Tags.Any(m => m.Equals(tag.Name, System.StringComparison.OrdinalIgnoreCase)))
                return;

            var tags = scriptInfo.Tags.ToList();
            tags.Add(tag.Name);
            scriptInfo.Tags = tags.ToArray();

            var metadataContent = _scriptMetadataSerializer.Serialize(scriptInfo);
            _gitService.WriteFileAndCommit(path, metadataContent, "Added tag: " +tag.Name, "System");
        }

        public override void Sync(GitChange change)
        {
            if (change.IsDirectory)
                return;

            if (change.Path == ".ua/variables.ps1")
                return;

            if (change.Path == ".ua/settings.ps1")
                return;

            // Only files in the top-level ".ua" directory whose names end with "Meta.ps1" are
            // read.
            var directory = change.Path.Split('/').First();

            if (!change.Path.EndsWith("Meta.ps1") || directory != ".ua")
                return;

            if (change.Type == ChangeType.Deleted)
            {
                // The script path comes from the metadata path with the ".ua" segment stripped and
                // ".Meta.ps1" replaced, e.g. ".ua/Ops/Backup.Meta.ps1" gives "Ops/Backup.ps1".
                var scriptPath = string.Join("/", change.Path.Split('/').Skip(1)).Replace(".Meta.ps1", ".ps1");
                var script = _database.Scripts.Where(m => m.FullPath == scriptPath).FirstOrDefault();
                if (script == null)
                {
                    _logger.LogInformation("Failed to locate script: " + scriptPath);
                    return;
                }

                var scriptTags = _database.ScriptTags.Where(m => m.Script.Id == script.Id).ToArray();
                foreach (var item in scriptTags)
                {
                    _database.ScriptTags.Delete(item);
                }
            }

            if (change.Type == ChangeType.Added || change.Type == ChangeType.Copied ||
                change.Type == ChangeType.Modified)
            {
                var content = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                var author = _identityService.GetOrCreateIdentity(change.Committer);

                var scriptInfo = _scriptMetadataSerializer.Deserialize(content);
                // The script is found by the path written inside the file, which may differ from
                // where the file sits.
                var script = _database.Scripts.Where(m => m.FullPath == scriptInfo.FullPath).FirstOrDefault();

                if (script == null)
                {
                    _logger.LogInformation("Failed to locate script: " + scriptInfo.FullPath);
                    return;
                }

                //Remove existing script tags.
                var scriptTags = _database.ScriptTags.Where(m => m.Script.Id == script.Id).ToArray();
                foreach (var item in scriptTags)
                {
                    _database.ScriptTags.Delete(item);
                }

                //Add all script tags to script.
                if (scriptInfo.Tags == null)
                    return;

                foreach (var tagName in scriptInfo.Tags)
                {
                     // The lookup matches the exact name, so a file listing "prod" does not link a
                     // stored "Prod" tag. Such names are logged and skipped, and the other names
                     // in the file are still linked.
                     var tag = _database.Tags.Where(m => m.Name == tagName).FirstOrDefault();
                    if (tag == null)
                    {
                        _logger.LogWarning("Tag '" + tagName + "' does not exist.");
                        continue;
                    }

                    var scriptTag = new ScriptTag
                    {
                        Tag = tag,
                        Script = script
                    };
                    // The file's names are not deduplicated, so a name listed twice produces two
                    // links.
                    _database.ScriptTags.Insert(scriptTag);
                }
            }
        }
    }
}
