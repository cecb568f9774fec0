/*
 * Stores the settings row as ".ua/settings.ps1" and loads it back when that file is committed. Set
 * serializes the settings and commits them as "System". Sync deserializes the committed file,
 * swaps it in for the first stored settings row and then reapplies the log configuration, so
 * logging follows the committed settings. Remove does nothing, so this class never deletes
 * settings.
 */
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace UniversalAutomation
{
    public class SettingsSync : EntitySync<Settings>
    {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;
        private readonly ILogger _logger;
        private readonly ISettingsSerializer _settingsSerializer;
        private readonly ILogConfiguration _logConfiguration;

        public SettingsSync(IDatabase database,
                            IGitService gitService,
                            ILogger<SettingsSync> logger,
                            ISettingsSerializer settingsSerializer,
                            ILogConfiguration logConfiguration)
        {
            _database = database;
            _gitService = gitService;
            _logger = logger;
            _settingsSerializer = settingsSerializer;
            _logConfiguration = logConfiguration;
        }
        public override int Priority => 1;


        public override void Remove(Settings entity)
        {
        }

        public override void Set(Settings entity)
        {
            var settingsContent = _settingsSerializer.Serialize(entity);
            _gitService.WriteFileAndCommit(Path.Combine(".ua", "settings.ps1"), settingsContent, "Applying settings.", "System");
        }

        public override void Sync(GitChange change)
        {
            if (change.IsDirectory)
                return;

            // Only this exact forward-slash path is read; any other file is ignored.
            if (change.Path != ".ua/settings.ps1")
                return;

            // Without the file the settings stay as they are; there is always one settings row.
            if (change.Type == ChangeType.Deleted)
                return;

            var settingsContent = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
            var settings = _settingsSerializer.Deserialize(settingsContent);
            
            // The stored row is replaced by a delete and an insert rather than updated in place.
            var oldSettings = _database.Settings.First();
            
            _database.Settings.Delete(oldSettings);
            _database.Settings.Insert(settings);

            // Runs after the new row is stored, using the freshly deserialized settings.
            _logConfiguration.Configure(settings);

        }
    }
}
