// Stand-in for the dashboard framework's controllers and its SignalR hub. The dashboard and
// component controllers are found as usual and leave their answers to virtual members; the
// authentication, licence and diagnostics controllers are served only where an extension adds
// them.
using System;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using UniversalDashboard.Interfaces;
using UniversalDashboard.Models;
using UniversalDashboard.Services;

namespace UniversalDashboard
{
    // Clients connect to follow a dashboard; the server reaches them through IHubContext.
    public class DashboardHub : Hub
    {
    }
}

namespace UniversalDashboard.Controllers
{
    [Route("api/internal/dashboard")]
    public class DashboardController : Controller
    {
        protected readonly Dashboard _dashboard;
        protected readonly IHubContext<DashboardHub> _hub;

        public DashboardController(IDashboardService dashboardService, IHubContext<DashboardHub> hub)
        {
            _dashboard = dashboardService.Dashboard;
            _hub = hub;
        }

        [HttpGet]
        public Task<IActionResult> Index() => IndexImpl();

        [HttpGet("page/{pageName}")]
        public Task<IActionResult> Page() => PageImpl();

        [NonAction]
        public virtual Task<IActionResult> IndexImpl() => Task.FromResult<IActionResult>(Json(_dashboard));

        [NonAction]
        public virtual Task<IActionResult> PageImpl()
        {
            var page = _dashboard.Pages.FirstOrDefault(m => m.Name == HttpContext.GetRouteValue("pageName") as string);
            return Task.FromResult<IActionResult>(page == null ? NotFound() : Json(page));
        }
    }

    /// <summary>
    /// Runs an endpoint of the dashboard and answers its output.
    /// </summary>
    [Route("api/internal/component")]
    public class ComponentController : Controller
    {
        protected readonly IDashboardService _dashboardService;

        public ComponentController(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        [HttpGet("element/{id}")]
        public Task<IActionResult> Element(string id) => ElementImpl(id);

        [NonAction]
        public virtual Task<IActionResult> ElementImpl(string id)
        {
            var endpoint = _dashboardService.DashboardOptions.Endpoints.FirstOrDefault(m => m.Id == id);
            if (endpoint == null)
            {
                return Task.FromResult<IActionResult>(NotFound());
            }
            using var powerShell = PowerShell.Create();
            var output = powerShell.AddScript(endpoint.ScriptBlock.ToString()).Invoke();
            return Task.FromResult<IActionResult>(Json(output.Select(m => m.BaseObject)));
        }
    }

    [NonController]
    [Route("api/internal/authentication")]
    public class AuthenticationController : Controller
    {
        [HttpGet("user")]
        public IActionResult Get() => Json(new { name = User.Identity?.Name, authenticated = User.Identity?.IsAuthenticated == true });
    }

    [NonController]
    [Route("api/internal/license")]
    public class LicenseController : Controller
    {
        [HttpGet]
        public IActionResult Get() => Json(new LicenseManager().GetInstalledLicenseStatus().ToString());
    }

    [NonController]
    [Route("api/internal/diagnostics")]
    public class DiagnosticsController : Controller
    {
        private readonly IDashboardService _dashboardService;

        public DiagnosticsController(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        [HttpGet]
        public IActionResult Get() => Json(new { startTime = _dashboardService.StartTime, uptime = DateTime.UtcNow - _dashboardService.StartTime });
    }
}
