using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Folders are directories of the repository.
    /// </summary>
    [Route("api/v1")]
    public class FolderController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;

        public FolderController(IDatabase database, IGitSyncService gitSyncService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
        }

        [HttpGet("Folder")]
        public IEnumerable<Folder> Get() => _database.Folders.ToArray();

        [HttpGet("Folder/{id:long}")]
        public ActionResult<Folder> Get(long id) => _database.Folders.Get(id) ?? (ActionResult<Folder>)NotFound();

        /// <summary>
        /// Only the name is matched, so the first folder with that name is returned. With no match
        /// the result is null, answered as 204.
        /// </summary>
        [HttpGet("Folder/{name}")]
        public Folder Get(string name) => _database.Folders.Where(m => m.Name == name).FirstOrDefault();

        /// <summary>
        /// This returns direct children only, not deeper descendants.
        /// </summary>
        [HttpGet("folder/{id:long}/children")]
        public IEnumerable<Folder> GetChildren(long id) => _database.Folders.Where(m => m.Parent.Id == id).ToArray();

        [HttpPost("Folder")]
        public Folder Post([FromBody] Folder folder)
        {
            // The folder is written through the git sync and then read back by its path, so the
            // answer is the database row, not the posted object.
            _gitSyncService.Set(folder);
            return FolderSync.FindFolder(_database, FolderSync.GetPath(_database, folder));
        }
    }
}
