/*
 * Loads the cmdlet module into an in-process PowerShell and runs two of its cmdlets with no
 * server. A credential cmdlet must accept only a variable marked secret. A pipeline cmdlet must
 * record its inputs into the caller's list while still writing them on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class CmdletTests
    {
        private static PowerShell CreateShell()
        {
            var state = InitialSessionState.CreateDefault2();
            // CreateDefault2 gives only the core commands, so the module is imported from the
            // assembly file that defines OutPipelineCommand.
            state.ImportPSModule(typeof(OutPipelineCommand).Assembly.Location);
            return PowerShell.Create(state);
        }

        [Fact]
        public void NewCredentialRefusesAVariableThatIsNotSecret()
        {
            using var shell = CreateShell();
            shell.AddCommand("New-UACredential").AddParameter("UserName", "adam").AddParameter("Password", new Variable { Name = "pw" });

            var error = Assert.Throws<CmdletInvocationException>(() => shell.Invoke());

            Assert.Contains("secret variable", error.Message);
            // The failed command is still queued on the shell, so it is cleared before the secret
            // variable is tried on the same shell.
            shell.Commands.Clear();
            var credential = shell.AddCommand("New-UACredential").AddParameter("UserName", "adam").AddParameter("Password", new Variable { Name = "pw", Secret = true }).Invoke<Credential>().Single();
            Assert.Equal("pw", credential.Password.Name);
        }

        [Fact]
        public void OutPipelineRecordsEachNonNullInputAndPassesItOn()
        {
            using var shell = CreateShell();
            var collection = new List<string>();
            shell.AddScript("param($c) 1, $null, 'two' | Out-UAPipeline -Collection $c").AddArgument(collection);

            var output = shell.Invoke();

            Assert.Equal(new object[] { 1, "two" }, output.Select(m => m.BaseObject));
            // The list holds serialized text, not objects; deserializing each entry gives back 1
            // and "two", and the null input left no entry.
            Assert.Equal(new object[] { 1, "two" }, collection.Select(PSSerializer.Deserialize));
        }
    }
}
