using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class SecretManagerController : Controller
    {
        private readonly IDatabase _database;

        public SecretManagerController(IDatabase database)
        {
            _database = database;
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
