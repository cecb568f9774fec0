/*
 * Mirrors schedules between the database and each script's metadata file, which sits under ".ua"
 * at the script's path with ".ps1" turned into ".Meta.ps1". Set and Remove load that file, add or
 * drop one schedule entry, serialize it again and commit it under the schedule owner's name. Sync
 * works the other way for a committed metadata file. It drops every stored schedule of the script
 * along with its recurring job. Unless the file was deleted, it then stores and schedules each
 * valid entry again, so the stored schedules follow the file as a whole.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using UniversalAutomation.Common;
using UniversalAutomation.Common.Interfaces;

namespace UniversalAutomation
{
    public class ScheduleSync : EntitySync<Schedule>
    {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;
        private readonly ILogger _logger;
        private readonly IJobService _jobService;
        private readonly IScriptMetadataSerializer _scriptMetadataSerializer;
        private readonly IIdentityService _identityService;

        public ScheduleSync(IDatabase database,
            IGitService gitService,
            ILogger<ScheduleSync> logger,
            IJobService jobService,
            IScriptMetadataSerializer scriptMetadataSerializer,
            IIdentityService identityService)
        {
            _database = database;
            _gitService = gitService;
            _logger = logger;
            _jobService = jobService;
            _scriptMetadataSerializer = scriptMetadataSerializer;
            _identityService = identityService;
        }

        /// <summary>
        /// Same priority value as the script metadata and script tag syncs.
        /// </summary>
        public override int Priority => 3;

        public override void Remove(Schedule entity)
        {
            // The metadata path comes from the script's stored path, e.g. "Reports/Daily.ps1" maps
            // to "Reports/Daily.Meta.ps1" under ".ua".
            var script = _database.Scripts.Get(entity.Script.Id);
            var path = Path.Combine(".ua", script.FullPath.Replace(".ps1", ".Meta.ps1"));
            if (!_gitService.FileExists(path))
            {
                _logger.LogInformation("Path does not exist. " + path);
                return;
            }
            var content = _gitService.GetFileContent(path);
            var scriptInfo = _scriptMetadataSerializer.Deserialize(content);
            // Keeps every entry whose Equals with the removed schedule is false; the shortened
            // list is written back as a whole.
            scriptInfo.Schedules = scriptInfo.Schedules.Where(m=>!m.Equals(entity)).ToArray();
            content = _scriptMetadataSerializer.Serialize(scriptInfo);
            _gitService.WriteFileAndCommit(path, content, "Deleted schedule: " + entity.Cron, entity.Identity.Name);
        }

        public override void Set(Schedule entity)
        {
            var script = _database.Scripts.Get(entity.Script.Id);
            var path = Path.Combine(".ua", script.FullPath.Replace(".ps1", ".Meta.ps1"));

            // An invalid schedule returns here, before any repository read or commit.
            if (!entity.Valid)
            {
                _logger.LogWarning("Invalid schedule specified. ");
                return;
            }

            string content;
            var scriptInfo = new ScriptInfo();
            // An existing file keeps its other schedules and fields. A new one gets only the
            // script's name and its path with backslashes turned into forward slashes, the value
            // Sync later compares with stored script paths.
            if (_gitService.FileExists(path))
            {
                content = _gitService.GetFileContent(path);
                scriptInfo = _scriptMetadataSerializer.Deserialize(content);
            }
            else
            {
                scriptInfo.Name = script.Name;
                scriptInfo.FullPath = script.FullPath.Replace('\\', '/');
            }

            var scheduleInfos = scriptInfo.Schedules.ToList();

            // Appends without looking for an equal entry, so setting the same schedule twice
            // records it twice.
            scheduleInfos.Add(new ScheduleInfo(entity));

            scriptInfo.Schedules = scheduleInfos.ToArray();

            content = _scriptMetadataSerializer.Serialize(scriptInfo);

            _gitService.WriteFileAndCommit(path, content, "Added schedule: " + entity.Cron, entity.Identity.Name);
        }

        public override void Sync(GitChange change)
        {
            if (change.IsDirectory)
                return;

            if (change.Path == ".ua/variables.ps1")
                return;

            if (change.Path == ".ua/settings.ps1")
                return;

            // Only files whose first path segment is ".ua" and whose name ends with ".Meta.ps1"
            // are schedule sources.
            var directory = change.Path.Split('/').First();

            if (!change.Path.EndsWith(".Meta.ps1") || directory != ".ua")
                return;

            if (change.Type == ChangeType.Deleted)
            {
                // Maps the metadata path back to the script path by dropping the ".ua" segment,
                // e.g. ".ua/Reports/Daily.Meta.ps1" gives "Reports/Daily.ps1".
                var scriptPath = string.Join("/", change.Path.Split('/').Skip(1)).Replace(".Meta.ps1", ".ps1");
                var script = _database.Scripts.Where(m => m.FullPath == scriptPath).FirstOrDefault();
                if (script == null)
                {
                    _logger.LogInformation("Failed to locate script: " + scriptPath);
                    return;
                }
                // Each stored schedule goes together with its recurring job, which is keyed by the
                // schedule id as a string.
                var schedules = _database.Schedules.Where(m => m.Script.Id == script.Id).ToArray();
                foreach(var sched in schedules)
                {
                    _database.Schedules.Delete(sched);
                    _jobService.RemoveRecurringJob(sched.Id.ToString());
                }
            }

            if (change.Type == ChangeType.Added || change.Type == ChangeType.Copied ||
                change.Type == ChangeType.Modified)
            {
                var content = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                // The committer becomes the identity of every schedule recreated from this commit.
                var author = _identityService.GetOrCreateIdentity(change.Committer);

                var scriptInfo = _scriptMetadataSerializer.Deserialize(content);
                // The script is found by the path recorded inside the file, not by the file's own
                // location.
                var script = _database.Scripts.Where(m => m.FullPath == scriptInfo.FullPath).FirstOrDefault();

                if (script == null)
                {
                    _logger.LogInformation("Failed to locate script: " + scriptInfo.FullPath);
                    return;
                }

                // Clearing first makes the file the full source: entries removed from it vanish,
                // and a file that is read again does not duplicate schedules.
                var schedules = _database.Schedules.Where(m => m.Script.Id == script.Id).ToArray();
                foreach (var sched in schedules)
                {
                    _database.Schedules.Delete(sched);
                    _jobService.RemoveRecurringJob(sched.Id.ToString());
                }

                foreach (var item in scriptInfo.Schedules.Where(m=>m.Valid))
                {
                    // An entry with a Delay is continuous. Its password is the first variable
                    // named by PasswordVariable, or null when that name is empty or matches no
                    // variable.
                    var sched = new Schedule()
                    {
                        Continuous = item.Delay.HasValue,
                        Script = script,
                        Cron = item.Cron,
                        Identity = author,
                        TimeZoneString = item.TimeZone,
                        OneTime = item.OneTime,
                        UserName = item.UserName,
                        Password = string.IsNullOrEmpty(item.PasswordVariable) ? null : _database.Variables.Where(m => m.Name == item.PasswordVariable).FirstOrDefault()
                    };

                    if (sched.Continuous)
                    {
                        sched.Delay = item.Delay.Value;
                    }

                    _database.Schedules.Insert(sched);
                    _jobService.ScheduleJob(script, sched);
                }
            }
        }
    }
}
