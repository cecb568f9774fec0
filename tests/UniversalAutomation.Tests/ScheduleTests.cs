/*
 * Starts a server of its own for each test and checks schedules. It covers creating them by
 * cmdlet, their descriptions and next run times, and their entries in the script's metadata file
 * under the repository's .ua folder. It also covers the jobs they start, their removal, schedules
 * written straight into that file and committed with git, and a restart. JobsOf finds a schedule's
 * jobs by their Notes, which are ExecutionService.ScheduleNotes followed by the schedule id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ScheduleTests
    {
        private static Job[] JobsOf(ServerHost server, Schedule schedule) => server.Many<Job>("Get-UAJob").Where(m => m.Notes == ExecutionService.ScheduleNotes + schedule.Id).ToArray();

        [Fact]
        public void CronAndContinuousSchedulesStartJobsUntilRemoved()
        {
            using var server = new ServerHost();
            // The script writes $UAScheduleId and $UASchedule.Id, and both must be the running
            // schedule's id. It gets a cron running every minute in a time zone and a continuous
            // schedule with a 5-second delay.
            server.Invoke("$s = New-UAScript -Name Tick -ScriptBlock { \"$UAScheduleId $($UASchedule.Id)\" }; New-UASchedule -Script $s -Cron '* * * * *' -TimeZone 'Europe/Berlin'; New-UASchedule -Script $s -Continuous -DelaySecond 5");

            var schedules = server.Many<Schedule>("Get-UASchedule -Script (Get-UAScript -Name Tick.ps1)");
            var cron = schedules.Single(m => !m.Continuous);
            var continuous = schedules.Single(m => m.Continuous);
            Assert.Equal("Runs on the cron schedule '* * * * *' in time zone Europe/Berlin.", cron.Description);
            Assert.Equal("Runs continuously, 00:00:05 after each run ends.", continuous.Description);
            // The every-minute cron is due within a minute, and the continuous schedule within its
            // 5-second delay.
            Assert.InRange(cron.NextExecution, DateTime.UtcNow.AddSeconds(-1), DateTime.UtcNow.AddMinutes(1));
            Assert.InRange(continuous.NextExecution, DateTime.UtcNow.AddSeconds(-1), DateTime.UtcNow.AddSeconds(6));
            var metadata = File.ReadAllText(Path.Combine(server.Repository, ".ua", "Tick.Meta.ps1"));
            // Each schedule is stored as a ScheduleInfo constructor call: a cron with its time
            // zone, and a continuous schedule as a number of seconds.
            Assert.Contains("[UniversalAutomation.ScheduleInfo]::new('* * * * *', 'Europe/Berlin')", metadata);
            Assert.Contains("[UniversalAutomation.ScheduleInfo]::new(5)", metadata);

            var deadline = DateTime.UtcNow.AddSeconds(150);
            // Polls once a second, for up to 150 s, until the cron has started a job and the
            // continuous schedule has completed two.
            while ((JobsOf(server, cron).Length < 1 || JobsOf(server, continuous).Count(m => m.Status == JobStatus.Completed) < 2) && DateTime.UtcNow < deadline)
            {
                System.Threading.Thread.Sleep(1000);
            }
            var run = JobsOf(server, continuous).First(m => m.Status == JobStatus.Completed);
            Assert.NotEmpty(JobsOf(server, cron));
            Assert.Equal($"{continuous.Id} {continuous.Id}", server.Single<string>("Get-UAJobPipelineOutput -JobId $args[0]", run.Id));

            // Each change of the metadata file stores its schedules anew, under new ids.
            server.Invoke("Remove-UASchedule -Schedule (Get-UASchedule)[0]; Remove-UASchedule -Schedule (Get-UASchedule)[0]");
            System.Threading.Thread.Sleep(20000);
            // Counted after one wait, then again 20 s later, and the two counts must be equal, so
            // no schedule starts jobs after removal.
            var jobs = server.Invoke("Get-UAJob").Count;
            System.Threading.Thread.Sleep(20000);

            Assert.Empty(server.Invoke("Get-UASchedule"));
            Assert.DoesNotContain("ScheduleInfo", File.ReadAllText(Path.Combine(server.Repository, ".ua", "Tick.Meta.ps1")));
            Assert.Equal(jobs, server.Invoke("Get-UAJob").Count);
        }

        [Fact]
        public void SchedulesWrittenIntoTheRepositoryRunAndSurviveARestart()
        {
            using var server = new ServerHost();
            server.Invoke("New-UAScript -Name Tock -ScriptBlock { 'tock' } | Out-Null");
            var path = Path.Combine(server.Repository, ".ua", "Tock.Meta.ps1");
            var once = DateTime.UtcNow.AddSeconds(10).ToString("o");
            // Inserts two schedules after "$Schedules = @()": a continuous one with a 1-second
            // delay, and a one-time run 10 s ahead in UTC, in round-trip "o" format.
            File.WriteAllText(path, File.ReadAllText(path).Replace("$Schedules = @()", $"$Schedules = @()\n$Schedules += [UniversalAutomation.ScheduleInfo]::new(1)\n$Schedules += [UniversalAutomation.ScheduleInfo]::new([DateTime]'{once}', 'UTC')"));
            Git(server.Repository, "commit", "-a", "-m", "Schedule Tock");

            // Another change is made through the server, after which the committed schedules must
            // be listed.
            server.Invoke("New-UAFolder -Name Trigger | Out-Null");
            var schedules = server.Many<Schedule>("Get-UASchedule");
            var continuous = schedules.Single(m => m.Continuous);
            var oneTime = schedules.Single(m => m.OneTime.HasValue);
            Assert.Equal(TimeSpan.FromSeconds(1), continuous.Delay.Value);
            Assert.StartsWith("Runs once at ", oneTime.Description);
            // Hangfire polls its schedule and its workers poll their queue, each every 15 s.
            var ran = server.WaitFor<Job>($"Get-UAJob | ? Notes -eq '{ExecutionService.ScheduleNotes}{oneTime.Id}'", m => m?.Status == JobStatus.Completed || m?.Status == JobStatus.Failed, 120);
            Assert.Equal(JobStatus.Completed, ran?.Status);
            // Stop shuts the server down through its alive endpoint; Start runs it again in the
            // same folder on the same port.
            server.Stop();
            var restarted = DateTime.UtcNow;
            server.Start();

            // The newest job created after the restart must belong to the continuous schedule, and
            // the one-time schedule must have started only one job in all.
            var job = server.WaitFor<Job>("Get-UAJob -First 1", m => m?.Status == JobStatus.Completed && m.CreatedTime.ToUniversalTime() > restarted, 120);
            Assert.Equal(ExecutionService.ScheduleNotes + continuous.Id, job?.Notes);
            Assert.Single(JobsOf(server, oneTime));
        }

        private static void Git(string folder, params string[] arguments)
        {
            // The user name and email are passed with -c, so the commit needs no git configuration
            // on the machine.
            var startInfo = new ProcessStartInfo("git") { WorkingDirectory = folder };
            foreach (var argument in new[] { "-c", "user.name=alice", "-c", "user.email=alice@example.com" }.Concat(arguments))
            {
                startInfo.ArgumentList.Add(argument);
            }
            using var process = Process.Start(startInfo);
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }
    }
}
