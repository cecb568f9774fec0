using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Tags live in .ua/tags.ps1; a new name replaces the old entry.
    /// </summary>
    [Route("api/v1")]
    public class TagController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;

        public TagController(IDatabase database, IGitSyncService gitSyncService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
        }

        [HttpGet("Tag")]
        public IEnumerable<Tag> Get() => _database.Tags.ToArray();

        [HttpGet("Tag/{id:long}")]
        public ActionResult<Tag> Get(long id) => _database.Tags.Get(id) ?? (ActionResult<Tag>)NotFound();

        [HttpGet("Tag/{name}")]
        public Tag Get(string name) => _database.Tags.Where(m => m.Name == name).FirstOrDefault();

        [HttpPost("Tag")]
        public Tag Post([FromBody] Tag tag)
        {
            _gitSyncService.Set(tag);
            return Get(tag.Name);
        }

        [HttpPut("Tag")]
        public ActionResult<Tag> Put([FromBody] Tag tag)
        {
            var current = _database.Tags.Get(tag.Id);
            if (current == null)
            {
                return NotFound();
            }
            // A new name replaces the tag, so its scripts are untagged first and tagged again after.
            var scriptTags = new ScriptTag[0];
            if (current.Name != tag.Name)
            {
                scriptTags = _database.ScriptTags.Where(m => m.Tag.Id == current.Id).ToArray();
                foreach (var scriptTag in scriptTags)
                {
                    _gitSyncService.Remove(scriptTag);
                }
                _gitSyncService.Remove(current);
            }
            _gitSyncService.Set(tag);
            var renamed = Get(tag.Name);
            foreach (var scriptTag in scriptTags)
            {
                _gitSyncService.Set(new ScriptTag { Script = scriptTag.Script, Tag = renamed });
            }
            return renamed;
        }

        [HttpDelete("Tag/{id:long}")]
        public IActionResult Delete(long id)
        {
            var tag = _database.Tags.Get(id);
            if (tag == null)
            {
                return NotFound();
            }
            _gitSyncService.Remove(tag);
            return Ok();
        }
    }
}
