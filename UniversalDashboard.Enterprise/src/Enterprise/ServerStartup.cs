/*
 * Extends the dashboard's cmdlets with authentication and authorization parameters and hooks
 * enterprise setup into server startup. ExtendCmdlets adds the runtime parameters, then appends
 * ConfigureServices, Configure and ConfigureMvc to ServerStartup's action lists. ConfigureMvc
 * installs ControllerFeatureProvider, which swaps the base dashboard and component controllers for
 * protected subclasses and adds the authentication, license and diagnostics controllers.
 * ConfigureServices and Configure each build the same list of authentication methods, login page
 * methods first and REST methods after. They pass that list to AuthenticationConfigurator, once
 * for service registration and once for the request pipeline.
 */
namespace UniversalDashboard.Enterprise
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Mvc.ApplicationParts;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.Server.IISIntegration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;
    using System.Reflection;
    using UniversalDashboard.Cmdlets;
    using UniversalDashboard.Interfaces;
    using UniversalDashboard.Models;
    using UniversalDashboard.Services;

    public class ControllerFeatureProvider : IApplicationFeatureProvider<Microsoft.AspNetCore.Mvc.Controllers.ControllerFeature>
    {
        public void PopulateFeature(System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.Mvc.ApplicationParts.ApplicationPart> parts, Microsoft.AspNetCore.Mvc.Controllers.ControllerFeature feature)
        {
            // Removing the base controllers leaves the protected subclasses added below to serve
            // those routes; Remove just returns false, with no error, when a type is not in the
            // list.
            feature.Controllers.Remove(typeof(UniversalDashboard.Controllers.DashboardController).GetTypeInfo());
            feature.Controllers.Remove(typeof(UniversalDashboard.Controllers.ComponentController).GetTypeInfo());
            feature.Controllers.Add(typeof(UniversalDashboard.Controllers.AuthenticationController).GetTypeInfo());
            feature.Controllers.Add(typeof(UniversalDashboard.Controllers.LicenseController).GetTypeInfo());
            feature.Controllers.Add(typeof(UniversalDashboard.Controllers.DiagnosticsController).GetTypeInfo());
            feature.Controllers.Add(typeof(ProtectedComponentController).GetTypeInfo());
            feature.Controllers.Add(typeof(ProtectedDashboardController).GetTypeInfo());
        }
    }

    public static class DynamicParameters
    {
        public static void ExtendCmdlets()
        {
            // Each parameter carries a bare ParameterAttribute, so it is optional, not positional,
            // and available in every parameter set of its cmdlet.
            NewEndpointCommand.DynamicParameters.Add("AuthorizationPolicy", new RuntimeDefinedParameter("AuthorizationPolicy", typeof(string[]), new Collection<System.Attribute>() { new ParameterAttribute() }));
            NewEndpointCommand.DynamicParameters.Add("Public", new RuntimeDefinedParameter("Public", typeof(SwitchParameter), new Collection<System.Attribute>() { new ParameterAttribute() }));

            NewPageCommand.DynamicParameters.Add("AuthorizationPolicy", new RuntimeDefinedParameter("AuthorizationPolicy", typeof(string[]), new Collection<System.Attribute>() { new ParameterAttribute() }));

            NewDashboardCommand.DynamicParameters.Add("LoginPage", new RuntimeDefinedParameter("LoginPage", typeof(LoginPage), new Collection<System.Attribute>() { new ParameterAttribute() }));
            NewDashboardCommand.DynamicParameters.Add("AdminMode", new RuntimeDefinedParameter("AdminMode", typeof(SwitchParameter), new Collection<System.Attribute>() { new ParameterAttribute() }));

            StartRestApiCommand.DynamicParameters.Add("AuthenticationMethod", new RuntimeDefinedParameter("AuthenticationMethod", typeof(AuthenticationMethod[]), new Collection<System.Attribute>() { new ParameterAttribute() }));
            StartRestApiCommand.DynamicParameters.Add("AuthorizationPolicy", new RuntimeDefinedParameter("AuthorizationPolicy", typeof(AuthorizationPolicy[]), new Collection<System.Attribute>() { new ParameterAttribute() }));

            // Registers the three configuration methods below with ServerStartup; nothing else in
            // this file calls them.
            ServerStartup.ConfigureServiceActions.Add(ConfigureServices);
            ServerStartup.ConfigureActions.Add(Configure);
            ServerStartup.ConfigureMvcActions.Add(ConfigureMvc);
        }

        private static void ConfigureMvc(IMvcBuilder mvc)
        {
            mvc.ConfigureApplicationPartManager(x => {
                x.FeatureProviders.Add(new ControllerFeatureProvider());
            });
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            // Both authorization handlers are registered under the same interface, and ASP.NET
            // Core authorization resolves every registered handler, so both take part in each
            // authorization check.
            services.AddTransient<IAuthorizationService, AuthorizationService>();
            services.AddTransient<LicenseManager>();
            services.AddSingleton<Microsoft.AspNetCore.Authorization.IAuthorizationHandler, EndpointAuthorizationHandler>();
            services.AddSingleton<Microsoft.AspNetCore.Authorization.IAuthorizationHandler, PageAuthorizationHandler>();

            // The container is not built yet at this stage, so the dashboard service is read from
            // its registration's ImplementationInstance; a registration made by type or factory
            // yields null here.
            var dashboardService = services.FirstOrDefault(m => m.ServiceType == typeof(IDashboardService))?.ImplementationInstance as IDashboardService;
            var authenticationMethods = new List<AuthenticationMethod>();

            // Login page methods go in first, then REST methods; Configure builds its list in the
            // same order, so both AuthenticationConfigurator calls receive the same methods.
            var dashboardLoginPage = dashboardService?.Dashboard?.GetLoginPage();
            if(dashboardLoginPage?.AuthenticationMethod != null)
            {
                authenticationMethods.AddRange(dashboardLoginPage.AuthenticationMethod);
            }

            var restAuthentication = dashboardService.DashboardOptions.GetRestAuthentication();
            if (restAuthentication != null)
            {
                authenticationMethods.AddRange(restAuthentication);
            }

            AuthenticationConfigurator.ConfigureAuthentication(services, authenticationMethods.ToArray(), dashboardService);
        }

        static void Configure(IApplicationBuilder app, IHostingEnvironment env, ILoggerFactory loggerFactory, IApplicationLifetime lifetime)
        {
            // The container exists by now, so the service is resolved normally; GetRequiredService
            // throws if IDashboardService was never registered.
            var dashboardService = app.ApplicationServices.GetRequiredService<IDashboardService>();
            var authenticationMethods = new List<AuthenticationMethod>();

            var dashboardLoginPage = dashboardService?.Dashboard?.GetLoginPage();
            if (dashboardLoginPage?.AuthenticationMethod != null)
            {
                authenticationMethods.AddRange(dashboardLoginPage.AuthenticationMethod);
            }

            var restAuthentication = dashboardService.DashboardOptions.GetRestAuthentication();
            if (restAuthentication != null)
            {
                authenticationMethods.AddRange(restAuthentication);
            }

            AuthenticationConfigurator.ConfigureAuthentication(app, authenticationMethods.ToArray());
        }
    }
}
