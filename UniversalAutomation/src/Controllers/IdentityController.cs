using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class IdentityController : Controller
    {
        private readonly IDatabase _database;

        public IdentityController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("Identity")]
        public IEnumerable<Identity> Get() => _database.Identities.Include(m => m.Role).ToArray();

        [HttpGet("Identity/{id:long}")]
        public ActionResult<Identity> Get(long id) => _database.Identities.Where(m => m.Id == id).Include(m => m.Role).FirstOrDefault() ?? (ActionResult<Identity>)NotFound();

        /// <summary>
        /// Numeric segments go to the {id:long} route, so this one only ever sees non-numeric
        /// names. With no match it answers 204.
        /// </summary>
        [HttpGet("Identity/{name}")]
        public Identity Get(string name) => _database.Identities.Where(m => m.Name == name).Include(m => m.Role).FirstOrDefault();

        [HttpPost("Identity")]
        public Identity Post([FromBody] Identity identity)
        {
            // Source is always set to Api, whatever the body says.
            identity.Source = IdentitySource.Api;
            return _database.Identities.Insert(identity);
        }

        [HttpPut("Identity")]
        public Identity Put([FromBody] Identity identity)
        {
            _database.Identities.Update(identity);
            return identity;
        }

        [HttpDelete("Identity/{id:long}")]
        public IActionResult Delete(long id)
        {
            _database.Identities.Delete(new Identity { Id = id });
            return Ok();
        }
    }
}
