/*
 * Works on the database that DatabaseTests provides, seeded by the constructor. It checks two
 * services: grooming, which removes old jobs together with the records tied to them, and the
 * resolver, which picks an inserted PowerShell version from a version specifier.
 */
using System;
using System.Linq;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ExecutionRuleTests : DatabaseTests
    {
        public ExecutionRuleTests()
        {
            _database.Seed();
        }

        [Fact]
        public void GroomDeletesJobsOlderThanGroomDaysWithTheirRecords()
        {
            var old = _database.Jobs.Insert(new Job { CreatedTime = DateTime.UtcNow.AddDays(-10) });
            var recent = _database.Jobs.Insert(new Job { CreatedTime = DateTime.UtcNow.AddDays(-1) });
            foreach (var job in new[] { old, recent })
            {
                _database.JobOutput.Insert(new JobOutput { Job = job });
                _database.JobParameters.Insert(new JobParameter { Job = job });
                _database.JobPipelineOutput.Insert(new JobPipelineOutput { Job = job });
                _database.JobFeedback.Insert(new JobFeedback { Job = job });
            }

            // With the seeded setting, neither the 10-day-old nor the 1-day-old job is removed.
            new GroomService(_database).Groom();
            Assert.Equal(2, _database.Jobs.Count());

            var settings = _database.Settings.First();
            settings.GroomDays = 5;
            _database.Settings.Update(settings);
            // With GroomDays at 5, the 10-day-old job and its four records go, leaving the recent
            // job and its four.
            new GroomService(_database).Groom();

            Assert.Equal(new[] { recent.Id }, _database.Jobs.Get().Select(m => m.Id));
            Assert.Equal(4, _database.JobOutput.Count() + _database.JobParameters.Count() + _database.JobPipelineOutput.Count() + _database.JobFeedback.Count());
            Assert.All(_database.JobOutput.Get(), m => Assert.Equal(recent.Id, m.Job.Id));
        }

        [Fact]
        public void ASpecifierPicksTheNewestMatchingVersion()
        {
            foreach (var version in new[] { "7.4.6", "7.6.10", "7.6.2", "5.1" })
            {
                _database.PowerShellVersions.Insert(new PowerShellVersion { Version = version, Path = "pwsh" + version });
            }
            var resolver = new PowerShellResolver(_database);

            // Versions compare numerically, so 7.6.10 beats 7.6.2. A null specifier takes the
            // newest of all, "7" and "6" both give 7.6.10, "7.4" gives 7.4.6, and "5" gives 5.1.
            Assert.Equal(new[] { "7.6.10", "7.6.10", "7.4.6", "5.1", "7.6.10" },
                new[] { null, "7", "7.4", "5", "6" }.Select(m => resolver.GetPowerShellVersion(m).Version));
            Assert.Null(resolver.GetPowerShellVersion("8"));
            Assert.Null(resolver.GetPowerShellVersion("NoSuchShell"));
            // The installed versions must include a 7.x entry whose arguments contain -NoProfile.
            Assert.Contains(new PowerShellResolver(_database).GetInstalledVersions(), m => m.Version.StartsWith("7.") && m.Arguments.Contains("-NoProfile"));
        }
    }
}
