/*
 * Sets up the web host in two phases. ConfigureServices registers persistence, Hangfire,
 * telemetry, the application services, JWT bearer authentication, Swagger, CORS and MVC. It then
 * builds a temporary provider to do one-time startup work against the database: seeding, failing
 * orphaned jobs, applying log settings, initializing git and recording installed PowerShell
 * versions. Configure then builds the request pipeline and registers the background jobs: a git
 * sync every minute, grooming every hour and a single scheduling run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using Hangfire;
using Invio.Extensions.Authentication.JwtBearer;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using Microsoft.PowerShell;
using Serilog;
using Serilog.AspNetCore;
using Serilog.Core;
using Serilog.Events;

namespace UniversalAutomation
{
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            NativeBinaryLoader.LoadNativeLibraries();
            // AgentSettings must already be registered as a ready-made instance; if it is missing
            // or registered through a factory, agentSettings is null and the later property reads
            // throw.
            var agentSettingsDescriptor = services.FirstOrDefault(m => m.ServiceType == typeof(AgentSettings));
            var agentSettings = agentSettingsDescriptor.ImplementationInstance as AgentSettings;
            if (PersistenceService.Configuration is null)
                throw new Exception("Persistence has not be configured.");
            // Persistence adds its registrations here, using Hangfire's global configuration. This
            // has to happen before BuildServiceProvider below, which resolves IDatabase.
            PersistenceService.Configuration.Configure(services, GlobalConfiguration.Configuration);

            // Stored jobs use the 1.7 data format, simple assembly names for their types and
            // Hangfire's recommended JSON settings, and Hangfire logs in colour to the console.
            services.AddHangfire(configuration => configuration
                    .SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
                    .UseSimpleAssemblyNameTypeSerializer()
                    .UseRecommendedSerializerSettings()
                    .UseColouredConsoleLogProvider());

            TelemetryConfiguration configurationTelemetry = TelemetryConfiguration.CreateDefault();
            configurationTelemetry.InstrumentationKey = "YOUR_INSTRUMENTATION_KEY";
            var telemetryClient = new TelemetryClient(configurationTelemetry);
            // Sends one StartServer event per startup, with Desktop set from LocalOnly, for
            // example "True".
            telemetryClient.TrackEvent("StartServer", new Dictionary<string, string>()
            {
                {"Desktop", agentSettings.LocalOnly.ToString()}
            });
            services.AddHangfireServer(x =>
            {
                // Configure passes the same resolver to UseHangfireServer, so both servers
                // interpret the time zones of recurring jobs the same way.
                x.TimeZoneResolver = new UaTimeZoneResolver();
            });

            // Every TelemetryClient resolved from the container shares the one configuration built
            // above.
            services.AddTransient(m => new TelemetryClient(configurationTelemetry));
            services.AddHttpContextAccessor();
            services.AddTransient<IIdentityService, IdentityService>();
            services.AddTransient<IJobService, JobService>();
            services.AddTransient<ExecutionService>();
            services.AddTransient<IGitService, Git.GitService>();
            services.AddTransient<IGitSyncService, GitSyncService>();
            services.AddTransient<ScriptParameterParser>();
            services.AddTransient<IAccessTokenService, AccessTokenService>();
            services.AddTransient<IDotSourceReplacer, DotSourceReplacer>();
            services.AddTransient<IPowerShellResolver, PowerShellResolver>();
            services.AddTransient<Microsoft.AspNetCore.Mvc.Filters.IFilterProvider, EncFilterProvider>();
            services.AddTransient<ILogConfiguration, LogConfiguration>();
            // Each of these nine lines adds one more IEntitySync implementation rather than
            // replacing the previous one. Resolving IEnumerable<IEntitySync> yields all nine in
            // registration order.
            services.AddTransient<IEntitySync, ScriptSync>();
            services.AddTransient<IEntitySync, ScheduleSync>();
            services.AddTransient<IEntitySync, FolderSync>();
            services.AddTransient<IEntitySync, VariableSync>();
            services.AddTransient<IEntitySync, DeletedFolderSync>();
            services.AddTransient<IEntitySync, ScriptTagSync>();
            services.AddTransient<IEntitySync, ScriptMetadataSync>();
            services.AddTransient<IEntitySync, SettingsSync>();
            services.AddTransient<IEntitySync, TagSync>();
            services.AddTransient<Common.Interfaces.IScriptMetadataSerializer, Services.ScriptMetadataSerializer>();
            services.AddTransient<Common.Interfaces.IVariableSerializer, Services.VariableSerializer>();
            services.AddTransient<ISettingsSerializer, SettingsSerializer>();
            services.AddTransient<IScheduleDescriptionService, ScheduleDescriptionService>();
            services.AddTransient<IVariableLocatorService, VariableLocatorService>();
            services.AddTransient<ISecretManagerService, SecretManagerService>();
            services.AddTransient<GroomService>();

            var jwtHelper = new JsonWebTokenHelper(agentSettings.JwtAudience, agentSettings.JwtIssuer, agentSettings.JwtSigningKey);
            // A token is accepted only if its issuer, audience and signature key all match
            // agentSettings and it has not expired.
            var tokenValidationParameters = new TokenValidationParameters()
            {
                ValidateAudience = true,
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                ValidateIssuer = true,
                ValidIssuer = agentSettings.JwtIssuer,
                ValidAudience = agentSettings.JwtAudience,
                IssuerSigningKey = jwtHelper.CreateSecurityKey()
            };

            services.AddAuthentication("Bearer")
                .AddJwtBearer(x =>
                {
                    x.TokenValidationParameters = tokenValidationParameters;
                    // Keeping the token in the authentication properties is what lets
                    // AccessTokenService read it back through GetTokenAsync("access_token").
                    x.SaveToken = true;
                });
            // Clients can also send the bearer token in the query string; this works together with
            // UseJwtBearerQueryString in Configure.
            services.AddJwtBearerQueryStringAuthentication();
            services.AddSwaggerGen(c =>
            {
                c.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
                {
                    Description = "JWT Authorization header using the Bearer scheme. Example: \"Authorization: Bearer {token}\"",
                    Name = "Authorization",
                    In = ParameterLocation.Header,
                    Type = SecuritySchemeType.ApiKey,
                    Scheme = "Bearer",
                    BearerFormat = "JWT"
                });
                // This global requirement points to the definition by the Id "Bearer", so the Id
                // has to match the name given in AddSecurityDefinition. The scope list is empty
                // because an ApiKey scheme has no scopes.
                var securityRequirement = new OpenApiSecurityRequirement();
                securityRequirement.Add(new OpenApiSecurityScheme
                {
                    Reference = new OpenApiReference {
                        Type = ReferenceType.SecurityScheme,
                        Id = "Bearer"
                    }
                }, new List<string>());
                c.AddSecurityRequirement(securityRequirement);
                c.SwaggerDoc("v1", new OpenApiInfo
                {
                    Version = "v1",
                    Title = "Universal Automation API",
                    Description = "Universal Automation REST API",
                });
                //Set the comments path for the Swagger JSON and UI.
                var assemblyName = Assembly.GetExecutingAssembly().GetName();
                var name = assemblyName.Name + ".xml";
                // The XML doc file sits next to the assembly and is named after it, for example
                // UniversalAutomation.xml. Any "/file:" prefix is stripped from the location. The
                // file is included only if it exists, so a build without doc output still starts.
                var xmlFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace("/file:", ""), name);
                if (File.Exists(xmlFile))
                {
                    c.IncludeXmlComments(xmlFile);
                }
            });
            // The name "CorsPolicy" must match the UseCors call in Configure.
            services.AddCors(options => options.AddPolicy("CorsPolicy",
            builder =>
            {
                builder.AllowAnyOrigin()
                    .AllowAnyMethod()
                    .AllowAnyHeader();
            }));
            // Endpoint routing is turned off so that the UseMvc route table in Configure is used.
            // With ReferenceLoopHandling.Ignore, a reference that points back to an object already
            // being serialized is skipped instead of causing an exception.
            services.AddMvc(options => options.EnableEndpointRouting = false)
                .AddNewtonsoftJson(options => options.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore);
            // The match is on the simple type name only, and the registration found is removed
            // before the provider is built.
            var registryDescriptor = services.FirstOrDefault(descriptor => descriptor.ServiceType.Name == "IRegistryPolicyResolver");
            services.Remove(registryDescriptor);
            // This provider holds a snapshot of the registrations so far and serves only the
            // startup work below.
            var provider = services.BuildServiceProvider();
            var database = provider.GetService<IDatabase>();
            // Seeding runs before Settings.First below; First throws if the settings collection is
            // still empty.
            database.Seed();
            database.FailOrphanedJobs();
            var settings = database.Settings.First();
            // Logging is configured from the stored settings row, not from the container's
            // ILogConfiguration.
            new LogConfiguration().Configure(settings);
            var gitService = provider.GetService<IGitService>();
            gitService.Initialize();

            // Versions are detected only when none are stored yet, so this happens on first start.
            // Grouping by Version keeps the first entry for each distinct version; two installs
            // that both report 7.2 give a single record.
            if(database.PowerShellVersions.Count() == 0)
            {
                var powerShellResolver = provider.GetService<IPowerShellResolver>();
                var versions = powerShellResolver.GetInstalledVersions();
                foreach (var group in versions.GroupBy(m => m.Version))
                {
                    var version = group.First();
                    database.PowerShellVersions.Insert(version);
                }
            }
            // The database file stays with the application's own provider alone.
            provider.Dispose();
        }

        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILoggerFactory loggerFactory)
        {
            // The detailed exception page is shown only in the Development environment.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            // Middleware runs in registration order, so CORS and authentication come before the
            // Hangfire dashboard, Swagger and MVC.
            app.UseCors("CorsPolicy");
            app.UseAuthentication();
            app.UseJwtBearerQueryString();
            app.UseHangfireServer(new BackgroundJobServerOptions() {
                TimeZoneResolver = new UaTimeZoneResolver()
            });
            app.UseHangfireDashboard();
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                // This path matches the "v1" document name passed to SwaggerDoc.
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "Universal Automation API V1");
            });
            app.UseMvc(routes =>
            {
                // For example, /Jobs/Get/5 maps to controller Jobs, action Get and id 5, and /Jobs
                // alone maps to the Index action.
                routes.MapRoute(
                    name: "default",
                    template: "{controller}/{action=Index}/{id?}");
            });
            RecurringJob.AddOrUpdate<GitSyncService>(x => x.Sync(), "*/1 * * * *");
            // Enqueue adds one new scheduling run on each startup.
            BackgroundJob.Enqueue<JobScheduler>(x => x.Schedule());
            RecurringJob.AddOrUpdate<GroomService>(x => x.Groom(), "0 * * * *");
        }
    }
}
