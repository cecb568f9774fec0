using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// Variables live in .ua/variables.ps1; a secret one names its secret manager there instead
    /// of a value.
    /// </summary>
    [Route("api/v1")]
    public class VariableController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;

        public VariableController(IDatabase database, IGitSyncService gitSyncService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
        }

        [HttpGet("Variable")]
        public IEnumerable<Variable> Get() => _database.Variables.Include(m => m.SecretManager).ToArray();

        [HttpGet("Variable/{id:long}")]
        public ActionResult<Variable> Get(long id) => _database.Variables.Where(m => m.Id == id).Include(m => m.SecretManager).FirstOrDefault() ?? (ActionResult<Variable>)NotFound();

        [HttpGet("Variable/{name}")]
        public Variable Get(string name) => _database.Variables.Where(m => m.Name == name).Include(m => m.SecretManager).FirstOrDefault();

        [HttpPost("Variable")]
        public Variable Post([FromBody] Variable variable)
        {
            _gitSyncService.Set(variable);
            return Get(variable.Name);
        }

        [HttpPut("Variable")]
        public ActionResult<Variable> Put([FromBody] Variable variable)
        {
            var current = _database.Variables.Get(variable.Id);
            if (current == null)
            {
                return NotFound();
            }
            if (current.Name != variable.Name)
            {
                _gitSyncService.Remove(current);
            }
            _gitSyncService.Set(variable);
            return Get(variable.Name);
        }

        [HttpDelete("Variable/{id:long}")]
        public IActionResult Delete(long id)
        {
            var variable = _database.Variables.Get(id);
            if (variable == null)
            {
                return NotFound();
            }
            _gitSyncService.Remove(variable);
            return Ok();
        }
    }
}
