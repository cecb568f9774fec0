using System.Collections.Generic;
using System.Linq;
using Licensing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;

namespace UniversalAutomation.Controllers
{
    [Route("api/v1")]
    public class GitStatusController : Controller
    {
        private readonly IDatabase _database;

        public GitStatusController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("GitStatus")]
        public IEnumerable<GitStatus> Get() => _database.GitStatus.ToArray().OrderByDescending(m => m.Timestamp);
    }

    [Route("api/v1")]
    public class ComputerController : Controller
    {
        private readonly IDatabase _database;

        public ComputerController(IDatabase database)
        {
            _database = database;
        }

        [HttpGet("Computer")]
        public IEnumerable<Computer> Get() => _database.Computers.ToArray();

        [HttpGet("Computer/{id:long}")]
        public ActionResult<Computer> Get(long id) => _database.Computers.Get(id) ?? (ActionResult<Computer>)NotFound();
    }

    /// <summary>
    /// Licence keys go to the licence validator; what it accepts is the installed licence.
    /// </summary>
    [Route("api/v1")]
    public class LicenseController : Controller
    {
        private readonly LicenseValidator _licenseValidator = new LicenseValidator();

        [HttpGet("License")]
        public IEnumerable<License> Get() => _licenseValidator.GetInstalledLicenses();

        [HttpPut("License")]
        public ActionResult<License> Put([FromBody] License license)
        {
            try
            {
                return _licenseValidator.Validate(license.Key);
            }
            catch (System.Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }

    /// <summary>
    /// DELETE stops the server gracefully.
    /// </summary>
    [Route("api/v1")]
    public class AliveController : Controller
    {
        private readonly IHostApplicationLifetime _lifetime;

        public AliveController(IHostApplicationLifetime lifetime)
        {
            _lifetime = lifetime;
        }

        [HttpDelete("alive")]
        public IActionResult Delete()
        {
            _lifetime.StopApplication();
            return Ok();
        }
    }
}
