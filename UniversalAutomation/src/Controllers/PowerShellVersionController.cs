using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class PowerShellVersionController : Controller
    {
        private readonly IDatabase _database;

        public PowerShellVersionController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("PowerShellVersion")]
        public IEnumerable<PowerShellVersion> Get() => _database.PowerShellVersions.ToArray();

        /// <summary>
        /// A missing version answers 404, while the list route just returns what exists.
        /// </summary>
        [HttpGet("PowerShellVersion/{id:long}")]
        public ActionResult<PowerShellVersion> Get(long id) => _database.PowerShellVersions.Get(id) ?? (ActionResult<PowerShellVersion>)NotFound();

        [HttpPost("PowerShellVersion")]
        public PowerShellVersion Post([FromBody] PowerShellVersion version) => _database.PowerShellVersions.Insert(version);

        /// <summary>
        /// The route carries no id, so the body's Id decides which version is updated.
        /// </summary>
        [HttpPut("PowerShellVersion")]
        public PowerShellVersion Put([FromBody] PowerShellVersion version)
        {
            _database.PowerShellVersions.Update(version);
            return version;
        }

        [HttpDelete("PowerShellVersion/{id:long}")]
        public IActionResult Delete(long id)
        {
            _database.PowerShellVersions.Delete(new PowerShellVersion { Id = id });
            return Ok();
        }
    }
}
