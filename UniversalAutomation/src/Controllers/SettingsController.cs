using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace UniversalAutomation.Controllers
{
    /// <summary>
    /// The server's settings, kept in .ua/settings.ps1.
    /// </summary>
    [Route("api/v1")]
    public class SettingsController : Controller
    {
        private readonly IDatabase _database;
        private readonly IGitSyncService _gitSyncService;

        public SettingsController(IDatabase database, IGitSyncService gitSyncService)
        {
            _database = database;
            _gitSyncService = gitSyncService;
        }

        [HttpGet("Settings")]
        public IEnumerable<Settings> Get() => _database.Settings.ToArray();

        [HttpPut("Settings")]
        public Settings Put([FromBody] Settings settings)
        {
            _gitSyncService.Set(settings);
            return _database.Settings.First();
        }
    }
}
