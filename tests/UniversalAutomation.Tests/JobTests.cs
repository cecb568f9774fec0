/*
 * Runs scripts as jobs on one server shared by the class, through ServerHost's cmdlet helpers, and
 * checks what a job records. That covers status, output by stream, pipeline output, parameters,
 * feedback prompts, cancellation, parent jobs, paging and counts, credentials, dot-sourcing, and
 * the concurrency limit. Most tests create a script with a new name, invoke it, wait for it, and
 * read the job back by id to see its final state. Since the server is shared, a setting a test
 * changes is set back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class JobTests : IClassFixture<ServerHost.Shared>
    {
        private readonly ServerHost _server;

        public JobTests(ServerHost.Shared server)
        {
            _server = server;
        }

        private Job Run(string script, string invoke = "")
        {
            // The script name gets a GUID in "N" form, so scripts never clash on the shared
            // server. The doubled braces are the literal braces of the script block. invoke is
            // appended to Invoke-UAScript's arguments, and the wait lasts up to 120000 ms.
            return _server.Single<Job>($"$job = Invoke-UAScript -Script (New-UAScript -Name Job{Guid.NewGuid():N} -ScriptBlock {{ {script} }}) {invoke}; $job | Wait-UAJob -Timeout 120000; Get-UAJob -Id $job.Id");
        }

        [Fact]
        public void AScriptRunsWithItsParametersAndVariables()
        {
            // Greeting holds a plain value. Hidden takes its value from a secret manager whose Get
            // block returns "kept " plus the name, so the job sees "kept Hidden".
            _server.Invoke("New-UAVariable -Name Greeting -Value Hello | Out-Null; New-UAVariable -Name Hidden -SecretManager (New-UASecretManager -Name Vault -Get { param($Name) \"kept $Name\" }) | Out-Null");

            // -ErrorAction Continue keeps Write-Error from failing the job. The Count of 21 comes
            // back doubled to 42 in the pipeline output.
            var job = Run("param([string]$Name, [int]$Count) Write-Host \"$Greeting $Name\"; Write-Warning $Hidden; Write-Error 'wrong'; Write-Progress -Activity Working -Status Half -PercentComplete 50; [pscustomobject]@{ Name = $Name; Count = $Count * 2 }", "-Name Ada -Count 21 -ErrorAction Continue");

            Assert.Equal(JobStatus.Completed, job.Status);
            Assert.Equal(("Working", "Half", 50), (job.Activity, job.StatusDescription, job.PercentComplete));
            Assert.NotEqual(0, job.RunspaceId);
            Assert.True(job.EndTime >= job.StartTime && job.StartTime > job.CreatedTime.AddMinutes(-1));
            var output = _server.Many<JobOutput>("Get-UAJobOutput -JobId $args[0]", job.Id);
            // The Write-Host line is the first output entry.
            Assert.Equal("Hello Ada", output.First().Message);
            Assert.Contains(output, m => m.Type == JobOutputType.Warning && m.Message == "kept Hidden");
            Assert.Contains(output, m => m.Type == JobOutputType.Error && m.Message.StartsWith("wrong"));
            var result = _server.Invoke("Get-UAJobPipelineOutput -JobId $args[0]", job.Id).Single();
            Assert.Equal(("Ada", 42), ((string)result.Properties["Name"].Value, (int)result.Properties["Count"].Value));
            // Parameters come back in the order given, with their values deserialized.
            Assert.Equal(new[] { "Name=Ada", "Count=21" }, _server.Many<JobParameter>("Get-UAJobParameter -JobId $args[0]", job.Id).Select(m => m.Name + "=" + m.DeserializedValue));
            Assert.Equal(Environment.MachineName, job.ComputerName);
            Assert.Contains(_server.Many<Computer>("Get-UAComputer"), m => m.Name == Environment.MachineName);
        }

        [Fact]
        public void ErrorsFailAJobWhoseErrorActionIsStop()
        {
            // Without -ErrorAction, both a throw and a non-terminating Write-Error fail the job.
            Assert.Equal(JobStatus.Failed, Run("throw 'boom'").Status);
            Assert.Equal(JobStatus.Failed, Run("Write-Error 'soft'").Status);
            Assert.Equal(JobStatus.Completed, Run("Write-Error 'soft'", "-ErrorAction Continue").Status);
        }

        [Fact]
        public void AJobWaitsOnFeedbackUntilItIsAnswered()
        {
            // Read-Host asks first; calling Ask without its two mandatory parameters then asks for
            // each. Run is not used here, since its wait would sit on the unanswered prompts.
            var job = _server.Single<Job>("Invoke-UAScript -Script (New-UAScript -Name Ask -ScriptBlock { $answer = Read-Host; function Ask { param([Parameter(Mandatory)]$First, [Parameter(Mandatory)]$Second) \"$First $Second\" }; Write-Host \"got $answer\" (Ask) })");
            _server.WaitFor<Job>($"Get-UAJob -Id {job.Id}", m => m.Status == JobStatus.WaitingOnFeedback);

            // Read before it is answered, so the later check sees its message with Complete still
            // false.
            var feedback = _server.Single<JobFeedback>($"Get-UAJobFeedback -JobId {job.Id}");
            _server.Invoke($"Set-UAJobFeedback -JobFeedback (Get-UAJobFeedback -JobId {job.Id}) -Response yes");
            // Both missing mandatory parameters are asked for, one after the other.
            foreach (var (field, answer) in new[] { ("First", "one"), ("Second", "two") })
            {
                // Polls until an uncompleted feedback exists, which is the next prompt; each one
                // is answered before the next appears.
                var asked = _server.WaitFor<JobFeedback>($"Get-UAJobFeedback -JobId {job.Id} | ? Complete -eq $false", m => m != null);
                Assert.Equal(field, asked?.Message);
                _server.Invoke($"Set-UAJobFeedback -JobFeedback (Get-UAJobFeedback -JobId {job.Id} | ? Complete -eq $false) -Response {answer}");
            }
            _server.Invoke($"Wait-UAJob -JobId {job.Id} -Timeout 60000");

            Assert.Equal(("Read-Host", false), (feedback.Message, feedback.Complete));
            Assert.Equal(JobStatus.Completed, _server.Single<Job>($"Get-UAJob -Id {job.Id}").Status);
            Assert.Equal("got yes one two", _server.Many<JobOutput>($"Get-UAJobOutput -JobId {job.Id}").First().Message);
        }

        [Fact]
        public void StopUAJobCancelsARunningJob()
        {
            var job = _server.Single<Job>("Invoke-UAScript -Script (New-UAScript -Name Long -ScriptBlock { Write-Host started; Start-Sleep 300 })");
            // Waits for the first output line, so the job is running when it is stopped.
            _server.WaitFor<int>($"@(Get-UAJobOutput -JobId {job.Id}).Count", m => m > 0);

            _server.Invoke($"Stop-UAJob -Job (Get-UAJob -Id {job.Id})");

            Assert.Equal(JobStatus.Canceled, _server.WaitFor<Job>($"Get-UAJob -Id {job.Id}", m => m.Status == JobStatus.Canceled).Status);
        }

        [Fact]
        public void AJobStartedInAJobHasItsParent()
        {
            _server.Invoke("New-UAScript -Name Child -ScriptBlock { 'child' } | Out-Null");

            // The child's Id is the parent's last pipeline output. Invoke-UAScript is on the
            // parent script's first line, which the child records as ParentLineNumber 1.
            var parent = Run("$child = Invoke-UAScript -Script (Get-UAScript -Name Child.ps1)\n$child | Wait-UAJob\n$child.Id");

            var childId = _server.Single<long>("Get-UAJobPipelineOutput -JobId $args[0]", parent.Id);
            var child = _server.Single<Job>("Get-UAJob -Id $args[0]", childId);
            Assert.Equal((parent.Id, 1), (child.ParentJob.Id, child.ParentLineNumber));
        }

        [Fact]
        public void JobsAreListedPagedAndCounted()
        {
            var script = _server.Single<Script>("New-UAScript -Name Counted -ScriptBlock { } -ManualTime 30");
            var first = _server.Single<Job>("Invoke-UAScript -Script $args[0] | Wait-UAJob; Get-UAJob -Script $args[0]", script);
            // The second job is started by piping the script's Id and is not waited on. Get-UAJob
            // -Script with -First 1 gives the newest job, which the Id comparison confirms.
            var second = _server.Single<Job>("$null = $args[0].Id | Invoke-UAScript -Notes second; Get-UAJob -Script $args[0] -First 1", script);
            var stats = _server.Single<Stats>("Get-UAStats");

            Assert.True(second.Id > first.Id);
            Assert.Equal(2, _server.Invoke("Get-UAJob -Script $args[0]", script).Count);
            Assert.Equal(new[] { second.Id }, _server.Many<Job>("Get-UAJob -Script $args[0] -Skip 0 -First 1", script).Select(m => m.Id));
            // With -IncludeTotalCount, the first object written is the total as a ulong, and it
            // must equal the number of all jobs.
            var total = _server.Invoke("Get-UAJob -First 1 -IncludeTotalCount");
            Assert.Equal((ulong)_server.Invoke("Get-UAJob").Count, (ulong)total.First().BaseObject);
            Assert.DoesNotContain(_server.Many<Job>("Get-UAJob -Status Failed"), m => m.Status != JobStatus.Failed);
            // The script's -ManualTime 30 is why at least 30 seconds count as saved. All jobs on
            // this server were started by Invoke-UAScript, so the manual count equals the all-time
            // count.
            Assert.True(stats.JobsRunAllTime >= 2 && stats.JobsRunToday == stats.JobsRunAllTime && stats.TimeSavedSeconds >= 30);
            Assert.Equal(stats.JobsRunAllTime, stats.ManualJobsExecuted);
        }

        [Fact]
        public void AScriptWithManualInvocationDisabledIsRefused()
        {
            var error = Assert.ThrowsAny<Exception>(() => _server.Invoke("Invoke-UAScript -Script (New-UAScript -Name Manual -ScriptBlock { } -DisableManualInvocation)"));

            // The refusal surfaces as an error whose message holds the HTTP status 400.
            Assert.Contains("400", error.Message);
        }

        [Fact]
        public void AJobWithACredentialRunsAsThatUser()
        {
            // A temporary folder is its owner's alone; an installed server's folder can be read by the job's user.
            File.SetUnixFileMode(_server.Folder, File.GetUnixFileMode(_server.Folder) | UnixFileMode.OtherRead | UnixFileMode.OtherExecute);
            // The password comes from a secret manager; whoami writes the user the job ran as.
            var job = Run("whoami", "-Credential (New-UACredential -UserName nobody -Password (New-UAVariable -Name Password -SecretManager (New-UASecretManager -Name Keys -Get { 'secret' })))");

            Assert.Equal((JobStatus.Completed, "nobody"), (job.Status, job.UserName));
            Assert.Equal("nobody", _server.Single<string>("Get-UAJobPipelineOutput -JobId $args[0]", job.Id));
        }
    
        [Fact]
        public void DotSourcedFilesAreInlined()
        {
            // The helper file is dot-sourced from the same folder through $PSScriptRoot, and
            // Get-Helper must be defined in the job.
            var job = _server.Single<Job>(@"
                $folder = New-UAFolder -Name Lib
                New-UAScript -Name Helpers -Folder $folder -ScriptBlock { function Get-Helper { 'helped' } } | Out-Null
                $job = Invoke-UAScript -Script (New-UAScript -Name Main -Folder $folder -ScriptBlock { . $PSScriptRoot/Helpers.ps1; Get-Helper })
                $job | Wait-UAJob -Timeout 120000; Get-UAJob -Id $job.Id");

            Assert.Equal("helped", _server.Single<string>("Get-UAJobPipelineOutput -JobId $args[0]", job.Id));
        }

        [Fact]
        public void TheConcurrentJobLimitQueuesTheOthers()
        {
            // A limit of 1 makes the second job wait. The finally block sets Int32.MaxValue back,
            // so later tests on the shared server are not queued.
            _server.Invoke("$s = Get-UASetting; $s.ConcurrentJobLimit = 1; Set-UASetting -Settings $s");
            try
            {
                var jobs = _server.Many<Job>("$s = New-UAScript -Name Limited -ScriptBlock { Start-Sleep 2 }; $jobs = @(Invoke-UAScript -Script $s; Invoke-UAScript -Script $s); $jobs | Wait-UAJob -Timeout 120000; $jobs | % { Get-UAJob -Id $_.Id }");

                // The two runs must not overlap, in either order.
                Assert.True(jobs[1].StartTime >= jobs[0].EndTime || jobs[0].StartTime >= jobs[1].EndTime);
            }
            finally
            {
                _server.Invoke("$s = Get-UASetting; $s.ConcurrentJobLimit = [int]::MaxValue; Set-UASetting -Settings $s");
            }
        }
    }
}
