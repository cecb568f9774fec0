/*
 * Deletes each secret manager given, through the pipeline or by first position, from the server,
 * with one delete call per record and no output.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Remove, "UASecretManager", DefaultParameterSetName = "All")]
    public class RemoveSecretManagerCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public SecretManager SecretManager { get; set; }

        protected override void ProcessRecord()
        {
            RestService.Delete(SecretManager);
        }
    }
}
