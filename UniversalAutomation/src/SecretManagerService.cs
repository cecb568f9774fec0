/*
 * Looks a secret manager up by name and runs its get script in a fresh PowerShell instance to
 * fetch one secret as text.
 */
using System;
using System.Linq;
using System.Management.Automation;

namespace UniversalAutomation
{
    /// <summary>
    /// Reads a secret by running the get script of its secret manager with the secret's name as
    /// the first argument.
    /// </summary>
    public class SecretManagerService : ISecretManagerService
    {
        private readonly IDatabase _database;

        public SecretManagerService(IDatabase database)
        {
            _database = database;
        }

        public string GetSecret(string manager, string name)
        {
            // The first manager with exactly this name is used.
            var secretManager = _database.SecretManagers.Where(m => m.Name == manager).FirstOrDefault();
            if (secretManager == null)
            {
                throw new Exception($"Secret manager '{manager}' does not exist.");
            }

            using (var powerShell = PowerShell.Create())
            {
                // The name is passed as a positional argument, so the script reads it as $args[0]
                // or as its first parameter.
                var output = powerShell.AddScript(secretManager.GetSecretScript).AddArgument(name).Invoke();
                if (powerShell.HadErrors)
                {
                    throw new Exception($"Secret manager '{manager}' failed to get '{name}'. " + powerShell.Streams.Error[0]);
                }
                // The last object written is the secret; no output gives null.
                return output.LastOrDefault()?.ToString();
            }
        }
    }
}
