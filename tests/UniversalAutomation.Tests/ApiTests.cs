/*
 * Drives the server's tag, script, variable, secret-manager, identity, role, PowerShell-version,
 * setting and licence cmdlets through ServerHost. Each test checks two things: the objects the
 * cmdlets return and the PowerShell files the server writes into its repository. All tests in the
 * class share one ServerHost through the xUnit class fixture, so objects one test makes are seen
 * by the others. xUnit runs them one at a time but in no fixed order, so where a listing could
 * hold another test's objects, the assertions filter by name before comparing.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ApiTests : IClassFixture<ServerHost.Shared>
    {
        private readonly ServerHost _server;

        public ApiTests(ServerHost.Shared server)
        {
            _server = server;
        }

        /// <summary>
        /// Paths are relative to the server's repository root; File.ReadAllText throws if the file
        /// is absent, which fails the test too.
        /// </summary>
        private string ReadFile(string path) => File.ReadAllText(Path.Combine(_server.Repository, path));

        [Fact]
        public void TagsAreKeptInTheRepository()
        {
            // Only Alpha gets a description, so Beta, and Gamma after its rename, has an empty
            // one.
            _server.Invoke("New-UATag -Name Alpha -Color red -Description first; New-UATag -Name Beta -Color blue");

            // A second tag with an existing name must fail, and the error text must say it already
            // exists.
            Assert.Contains("already exists", Assert.ThrowsAny<Exception>(() => _server.Invoke("New-UATag -Name Alpha")).Message);
            // Beta is renamed to Gamma and recoloured in one call and Alpha is removed, so of the
            // three names only Gamma:green should remain.
            _server.Invoke("Set-UATag -Tag (Get-UATag -Name Beta) -Color green -Name Gamma; Remove-UATag -Tag (Get-UATag -Name Alpha)");

            // The substring test keeps only this test's tags: the names other tests make (Reports,
            // Red, Navy) are not substrings of "Alpha Beta Gamma".
            var tags = _server.Many<Tag>("Get-UATag").Where(m => "Alpha Beta Gamma".Contains(m.Name)).Select(m => m.Name + ":" + m.Color);
            Assert.Equal(new[] { "Gamma:green" }, tags);
            // The renamed tag is written back with an empty description because Beta was created
            // without one.
            Assert.Contains("[UniversalAutomation.Tag]::new('Gamma', '', 'green')", ReadFile(".ua/tags.ps1"));
            Assert.DoesNotContain("Alpha", ReadFile(".ua/tags.ps1"));
        }

        [Fact]
        public void ScriptsAreFilesWithTheirMetadata()
        {
            // The name is given without an extension, and the script block takes an int Days
            // parameter that later checks expect to be replaced.
            var script = _server.Single<Script>(@"
                $tag = New-UATag -Name Reports
                $folder = New-UAFolder -Name Daily
                New-UAScript -Name Report -Folder $folder -Tag $tag -Description 'daily' -ScriptBlock { param([int]$Days) $Days }");
            _server.Invoke("New-UAScript -Name Other -ScriptBlock { 'other' }");

            // FullPath joins the folder name and the script name with .ps1 appended.
            Assert.Equal("Daily/Report.ps1", script.FullPath);
            // The clash is expected even though this Report would sit at the root rather than in
            // Daily.
            Assert.Contains("already exists", Assert.ThrowsAny<Exception>(() => _server.Invoke("New-UAScript -Name Report -ScriptBlock { }")).Message);
            Assert.Equal(script.Id, _server.Single<Script>("Get-UAScript -Id $args[0]", script.Id).Id);
            Assert.Equal(script.Id, _server.Single<Script>("Get-UAScript -FolderId $args[0]", script.Folder.Id).Id);
            // Assert.Subset takes the superset first, so this asks that both Report.ps1 and
            // Other.ps1 be among the scripts the piped values select, with others allowed.
            Assert.Subset(_server.Many<Script>("$args[0], 1 | Get-UAScript", script.Folder.Id).Select(m => m.Name).ToHashSet(), new[] { "Report.ps1", "Other.ps1" }.ToHashSet());
            // Name carries the extension but not the folder, unlike FullPath.
            Assert.Equal(new[] { "Report.ps1" }, _server.Many<Script>("Get-UAScript -Tag (Get-UATag -Name Reports)").Select(m => m.Name));
            // Metadata sits under .ua at the script's folder path, in a Meta.ps1 file that lists
            // the script's tag names.
            Assert.Contains("$ScriptInfo.Tags = @('Reports')", ReadFile(".ua/Daily/Report.Meta.ps1"));

            // Both -Content and -ScriptBlock are given; the file check below expects the script
            // block's text to be what is stored.
            _server.Invoke("Set-UAScript -Id $args[0] -Content 'replaced' -ScriptBlock { param([string]$Name) $Name } -Status Published -Notes 'takes a name'", script.Id);

            var changed = _server.Single<Script>("Get-UAScript -Name Report.ps1");
            Assert.Equal(ScriptStatus.Published, changed.Status);
            // The stored text keeps the spaces that stood inside the braces.
            Assert.Equal(" param([string]$Name) $Name ", ReadFile("Daily/Report.ps1"));
            // The parameters are read from the new content, so Days is gone and Name is typed
            // System.String.
            Assert.Equal(new[] { "Name:System.String" }, _server.Many<ScriptParameter>("Get-UAScriptParameter -Script $args[0]", changed).Select(m => m.Name + ":" + m.Type));
            // Exactly two history messages are expected, the supplied notes first and then the
            // content change.
            Assert.Equal(new[] { "takes a name", "Setting script content: Report.ps1" }, _server.Many<Common.Models.ScriptHistory>("Get-UAScriptHistory -ScriptId $args[0]", script.Id).Select(m => m.Message));

            _server.Invoke("Rename-UAScript -Script (Get-UAScript -Name Report.ps1) -Name Summary; Remove-UAScript -Script (Get-UAScript -Name Other.ps1)");

            // Scripts named Tagged come from ScriptTagsAreAddedAndRemoved on the same server and
            // are left out; after the rename and removal, Summary.ps1 is the only one expected.
            Assert.Equal(new[] { "Summary.ps1" }, _server.Many<Script>("Get-UAScript").Select(m => m.Name).Where(m => m != "Report.ps1" && m != "Other.ps1" && !m.StartsWith("Tagged")));
            // Rename moves the file within its folder, and removal deletes the file from disk.
            Assert.True(File.Exists(Path.Combine(_server.Repository, "Daily", "Summary.ps1")));
            Assert.False(File.Exists(Path.Combine(_server.Repository, "Daily", "Report.ps1")));
            Assert.False(File.Exists(Path.Combine(_server.Repository, "Other.ps1")));
        }

        [Fact]
        public void ScriptTagsAreAddedAndRemoved()
        {
            _server.Invoke("New-UATag -Name Red; New-UATag -Name Blue; New-UAScript -Name Tagged -ScriptBlock { }");

            _server.Invoke("$s = Get-UAScript -Name Tagged.ps1; Add-UAScriptTag -Script $s -Tag (Get-UATag -Name Red); Add-UAScriptTag -Script $s -Tag (Get-UATag -Name Blue)");
            var both = _server.Many<Tag>("Get-UAScriptTag -Script (Get-UAScript -Name Tagged.ps1)").Select(m => m.Name);
            _server.Invoke("Remove-UAScriptTag -Script (Get-UAScript -Name Tagged.ps1) -Tag (Get-UATag -Name Red); Set-UATag -Tag (Get-UATag -Name Blue) -Name Navy");

            // Tags come back in the order they were added.
            Assert.Equal(new[] { "Red", "Blue" }, both);
            // Blue was renamed after it was attached, so the script's tag list shows the new name
            // Navy.
            Assert.Equal(new[] { "Navy" }, _server.Many<Tag>("Get-UAScriptTag -Script (Get-UAScript -Name Tagged.ps1)").Select(m => m.Name));
        }

        [Fact]
        public void VariablesAndSecretManagers()
        {
            // Spare and Other exist only to be removed; the secret variable gets no value, only
            // the manager that would supply it.
            _server.Invoke(@"
                $manager = New-UASecretManager -Name Vault -Get { param($Name) ""secret of $Name"" }
                New-UASecretManager -Name Spare -Get { } | Out-Null
                New-UAVariable -Name Plain -Value one | Out-Null
                New-UAVariable -Name Other -Value two | Out-Null
                New-UAVariable -Name Hidden -SecretManager $manager | Out-Null
                Set-UAVariable -Variable (Get-UAVariable -Name Plain) -Value changed
                Remove-UAVariable -Variable (Get-UAVariable -Name Other)
                Set-UASecretManager -SecretManager (Get-UASecretManager | ? Name -eq Vault) -Name Safe -Description 'the vault'
                Get-UASecretManager | ? Name -eq Spare | Remove-UASecretManager");

            // A duplicate variable name is refused just as tags and scripts are.
            Assert.Contains("already exists", Assert.ThrowsAny<Exception>(() => _server.Invoke("New-UAVariable -Name Plain")).Message);
            // The whole list is compared, so no other test here may create variables; a secret
            // variable shows an empty value and the current name of its manager, renamed from
            // Vault to Safe.
            Assert.Equal(new[] { "Plain=changed", "Hidden=:Safe" }, _server.Many<Variable>("Get-UAVariable").Select(m => $"{m.Name}={m.Value}" + (m.Secret ? ":" + m.SecretManager.Name : "")));
            Assert.Equal(new[] { "Safe:the vault" }, _server.Many<SecretManager>("Get-UASecretManager").Select(m => m.Name + ":" + m.Description));
            // A plain variable is written with its value, a secret one with its manager's name and
            // a third $true argument; RemoveEmptyEntries drops the empty piece after a trailing
            // newline.
            Assert.Equal(new[] { "[UniversalAutomation.VariableInfo]::new('Plain','changed')", "[UniversalAutomation.VariableInfo]::new('Hidden','Safe', $true)" },
                ReadFile(".ua/variables.ps1").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void IdentitiesRolesAndPowerShellVersions()
        {
            // Three roles exist before any are made, in this order.
            Assert.Equal(new[] { "Administrator", "Operator", "Reader" }, _server.Many<Role>("Get-UARole").Select(m => m.Name));
            // bob is renamed and given role 3 in one call; the check below expects that role to be
            // Reader.
            _server.Invoke(@"
                New-UAIdentity -Name ada | Out-Null
                New-UAIdentity -Name bob -Role (Get-UARole -Name Operator) | Out-Null
                Set-UAIdentity -Identity (Get-UAIdentity -Name bob) -Name robert -Role (Get-UARole -Id 3)
                New-UAPowerShellVersion -Version 9.9 -Path /opt/pwsh9 -Arguments '-NoLogo' | Out-Null
                New-UAPowerShellVersion -Version 9.8 -Path /opt/pwsh98 | Out-Null
                Set-UAPowerShellVersion -PowerShellVersion (Get-UAPowerShellVersion | ? Version -eq 9.9) -Path /opt/pwsh99
                Get-UAPowerShellVersion | ? Version -eq 9.8 | Remove-UAPowerShellVersion");

            Assert.Contains("already exists", Assert.ThrowsAny<Exception>(() => _server.Invoke("New-UAIdentity -Name ada")).Message);
            _server.Invoke("Remove-UAIdentity -Identity (Get-UAIdentity -Name ada)");
            // The System identity is left out; ada has been removed, so robert is the only one
            // expected.
            Assert.Equal(new[] { "robert:Reader" }, _server.Many<Identity>("Get-UAIdentity").Where(m => m.Name != "System").Select(m => m.Name + ":" + m.Role?.Name));
            // Only versions starting with 9 are compared, since the server may list others; 9.9
            // keeps its arguments when only its path is changed.
            Assert.Equal(new[] { "9.9:/opt/pwsh99:-NoLogo" }, _server.Many<PowerShellVersion>("Get-UAPowerShellVersion").Where(m => m.Version.StartsWith("9")).Select(m => $"{m.Version}:{m.Path}:{string.Join(",", m.Arguments)}"));
        }

        [Fact]
        public void SettingsAndLicence()
        {
            // Settings are read, changed in memory and written back whole.
            _server.Invoke("$settings = Get-UASetting; $settings.GroomDays = 12; $settings.LogLevel = 'Warning'; Set-UASetting -Settings $settings");

            Assert.Equal(12, _server.Single<Settings>("Get-UASetting").GroomDays);
            Assert.Contains("$Settings.GroomDays = 12", ReadFile(".ua/settings.ps1"));
            // Get-UALicense yields one object wrapping an empty collection, as
            // LicenseValidator.GetInstalledLicenses returns none.
            Assert.Empty((System.Collections.IEnumerable)_server.Invoke("Get-UALicense").Single().BaseObject);
            // LicenseValidator.Validate throws for every key, and the test expects that failure to
            // surface as a 400 status.
            Assert.Contains("400", Assert.ThrowsAny<Exception>(() => _server.Invoke("Set-UALicense -Key 'any key'")).Message);
        }
    }
}
