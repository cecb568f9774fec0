/*
 * Runs the server end to end through four xUnit facts, and each fact that touches disk works in a
 * temporary folder of its own. The first drives a pwsh script against the built module and
 * executable and stops the server in three ways. The second pushes commits to a bare git remote
 * and checks what the server copies into its store and pushes back. The last two cover folders
 * becoming directories and the change lists that GitService reports. The private Git helper runs
 * the git command line and fails the test, showing stderr, on any non-zero exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using UniversalAutomation.Git;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ServerTests
    {
        [Fact]
        public void PwshStartsTheServerAndStopsItInEachForm()
        {
            var folder = Directory.CreateTempSubdirectory("ua").FullName;
            var module = Path.Combine(ServerHost.OutputFolder, "UniversalAutomation.psm1");
            var server = Path.Combine(ServerHost.OutputFolder, "UniversalAutomation");
            // Each way of stopping gets its own port, so a server still releasing its port cannot
            // block the next start.
            int graceful = ServerHost.FreePort(), forced = ServerHost.FreePort(), signaled = ServerHost.FreePort();

            // Each check prints one line, and the assert below expects them in this order. The
            // third server is started with Start-Process rather than Start-UAServer, so
            // Stop-UAServer must stop a process it is handed, and the loop polls the port until it
            // accepts connections. The script runs in the temporary folder, which is where
            // signaled.log is written.
            var output = ServerHost.Pwsh($@"
                Import-Module '{module}'
                $p = Start-UAServer -Port {graceful}
                (Invoke-WebRequest http://localhost:{graceful}/hangfire).StatusCode
                (Invoke-WebRequest http://localhost:{graceful}/swagger/v1/swagger.json).Content.Contains('/api/v1/Script')
                Connect-UAServer -ComputerName http://localhost:{graceful}
                Stop-UAServer
                'graceful ' + $p.WaitForExit(30000)
                $p = Start-UAServer -Port {forced}
                Stop-UAServer -Force
                'forced ' + $p.WaitForExit(30000)
                $p = Start-Process -PassThru '{server}' -ArgumentList '--Port',{signaled} -RedirectStandardOutput signaled.log
                while (-not (Test-Connection localhost -TcpPort {signaled})) {{ Start-Sleep -Milliseconds 300 }}
                $id = $p.Id
                Stop-UAServer -Server $p
                'signaled ' + ($null -eq (Get-Process -Id $id -ErrorAction SilentlyContinue))", folder);

            // Empty entries are dropped and each line is trimmed, so trailing carriage returns and
            // blank lines do not break the comparison.
            Assert.Equal(new[] { "200", "True", "graceful True", "forced True", "signaled True" }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()));
            // The server's redirected output must contain its stopped message, which shows that
            // the signal let it shut down through its own path.
            Assert.Contains("has been stopped", File.ReadAllText(Path.Combine(folder, "signaled.log")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CommitsPushedToTheRemoteSyncIntoTheDatabase()
        {
            // Builds a bare remote and a clone of it, then commits scripts under Tools, metadata
            // under .ua in a tree that mirrors Tools with a .Meta.ps1 suffix, and tag, variable
            // and settings scripts that return objects.
            var folder = Directory.CreateTempSubdirectory("ua").FullName;
            var remote = Path.Combine(folder, "remote.git");
            var work = Path.Combine(folder, "work");
            Git(folder, "init", "--bare", "remote.git");
            Git(folder, "clone", remote, "work");
            Directory.CreateDirectory(Path.Combine(work, ".ua"));
            Directory.CreateDirectory(Path.Combine(work, "Tools"));
            File.WriteAllText(Path.Combine(work, "Tools", "hello.ps1"), "param([string]$Who = 'world', [int]$Times)\n\"hello $Who\"");
            File.WriteAllText(Path.Combine(work, ".ua", "tags.ps1"), "[UniversalAutomation.Tag]::new('remote', 'from git', 'red')");
            File.WriteAllText(Path.Combine(work, ".ua", "variables.ps1"), "[UniversalAutomation.VariableInfo]::new('RemoteVariable', 'remote value')\n[UniversalAutomation.VariableInfo]::new('Hidden', 'Vault', $true)");
            Directory.CreateDirectory(Path.Combine(work, ".ua", "Tools"));
            File.WriteAllText(Path.Combine(work, ".ua", "Tools", "hello.Meta.ps1"), "$ScriptInfo = [UniversalAutomation.ScriptInfo]::new()\n$ScriptInfo.FullPath = 'Tools/hello.ps1'\n$ScriptInfo.Tags = @('remote')\n$ScriptInfo");
            File.WriteAllText(Path.Combine(work, ".ua", "settings.ps1"), "$Settings = [UniversalAutomation.Settings]::new()\n$Settings.GroomDays = 7\n$Settings.LogLevel = 'Warning'\n$Settings");
            Git(work, "add", "-A");
            // The committer is passed with -c so no global git identity is needed, and that name
            // is later expected as the script's identity.
            Git(work, "-c", "user.name=alice", "-c", "user.email=alice@example.com", "commit", "-m", "Add things");
            Git(work, "push", "origin", "HEAD");

            using var server = new ServerHost("--GitRemote", remote, "--Wait", "true");

            var script = server.Single<Script>("Get-UAScript -Name hello.ps1");
            Assert.Equal("Tools/hello.ps1", script.FullPath);
            Assert.Equal("Tools", server.Single<Folder>("Get-UAFolder -Id $args[0]", script.Folder.Id).Name);
            // Parameters come from the script's param block; Times has no default, so its text
            // ends after the second '='.
            Assert.Equal(new[] { "Who=System.String='world'", "Times=System.Int32=" }, server.Many<ScriptParameter>("Get-UAScriptParameter -ScriptId $args[0]", script.Id).Select(m => $"{m.Name}={m.Type}={m.DefaultValue}"));
            Assert.Equal("alice", server.Single<Identity>("Get-UAIdentity -Id $args[0]", script.Identity.Id).Name);
            Assert.Equal("red", server.Single<Tag>("Get-UATag -Name remote").Color);
            Assert.Equal("remote value", server.Single<Variable>("Get-UAVariable -Name RemoteVariable").Value);
            Assert.Equal(7, server.Single<Settings>("Get-UASetting").GroomDays);
            Assert.Equal("remote", server.Single<Tag>("Get-UAScriptTag -Script (Get-UAScript -Name hello.ps1)").Name);

            // A metadata file deleted takes the script's tags with it; a secret variable written
            // as a plain one is no longer secret; with no metadata file, untagging writes none.
            Git(work, "rm", "-q", ".ua/Tools/hello.Meta.ps1");
            File.WriteAllText(Path.Combine(work, ".ua", "variables.ps1"), "[UniversalAutomation.VariableInfo]::new('RemoteVariable', 'remote value')\n[UniversalAutomation.VariableInfo]::new('Hidden', 'plain now')");
            Git(work, "-c", "user.name=alice", "-c", "user.email=alice@example.com", "commit", "-q", "-am", "Untag and unhide");
            Git(work, "push", "origin", "HEAD");
            // Creating a folder is the server call made after each push, and the asserts that
            // follow expect the pushed commit to be in the store by then.
            server.Invoke("New-UAFolder -Name First");
            Assert.Empty(server.Invoke("Get-UAScriptTag -Script (Get-UAScript -Name hello.ps1)"));
            Assert.Equal("plain now:False", server.Many<Variable>("Get-UAVariable -Name Hidden").Select(m => m.Value + ":" + m.Secret).Single());
            // Tagging and then untagging a script with no metadata file must leave the server's
            // repository without one.
            server.Invoke("$s = Get-UAScript -Name hello.ps1; $t = Get-UATag -Name remote; Add-UAScriptTag -Script $s -Tag $t; Remove-UAScriptTag -Script $s -Tag $t");
            Assert.False(File.Exists(Path.Combine(server.Repository, ".ua", "Tools", "hello.Meta.ps1")));

            // The server has pushed its own commit for folder First, so the clone pulls first;
            // otherwise git would reject the next push as non-fast-forward.
            Git(work, "pull", "-q", "origin");
            Git(work, "rm", "-r", "-q", "Tools", ".ua/tags.ps1", ".ua/variables.ps1");
            Git(work, "-c", "user.name=alice", "-c", "user.email=alice@example.com", "commit", "-m", "Remove things");
            Git(work, "push", "origin", "HEAD");
            server.Invoke("New-UAFolder -Name Trigger");

            Assert.Empty(server.Invoke("Get-UAScript"));
            Assert.Empty(server.Invoke("Get-UATag"));
            Assert.Empty(server.Invoke("Get-UAVariable"));
            // Removing Tools removes its folder, while the root and the folders created through
            // the server remain.
            Assert.Equal(new[] { "/", "First", "Trigger" }, server.Many<Folder>("Get-UAFolder").Select(m => m.Name));
            Assert.All(server.Many<GitStatus>("Get-UAGitStatus"), m => Assert.Equal(GitStatusResult.Success, m.Result));
            Git(work, "pull", "-q", "origin");
            // The keep file arriving through the pull shows that the server pushes folder
            // creations back to the remote.
            Assert.True(File.Exists(Path.Combine(work, "Trigger", FolderSync.KeepFile)));

            // A commit that fails to sync is applied again with the commit that mends it.
            File.WriteAllText(Path.Combine(work, ".ua", "tags.ps1"), "[UniversalAutomation.Tag]::new('again', '', 'blue'");
            File.WriteAllText(Path.Combine(work, ".ua", "variables.ps1"), "[UniversalAutomation.VariableInfo]::new('Later', 'after the fix')");
            Git(work, "add", "-A");
            Git(work, "-c", "user.name=alice", "-c", "user.email=alice@example.com", "commit", "-q", "-m", "Broken tags");
            Git(work, "push", "origin", "HEAD");
            server.Invoke("New-UAFolder -Name Second");
            Assert.Contains(server.Many<GitStatus>("Get-UAGitStatus"), m => m.Result == GitStatusResult.Failed);
            Git(work, "pull", "-q", "origin");
            File.WriteAllText(Path.Combine(work, ".ua", "tags.ps1"), "[UniversalAutomation.Tag]::new('again', '', 'blue')");
            Git(work, "-c", "user.name=alice", "-c", "user.email=alice@example.com", "commit", "-q", "-am", "Mended tags");
            Git(work, "push", "origin", "HEAD");
            server.Invoke("New-UAFolder -Name Third");
            // The variable from the broken commit appears only after the mending commit, so the
            // whole failed commit was applied again and not just the mended file.
            Assert.Equal("after the fix", server.Single<Variable>("Get-UAVariable -Name Later").Value);
            Assert.Equal("blue", server.Single<Tag>("Get-UATag -Name again").Color);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NewFolderIsADirectoryUnderItsParent()
        {
            using var server = new ServerHost();

            // The inner New-UAFolder runs first, and the folder it returns becomes the parent.
            var child = server.Single<Folder>("New-UAFolder -Name Child -Parent (New-UAFolder -Name Parent)");

            Assert.Equal("Parent", server.Single<Folder>("Get-UAFolder -Id $args[0]", child.Parent.Id).Name);
            Assert.Equal("Child", server.Single<Folder>("Get-UAFolder -Parent (Get-UAFolder -Name Parent)").Name);
            // Git does not track empty directories, so each folder is kept in the repository by a
            // keep file inside its directory.
            Assert.True(File.Exists(Path.Combine(server.Repository, "Parent", "Child", FolderSync.KeepFile)));
        }

        [Fact]
        public void GitServiceReportsDirectoriesAroundTheirFiles()
        {
            var folder = Directory.CreateTempSubdirectory("ua").FullName;
            var git = new GitService(new AgentSettings { RepositoryPath = folder });
            git.Initialize();
            git.WriteFileAndCommit("A/B/x.ps1", "1", "first", "alice");
            // Each ancestor directory is listed before its file, parents first, and flagged as a
            // directory.
            Assert.Equal(new[] { "A:Added:True", "A/B:Added:True", "A/B/x.ps1:Added:False" }, git.GetAllFiles().Select(m => $"{m.Path}:{m.Type}:{m.IsDirectory}"));
            var first = git.HeadSha;
            // Writing identical content makes no commit, so HeadSha stays the same.
            git.WriteFileAndCommit("A/B/x.ps1", "1", "unchanged", "bob");
            Assert.Equal(first, git.HeadSha);

            git.WriteFileAndCommit("top.ps1", "2", "second", "bob");
            // Deleting A removes the directory together with everything under it.
            git.DeleteFileAndCommit("A", "third", "carol");

            // File changes come before directory changes, and directories are listed child before
            // parent, the reverse of GetAllFiles. Each entry carries the committer of the latest
            // commit that touched it.
            Assert.Equal(new[] { "A/B/x.ps1:Deleted:carol", "top.ps1:Added:bob", "A/B:Deleted:carol", "A:Deleted:carol" },
                git.GetChangesSinceCommit(first).Select(m => $"{m.Path}:{m.Type}:{m.Committer}"));
            Assert.Equal(new[] { "top.ps1" }, git.GetAllFiles().Select(m => m.Path));
            Directory.Delete(folder, true);
        }

        private static void Git(string folder, params string[] arguments)
        {
            // ArgumentList passes each argument unquoted, so paths with spaces need no escaping.
            var startInfo = new ProcessStartInfo("git") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            using var process = Process.Start(startInfo);
            // The error text is read before waiting so it can serve as the assertion message when
            // git fails.
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, error);
        }
    }
}
