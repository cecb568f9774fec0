// Stand-in for the dashboard framework's host: extensions add their services, middleware and MVC
// configuration to the static lists; Start serves the dashboard's controllers, SignalR hub and
// session on the given address.
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IApplicationLifetime = Microsoft.AspNetCore.Hosting.IApplicationLifetime;
using IHostingEnvironment = Microsoft.AspNetCore.Hosting.IHostingEnvironment;
using UniversalDashboard.Interfaces;

namespace UniversalDashboard
{
    public static class ServerStartup
    {
        public static List<Action<IServiceCollection>> ConfigureServiceActions { get; } = new List<Action<IServiceCollection>>();

        public static List<Action<IApplicationBuilder, IHostingEnvironment, ILoggerFactory, IApplicationLifetime>> ConfigureActions { get; } =
            new List<Action<IApplicationBuilder, IHostingEnvironment, ILoggerFactory, IApplicationLifetime>>();

        public static List<Action<IMvcBuilder>> ConfigureMvcActions { get; } = new List<Action<IMvcBuilder>>();

        public static IHost Start(IDashboardService dashboardService, IPAddress address, int port)
        {
            var host = Host.CreateDefaultBuilder()
                .ConfigureWebHostDefaults(web => web
                    .UseKestrel(kestrel => kestrel.Listen(address, port))
                    .ConfigureServices(services =>
                    {
                        services.AddSingleton(dashboardService);
                        services.AddHttpContextAccessor();
                        // The framework's own controllers are its only application part; an
                        // extension brings its controllers through its feature provider.
                        var mvc = services.AddMvc().ConfigureApplicationPartManager(manager =>
                        {
                            manager.ApplicationParts.Clear();
                            manager.ApplicationParts.Add(new AssemblyPart(typeof(ServerStartup).Assembly));
                        });
                        ConfigureMvcActions.ForEach(action => action(mvc));
                        services.AddSignalR();
                        services.AddDistributedMemoryCache();
                        services.AddSession();
                        ConfigureServiceActions.ForEach(action => action(services));
                    })
                    .Configure(app =>
                    {
                        var services = app.ApplicationServices;
                        app.UseSession();
                        ConfigureActions.ForEach(action => action(app, services.GetRequiredService<IHostingEnvironment>(), services.GetRequiredService<ILoggerFactory>(), services.GetRequiredService<IApplicationLifetime>()));
                        app.UseRouting();
                        app.UseEndpoints(endpoints =>
                        {
                            endpoints.MapControllers();
                            endpoints.MapHub<DashboardHub>("/dashboardhub");
                        });
                    }))
                .Build();
            host.Start();
            return host;
        }
    }
}
