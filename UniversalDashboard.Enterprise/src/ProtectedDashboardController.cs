/*
 * Serves the dashboard definition and single pages on the internal dashboard route, filtered by
 * the caller's identity. ProtectedDashboardController overrides the base controller's index and
 * page handlers. The index handler returns 401 when sign-in is required; otherwise it replaces the
 * page list with the authorized pages and sets admin, authentication, license, locality and time
 * fields. The page handler finds a page by name and returns it only if ASP.NET Core authorization
 * approves it. SessionExtensions gives each session a stable identifier, which the index response
 * includes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using NLog;
using UniversalDashboard.Controllers;
using UniversalDashboard.Interfaces;
using UniversalDashboard.Models;
using UniversalDashboard.Enterprise;
using UniversalDashboard.Services;
using UniversalDashboard.Utilities;
using Microsoft.AspNetCore.Http;

namespace UniversalDashboard
{
    [Route("api/internal/dashboard")]
    public class ProtectedDashboardController : DashboardController
    {        
        /// <summary>
        /// Application service that supplies the authorized page list and the admin check;
        /// _authService below is ASP.NET Core's evaluator, used to authorize a single page.
        /// </summary>
        private readonly UniversalDashboard.Interfaces.IAuthorizationService _authorizationService;

        private readonly Microsoft.AspNetCore.Authorization.IAuthorizationService _authService;
        private readonly IDashboardService _dashboardService;

        private readonly Logger Log = LogManager.GetLogger("ProtectedDashboardController");

        public ProtectedDashboardController(IDashboardService dashboardService, IHubContext<DashboardHub> hub, UniversalDashboard.Interfaces.IAuthorizationService authorizationService, Microsoft.AspNetCore.Authorization.IAuthorizationService authService) : base (dashboardService, hub)
        {
            _dashboardService = dashboardService;
            _authorizationService = authorizationService;
            _authService = authService;
        }
        
        public override async Task<IActionResult> IndexImpl()
        {
            Log.Debug("Index");

			// Wrapping the base class's _dashboard gives access to GetLoginPage, RequiresSignIn
			// and GetAdminMode, and the JSON response is built from this wrapper.
			var dashboard = new EnterpriseDashboard(_dashboard);

            var loginPage = dashboard.GetLoginPage();
            // Sign-in is checked before a session id is created, so an unauthenticated request
            // gets 401 without writing to the session.
            if(dashboard.RequiresSignIn(HttpContext.User))
            {
                return Unauthorized();
            }

            var sessionId = HttpContext.Session.GetSessionId();            

            dashboard.Pages = (await _authorizationService.GetAuthorizedPages()).ToList();

            // Admin mode needs both the dashboard setting and an admin caller; if either is false,
            // admin mode is off.
            dashboard.AdminMode = dashboard.GetAdminMode() && _authorizationService.IsAdmin();
            dashboard.Authenticated = HttpContext.User.Identity.IsAuthenticated;
            // True only when some configured method has PassThru; a missing login page or method
            // list yields null, which the == true comparison turns into false.
            dashboard.AuthenticationPassThru = loginPage?.AuthenticationMethod?.Any(m => m.PassThru) == true;
            dashboard.Licensed = new LicenseManager().GetInstalledLicenseStatus() == LicenseStatus.Licensed;
            dashboard.IsLocal = HttpContext.Request.IsLocal();
            // Whole minutes left out of 60 since StartTime: 15.5 minutes after start gives 44.5,
            // which the cast truncates to 44; after an hour the value is negative.
            dashboard.TimeLeft = (int)(60 - (DateTime.UtcNow - _dashboardService.StartTime).TotalMinutes);

            return Json(new { dashboard, session = sessionId, pages =  dashboard.Pages });

        }

		public override async Task<IActionResult> PageImpl()
        {
            var pageName = HttpContext.GetRouteValue("pageName") as string;

            Log.Debug("Index - Page = " + pageName);

            if(pageName == "Not Authorized")
            {
                return Json("Badfasfsa");
            }

            // Hyphens count as spaces and case is ignored, so the route value "user-settings"
            // matches a page named "User Settings"; the search covers all pages, and authorization
            // is checked next.
            var dashboardPage = _dashboard.Pages.FirstOrDefault(m => m.Name?.Replace("-", " ").Equals(pageName?.Replace("-", " "), StringComparison.OrdinalIgnoreCase) == true);
            if(dashboardPage == null)
            {
                return NotFound();
            }

            if((await _authService.AuthorizeAsync(HttpContext.User, dashboardPage, new PageAuthorizationRequirement())).Succeeded)
            {
                return Json(dashboardPage);
            }

            // A page that fails authorization gets the same 404 as a missing page, so callers
            // cannot tell the two apart.
            return NotFound();
        }
    }

	public static class SessionExtensions
	{
		public static string GetSessionId(this ISession session)
		{
			Guid sessionId;

			// The id is stored as the 16 bytes of a GUID under "SessionId"; the first call creates
			// and stores one, and later calls in the same session return the same string.
			if(session.TryGetValue("SessionId", out byte[] sessionIdArray))
			{
				sessionId = new Guid(sessionIdArray);
			}
			else
			{
				sessionId = Guid.NewGuid();
				session.Set("SessionId", sessionId.ToByteArray());
			}

			return sessionId.ToString();
		}
	}
}
