using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class SecretManagerController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;

        public SecretManagerController(IDatabase database, IGitSyncService gitSyncService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
        }

        [HttpGet("SecretManager")]
        public IEnumerable<SecretManager> Get() => _database.SecretManagers.ToArray();

        [HttpGet("SecretManager/{id:long}")]
        public ActionResult<SecretManager> Get(long id) => _database.SecretManagers.Get(id) ?? (ActionResult<SecretManager>)NotFound();

        [HttpPost("SecretManager")]
        public SecretManager Post([FromBody] SecretManager secretManager) => _database.SecretManagers.Insert(secretManager);

        [HttpPut("SecretManager")]
        public SecretManager Put([FromBody] SecretManager secretManager)
        {
            _database.SecretManagers.Update(secretManager);
            // .ua/variables.ps1 names a secret variable's manager, so its variables are written again.
            foreach (var variable in _database.Variables.Where(m => m.SecretManager.Id == secretManager.Id).ToArray())
            {
                _gitSyncService.Set(variable);
            }
            return secretManager;
        }

        [HttpDelete("SecretManager/{id:long}")]
        public IActionResult Delete(long id)
        {
            _database.SecretManagers.Delete(new SecretManager { Id = id });
            return Ok();
        }
    }
}
