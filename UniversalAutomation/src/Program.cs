/*
 * Builds the agent's settings from defaults overridden by the environment and the command line,
 * and chooses the LiteDB store. It then runs the web host with those settings registered as a
 * singleton.
 */
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace UniversalAutomation
{
    /// <summary>
    /// Starts the server. Each AgentSettings member and DatabasePath can be given on the command
    /// line (--Port 5000) or in the environment (UA_Port=5000).
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The command line is added last, so it wins over a UA_ variable of the same name.
            var configuration = new ConfigurationBuilder().AddEnvironmentVariables("UA_").AddCommandLine(args).Build();
            var settings = new AgentSettings
            {
                Port = 5000,
                RepositoryPath = "Repository",
                JwtIssuer = "Calroro Software",
                JwtAudience = "UniversalAutomation",
                JwtSigningKey = "REPLACE_WITH_SIGNING_KEY"
            };
            // Binding overwrites only what the configuration gives, so the defaults above stay for
            // everything else.
            configuration.Bind(settings);
            // A relative path is resolved against the working directory once, here.
            settings.RepositoryPath = Path.GetFullPath(settings.RepositoryPath);
            settings.ApiUrl ??= $"http://localhost:{settings.Port}";
            PersistenceService.Configuration = new LiteDBConfiguration(Path.GetFullPath(configuration["DatabasePath"] ?? "database.db"));

            var host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                .UseSerilog()
                .ConfigureWebHostDefaults(web => web
                    .ConfigureServices(services => services.AddSingleton(settings))
                    .UseStartup<Startup>()
                    .UseUrls($"http://localhost:{settings.Port}"))
                .Build();

            // With Wait set, the sync finishes before the host starts serving.
            if (settings.Wait)
            {
                host.Services.GetRequiredService<IGitSyncService>().Sync();
            }

            host.Run();
        }
    }
}
