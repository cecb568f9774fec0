// Stand-in for the dashboard framework's services: the running dashboard, its licence check and
// its sign-in. Sign-in is not rebuilt: a caller signs in with a bearer token that validates with
// TokenValidationParameters, which the host sets. No licence server can be had, so the licence
// check never answers Licensed.
using System;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using UniversalDashboard.Interfaces;
using UniversalDashboard.Models;

namespace UniversalDashboard.Interfaces
{
    public interface IDashboardService
    {
        Dashboard Dashboard { get; }
        DashboardOptions DashboardOptions { get; }
        DateTime StartTime { get; }
    }
}

namespace UniversalDashboard.Services
{
    public class DashboardService : IDashboardService
    {
        public DashboardService(Dashboard dashboard, DashboardOptions dashboardOptions)
        {
            Dashboard = dashboard;
            DashboardOptions = dashboardOptions;
        }

        public Dashboard Dashboard { get; }
        public DashboardOptions DashboardOptions { get; }
        public DateTime StartTime { get; } = DateTime.UtcNow;
    }

    public enum LicenseStatus
    {
        Unlicensed,
        Licensed
    }

    public class LicenseManager
    {
        public LicenseStatus GetInstalledLicenseStatus() => LicenseStatus.Unlicensed;
    }

    public static class AuthenticationConfigurator
    {
        public static TokenValidationParameters TokenValidationParameters { get; set; }

        /// <summary>
        /// With any authentication method, bearer tokens sign callers in.
        /// </summary>
        public static void ConfigureAuthentication(IServiceCollection services, object[] authenticationMethods, IDashboardService dashboardService)
        {
            if (authenticationMethods.Length > 0)
            {
                services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                    .AddJwtBearer(options => options.TokenValidationParameters = TokenValidationParameters);
            }
        }

        public static void ConfigureAuthentication(IApplicationBuilder app, object[] authenticationMethods)
        {
            if (authenticationMethods.Length > 0)
            {
                app.UseAuthentication();
            }
        }
    }
}
