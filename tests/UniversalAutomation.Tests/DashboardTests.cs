/*
 * Starts the example dashboard program as a separate dotnet process that all tests of the class
 * share, and drives it over HTTP. Requests carry bearer tokens signed with the same key the
 * process got in its environment. The fixture reads the process's output up to the line naming its
 * listening address, keeping the timing line it passes on the way. Each token carries a name and
 * roles. The tests check that the dashboard description, its pages and its component endpoints
 * depend on whether the caller is signed in and on their roles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Xunit;
using DashboardTokenHelper = UniversalDashboard.Utilities.JsonWebTokenHelper;

namespace UniversalAutomation.Tests
{
    /// <summary>
    /// The example program as the host of the enterprise extension, with HTTP as the client.
    /// </summary>
    public class DashboardTests : IClassFixture<DashboardTests.Example>
    {
        /// <summary>
        /// Given to the process as DASHBOARD_SIGNING_KEY, and the same value signs the tests'
        /// tokens, so the server can verify them.
        /// </summary>
        private const string Key = "the example's key that is long enough";
        private readonly Example _example;

        public DashboardTests(Example example)
        {
            _example = example;
        }

        public sealed class Example : IDisposable
        {
            private readonly Process _process;

            public Example()
            {
                // Four levels up from the server's output folder leaves the folder that holds the
                // UniversalAutomation project. The example's build is then found under
                // examples/EnterpriseDashboard/bin, in the same configuration folder the server
                // was built in, then net10.0.
                var folder = Path.GetFullPath(Path.Combine(ServerHost.OutputFolder, "..", "..", "..", "..", "examples", "EnterpriseDashboard", "bin", Path.GetFileName(Path.GetDirectoryName(ServerHost.OutputFolder)), "net10.0"));
                var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, Environment = { ["DASHBOARD_SIGNING_KEY"] = Key } };
                startInfo.ArgumentList.Add(Path.Combine(folder, "EnterpriseDashboard.dll"));
                _process = Process.Start(startInfo);
                // The host logs to the console too; the example's own lines come after its start.
                string line;
                // Reads until the "Listening on " line; a "Start the dashboard host" line seen
                // before it is kept as StepLine, a later one replacing an earlier one. If the
                // output ends first, line is null and the Substring below throws, failing the
                // fixture.
                while ((line = _process.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening on "))
                {
                    StepLine = line.StartsWith("Start the dashboard host") ? line : StepLine;
                }
                // For a line "Listening on X" the address is X, and Get appends each route to it.
                Address = line.Substring("Listening on ".Length);
                // The rest of the output keeps being read in the background, so the process is not
                // held up by a full output pipe.
                _process.StandardOutput.ReadToEndAsync();
            }

            public string StepLine { get; private set; }
            public string Address { get; }

            public void Dispose()
            {
                // Kill(true) ends the whole process tree started by dotnet.
                _process.Kill(true);
                _process.WaitForExit();
            }
        }

        private static string Token(string name, params string[] roles)
        {
            // Issuer and audience are both "UniversalDashboard", the token lasts five minutes, the
            // name fills two of the claims, and no extra claims are added.
            return new DashboardTokenHelper("UniversalDashboard", "UniversalDashboard", Key).GenerateJwt(name, DateTime.UtcNow.AddMinutes(5), name, roles, new Dictionary<string, string>());
        }

        private (HttpStatusCode, JsonElement) Get(string route, string token = null)
        {
            using var client = new HttpClient();
            if (token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            var response = client.GetAsync(_example.Address + route).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            // The body is parsed only for a success status with content; otherwise the element is
            // default, and reading a property from it would throw.
            return (response.StatusCode, body.Length > 0 && response.IsSuccessStatusCode ? JsonDocument.Parse(body).RootElement : default);
        }

        [Fact]
        public void TheExampleTimesItsStart()
        {
            // The line must read like "Start the dashboard host: 12.5 ms".
            Assert.Matches(@"^Start the dashboard host: [0-9.]+ ms$", _example.StepLine);
        }

        [Fact]
        public void TheDashboardNeedsASignedInCallerAndShowsTheirPages()
        {
            // Without a token the dashboard route answers 401, but a page route answers 404.
            Assert.Equal((HttpStatusCode.Unauthorized, HttpStatusCode.NotFound), (Get("/api/internal/dashboard").Item1, Get("/api/internal/dashboard/page/Home").Item1));

            var (status, reader) = Get("/api/internal/dashboard", Token("bob", "User"));
            var (_, admin) = Get("/api/internal/dashboard", Token("alice", "User", "Administrator"));

            Assert.Equal(HttpStatusCode.OK, status);
            var dashboard = reader.GetProperty("dashboard");
            // A caller with only the User role sees only Home; adding Administrator adds Admin
            // after it.
            Assert.Equal(new[] { "Home" }, reader.GetProperty("pages").EnumerateArray().Select(m => m.GetProperty("name").GetString()));
            Assert.Equal((false, false, true, false, true), (dashboard.GetProperty("licensed").GetBoolean(), dashboard.GetProperty("adminMode").GetBoolean(),
                dashboard.GetProperty("authenticated").GetBoolean(), dashboard.GetProperty("authenticationPassThru").GetBoolean(), dashboard.GetProperty("isLocal").GetBoolean()));
            Assert.InRange(dashboard.GetProperty("timeLeft").GetInt32(), 50, 60);
            Assert.True(Guid.TryParse(reader.GetProperty("session").GetString(), out _));
            Assert.Equal(new[] { "Home", "Admin" }, admin.GetProperty("pages").EnumerateArray().Select(m => m.GetProperty("name").GetString()));
            Assert.True(admin.GetProperty("dashboard").GetProperty("adminMode").GetBoolean());
        }

        [Fact]
        public void APageOrEndpointBehindAPolicyIsThereOnlyForUsersWhoMeetIt()
        {
            var reader = Token("bob", "User");
            var admin = Token("alice", "User", "Administrator");

            // A page or endpoint behind a policy answers 404, not 403, to a caller who doesn't
            // meet the policy.
            Assert.Equal(HttpStatusCode.NotFound, Get("/api/internal/dashboard/page/Admin", reader).Item1);
            Assert.Equal("Settings", Get("/api/internal/dashboard/page/Admin", admin).Item2.GetProperty("content").GetString());
            Assert.Equal("Welcome", Get("/api/internal/dashboard/page/Home", reader).Item2.GetProperty("content").GetString());
            Assert.Equal(HttpStatusCode.NotFound, Get("/api/internal/component/element/secret", reader).Item1);
            Assert.Equal("for administrators", Get("/api/internal/component/element/secret", admin).Item2[0].GetString());
            // The year endpoint is called with no token and still returns its value.
            Assert.Equal(DateTime.UtcNow.Year, Get("/api/internal/component/element/year").Item2[0].GetInt32());
        }
    }
}
