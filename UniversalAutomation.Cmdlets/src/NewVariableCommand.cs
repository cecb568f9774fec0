/*
 * Creates a variable on the server, failing if one with the same name exists, and writes the
 * stored variable. The Public and Secret parameter sets differ only in SecretManager, which the
 * Secret set requires.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UAVariable")]
    public class NewVariableCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName = "Public")]
        [Parameter(Mandatory = true, ParameterSetName = "Secret")]
        public string Name { get; set; }

        [Parameter(ParameterSetName = "Public")]
        [Parameter(ParameterSetName = "Secret")]
        public string Value { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "Secret")]
        public SecretManager SecretManager { get; set; }

        protected override void ProcessRecord()
        {
            var checkIfExists = RestService.Get<Variable>(Name);

            if (checkIfExists != null)
            {
                throw new Exception($"A Variable with the name: \"{Name}\" already exists. Provide a unique name.");
            }

            // Secret is derived from whether a secret manager was given, so a variable is marked
            // secret exactly when it is created through the Secret set.
            WriteObject(RestService.Post(new Variable() { Name = Name, Value = Value, Secret = SecretManager != null , SecretManager = this.SecretManager }));
        }
    }
}
