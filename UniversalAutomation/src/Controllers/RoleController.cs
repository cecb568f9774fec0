using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class RoleController : Controller
    {
        private readonly IDatabase _database;

        public RoleController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("Role")]
        public IEnumerable<Role> Get() => _database.Roles.ToArray();

        [HttpGet("Role/{id:long}")]
        public ActionResult<Role> Get(long id) => _database.Roles.Get(id) ?? (ActionResult<Role>)NotFound();

        /// <summary>
        /// Numeric segments go to the {id:long} route, so this route only finds non-numeric names.
        /// With no match it answers 204.
        /// </summary>
        [HttpGet("Role/{name}")]
        public Role Get(string name) => _database.Roles.Where(m => m.Name == name).FirstOrDefault();
    }
}
