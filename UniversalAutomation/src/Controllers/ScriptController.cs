using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Scripts are files of the repository: writes go through the git sync, and the answer is
    /// what the database holds once the sync has run. Scripts come back with their tags.
    /// </summary>
    [Route("api/v1")]
    public class ScriptController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;
        private readonly IGitService _gitService;
        private readonly IIdentityService _identityService;

        public ScriptController(IDatabase database, IGitSyncService gitSyncService, IGitService gitService, IIdentityService identityService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
            _gitService = gitService;
            _identityService = identityService;
        }

        [HttpGet("Script")]
        public IEnumerable<Script> Get() => WithTags(_database.Scripts.ToArray());

        [HttpGet("Script/{id:long}")]
        public ActionResult<Script> Get(long id) => WithTags(_database.Scripts.Get(id)) ?? (ActionResult<Script>)NotFound();

        [HttpGet("Script/{name}")]
        public Script Get(string name) => WithTags(_database.Scripts.Where(m => m.Name == name).FirstOrDefault());

        [HttpGet("folder/{id:long}/script")]
        public IEnumerable<Script> GetByFolder(long id) => WithTags(_database.Scripts.Where(m => m.Folder.Id == id).ToArray());

        [HttpGet("identity/{id:long}/script")]
        public IEnumerable<Script> GetByIdentity(long id) => WithTags(_database.Scripts.Where(m => m.Identity.Id == id).ToArray());

        [HttpPost("Script")]
        public async Task<Script> Post([FromBody] Script script)
        {
            // With no folder the script goes to the root. A given folder is reloaded by Id, so
            // only its Id is read from the body.
            script.Folder = script.Folder == null ? FolderSync.GetRoot(_database) : _database.Folders.Get(script.Folder.Id);
            // The path is built before the sync because the new script is found by it afterwards.
            script.FullPath = PathIn(script.Folder, script.Name);
            script.Identity = await _identityService.GetIdentityAsync();
            _gitSyncService.Set(script);
            return WithTags(FindByPath(script.FullPath));
        }

        /// <summary>
        /// A new name moves the script's file, so the script is removed and written anew.
        /// </summary>
        [HttpPut("Script")]
        public async Task<ActionResult<Script>> Put([FromBody] Script script)
        {
            var current = _database.Scripts.Get(script.Id);
            if (current == null)
            {
                return NotFound();
            }
            var identity = await _identityService.GetIdentityAsync();
            script.Identity = identity;
            // Folder, path, tags and schedules come from the stored script, so a Put cannot move
            // the script or drop its tags and schedules.
            script.Folder = current.Folder;
            script.FullPath = current.FullPath;
            script.Tags = TagsOf(current.Id);
            // Password is loaded with each schedule so it is written back along with it.
            script.Schedules = _database.Schedules.Where(m => m.Script.Id == current.Id).Include(m => m.Password).ToList();

            if (script.Name != current.Name)
            {
                // The folder is reloaded by Id so the new path uses its current data.
                script.FullPath = PathIn(_database.Folders.Get(current.Folder.Id), script.Name);
                current.Identity = identity;
                _gitSyncService.Remove(current);
            }
            _gitSyncService.Set(script);
            return WithTags(FindByPath(script.FullPath));
        }

        [HttpDelete("Script/{id:long}")]
        public async Task<IActionResult> Delete(long id)
        {
            var script = _database.Scripts.Get(id);
            if (script == null)
            {
                return NotFound();
            }
            script.Identity = await _identityService.GetIdentityAsync();
            _gitSyncService.Remove(script);
            return Ok();
        }

        [HttpGet("script/{id:long}/parameter")]
        public IEnumerable<ScriptParameter> GetParameters(long id) => _database.ScriptParameters.Where(m => m.Script.Id == id).ToArray();

        [HttpGet("script/{id:long}/history")]
        public ActionResult<IEnumerable<ScriptHistory>> GetHistory(long id)
        {
            var script = _database.Scripts.Get(id);
            // A 404 is returned only when the script row is missing. History is read from git by
            // the stored path.
            return script == null ? NotFound() : Ok(_gitService.GetFileHistory(script.FullPath));
        }

        [HttpGet("script/{id:long}/tag")]
        public IEnumerable<Tag> GetTags(long id) => TagsOf(id);

        [HttpPost("script/{id:long}/tag/{tagId:long}")]
        public IActionResult AddTag(long id, long tagId)
        {
            // The sync receives stubs holding only the two Ids, not a loaded script or tag.
            _gitSyncService.Set(new ScriptTag { Script = new Script { Id = id }, Tag = new Tag { Id = tagId } });
            return Ok();
        }

        [HttpDelete("script/{id:long}/tag/{tagId:long}")]
        public IActionResult RemoveTag(long id, long tagId)
        {
            _gitSyncService.Remove(new ScriptTag { Script = new Script { Id = id }, Tag = new Tag { Id = tagId } });
            return Ok();
        }

        private string PathIn(Folder folder, string name)
        {
            var directory = FolderSync.GetPath(_database, folder);
            // The root gives an empty directory, so a root script's path is just its name, e.g.
            // "a.ps1". In folder "Tools" it becomes "Tools/a.ps1".
            return directory.Length == 0 ? name : directory + "/" + name;
        }

        private Script FindByPath(string fullPath) => _database.Scripts.Where(m => m.FullPath == fullPath).FirstOrDefault();

        private List<Tag> TagsOf(long scriptId)
        {
            // The link query runs first, then each tag is loaded one by one. Links whose tag no
            // longer exists are dropped.
            return _database.ScriptTags.Where(m => m.Script.Id == scriptId).ToArray()
                .Select(m => _database.Tags.Get(m.Tag.Id))
                .Where(m => m != null)
                .ToList();
        }

        private Script WithTags(Script script)
        {
            // Null passes through unchanged so Get(id) can still fall back to NotFound.
            if (script != null)
            {
                script.Tags = TagsOf(script.Id);
            }
            return script;
        }

        private IEnumerable<Script> WithTags(IEnumerable<Script> scripts) => scripts.Select(WithTags).ToList();
    }
}
