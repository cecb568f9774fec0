using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Security.Claims;
using UniversalDashboard.Models;

namespace UniversalDashboard.Models
{
    /// <summary>
    /// The sign-in page of a dashboard, with the ways to sign in on it.
    /// </summary>
    public class LoginPage
    {
        public List<AuthenticationMethod> AuthenticationMethod { get; set; } = new List<AuthenticationMethod>();
    }

    /// <summary>
    /// One way to sign in; PassThru takes the caller's own sign-in without asking.
    /// </summary>
    public class AuthenticationMethod
    {
        public bool PassThru { get; set; }
    }

    /// <summary>
    /// A named rule for pages and endpoints: its Definition receives the user (a ClaimsPrincipal)
    /// and returns true when the user meets it.
    /// </summary>
    public class AuthorizationPolicy
    {
        public string Name { get; set; }

        public ScriptBlock Definition { get; set; }

        public bool IsMetBy(ClaimsPrincipal user)
        {
            using var powerShell = PowerShell.Create();
            var output = powerShell.AddScript(Definition.ToString()).AddArgument(user).Invoke();
            return !powerShell.HadErrors && LanguagePrimitives.IsTrue(output.LastOrDefault());
        }
    }
}

namespace UniversalDashboard.Enterprise
{
    /// <summary>
    /// A dashboard as a signed-in caller gets it: its pages, and what the enterprise part knows
    /// of the caller and the server.
    /// </summary>
    public class EnterpriseDashboard : Dashboard
    {
        public EnterpriseDashboard(Dashboard dashboard)
        {
            Title = dashboard.Title;
            Pages = dashboard.Pages.ToList();
            Properties = dashboard.Properties;
        }

        public bool AdminMode { get; set; }
        public bool Authenticated { get; set; }
        public bool AuthenticationPassThru { get; set; }
        public bool Licensed { get; set; }
        public bool IsLocal { get; set; }
        public int TimeLeft { get; set; }
    }

    /// <summary>
    /// Reads what the enterprise part's dynamic parameters carry in the models.
    /// </summary>
    public static class DashboardExtensions
    {
        public static LoginPage GetLoginPage(this Dashboard dashboard) => Read<LoginPage>(dashboard.Properties, "LoginPage");

        /// <summary>
        /// A dashboard whose login page has an authentication method is for signed-in users.
        /// </summary>
        public static bool RequiresSignIn(this Dashboard dashboard, ClaimsPrincipal user)
        {
            var loginPage = dashboard.GetLoginPage();
            return loginPage != null && loginPage.AuthenticationMethod?.Any() == true && user?.Identity?.IsAuthenticated == false;
        }

        public static bool GetAdminMode(this Dashboard dashboard) => Read<bool>(dashboard.Properties, "AdminMode");

        public static AuthenticationMethod[] GetRestAuthentication(this DashboardOptions options) => Read<AuthenticationMethod[]>(options.Properties, "AuthenticationMethod");

        public static AuthorizationPolicy[] GetAuthorizationPolicies(this DashboardOptions options) => Read<AuthorizationPolicy[]>(options.Properties, "AuthorizationPolicy") ?? new AuthorizationPolicy[0];

        /// <summary>
        /// A page or endpoint that names authorization policies is allowed to a user who meets
        /// one of them; one that names none, to all.
        /// </summary>
        public static bool Allows(this DashboardOptions options, IDictionary<string, object> properties, ClaimsPrincipal user)
        {
            var names = Read<string[]>(properties, "AuthorizationPolicy");
            return names == null || names.Length == 0
                || options.GetAuthorizationPolicies().Any(m => names.Contains(m.Name) && m.IsMetBy(user));
        }

        public static T Read<T>(IDictionary<string, object> properties, string name) => properties.TryGetValue(name, out var value) && value is T result ? result : default;
    }
}
