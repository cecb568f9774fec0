// The host's part for the enterprise extension, and no more: it extends the dashboard's cmdlets,
// builds a dashboard with them, starts the dashboard host on 127.0.0.1 and times that start.
// Usage: dotnet run --project examples/EnterpriseDashboard [port]; callers sign in with a bearer
// token that JsonWebTokenHelper makes with the key of DASHBOARD_SIGNING_KEY.
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using StackExchange.Profiling;
using UniversalDashboard;
using UniversalDashboard.Cmdlets;
using UniversalDashboard.Enterprise;
using UniversalDashboard.Services;
using UniversalDashboard.Utilities;

// Used as both issuer and audience, and the same two values go to JsonWebTokenHelper below.
const string Name = "UniversalDashboard";
var signingKey = Environment.GetEnvironmentVariable("DASHBOARD_SIGNING_KEY") ?? "a signing key of at least thirty-two characters";
// Port 0 lets the server pick a free port; the real address is read back after the start.
var port = args.Length > 0 ? args[0] : "0";

// Runs before the module is imported and the script runs, so the cmdlets already take
// -AuthorizationPolicy, -LoginPage, -AdminMode and -Public.
DynamicParameters.ExtendCmdlets();
// Tokens are accepted only with this issuer and audience and a signature from the key made from
// signingKey.
AuthenticationConfigurator.TokenValidationParameters = new TokenValidationParameters
{
    ValidIssuer = Name,
    ValidAudience = Name,
    IssuerSigningKey = new JsonWebTokenHelper(Name, Name, signingKey).CreateSecurityKey()
};

var state = InitialSessionState.CreateDefault2();
state.ImportPSModule(typeof(NewDashboardCommand).Assembly.Location);
using var shell = PowerShell.Create(state);
// The variables set here stay in the shell's runspace for the second script. The one-method login
// page makes signed-out users sign in, but the year endpoint is Public, so it answers them anyway.
shell.AddScript(@"
    $pages = @(
        New-UDPage -Name Home -Content 'Welcome'
        New-UDPage -Name Admin -Content 'Settings' -AuthorizationPolicy Administrators
    )
    $login = [UniversalDashboard.Models.LoginPage]@{ AuthenticationMethod = @([UniversalDashboard.Models.AuthenticationMethod]::new()) }
    $dashboard = New-UDDashboard -Title Example -Pages $pages -LoginPage $login -AdminMode
    $policy = [UniversalDashboard.Models.AuthorizationPolicy]@{ Name = 'Administrators'; Definition = { param($User) $User.IsInRole('Administrator') } }
    $endpoints = @(
        New-UDEndpoint -Id year -Endpoint { [DateTime]::UtcNow.Year } -Public
        New-UDEndpoint -Id secret -Endpoint { 'for administrators' } -AuthorizationPolicy Administrators
    )").Invoke();

MiniProfiler.StartNew("Example");
IHost host;
// Cast to Timing so its name and duration can be read after the using block has stopped it.
var step = (Timing)Profiler.Step("Start the dashboard host");
using (step)
{
    // Clears the first script so it is not run again.
    shell.Commands.Clear();
    // Single expects the host as the only output; BaseObject unwraps it from its PSObject.
    host = (IHost)shell.AddScript($"Start-UDRestApi -Dashboard $dashboard -Endpoint $endpoints -AuthorizationPolicy $policy -Address 127.0.0.1 -Port {port}").Invoke().Single().BaseObject;
}
var address = host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
Console.WriteLine($"{step.Name}: {step.DurationMilliseconds} ms");
Console.WriteLine($"Listening on {address}");
host.WaitForShutdown();
