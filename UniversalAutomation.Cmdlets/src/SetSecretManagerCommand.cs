using System.Management.Automation;

namespace UniversalAutomation
{
    /// <summary>
    /// Updates a secret manager. The stored record is fetched by id, each bound parameter is
    /// written onto its matching field, and the result is sent back with PUT. The Get and Set
    /// parameters fill GetSecretScript and SetSecretScript. Unlike the other Set cmdlets, no value
    /// is checked for null or empty.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "UASecretManager")]
    public class SetSecretManagerCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "SecretManager", Position = 0, ValueFromPipeline = true)]
        public SecretManager SecretManager { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public string Get { get; set; }

        [Parameter]
        public string Set { get; set; }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public string RequiredPowerShellVersion { get; set; }

        protected override void ProcessRecord()
        {
            // A piped SecretManager only supplies its Id. The record itself is re-read from the
            // server.
            if (ParameterSetName == "SecretManager")
            {
                Id = SecretManager.Id;
            }

            // Uses the single-id overload, which requests api/v1/SecretManager/{Id}.
            var currentSecretManager = RestService.Get<SecretManager>(Id);


            // Any bound value is copied as is, including null or an empty string.
            if (MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                currentSecretManager.Name = Name;
            }


            // The parameter named Get maps to GetSecretScript.
            if (MyInvocation.BoundParameters.ContainsKey("Get"))
            {
                currentSecretManager.GetSecretScript = Get;
            }

            // The parameter named Set maps to SetSecretScript.
            if (MyInvocation.BoundParameters.ContainsKey("Set"))
            {
                currentSecretManager.SetSecretScript = Set;
            }

            if (MyInvocation.BoundParameters.ContainsKey("Description"))
            {
                currentSecretManager.Description = Description;
            }

            if (MyInvocation.BoundParameters.ContainsKey("RequiredPowerShellVersion"))
            {
                currentSecretManager.RequiredPowerShellVersion = RequiredPowerShellVersion;
            }

            // Every field not bound keeps the value returned by the GET above.
            RestService.Put(currentSecretManager);    // Update object 

        }
    }
}
