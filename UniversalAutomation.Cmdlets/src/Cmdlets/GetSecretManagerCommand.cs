/*
 * Lists every secret manager from the server and writes each one to the pipeline as a separate
 * object.
 */
using System.Management.Automation;
using UniversalAutomation.Cmdlets;

namespace UniversalAutomation.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "UASecretManager")]
    public class GetSecretManagerCommand : RemoteCommand
    {
        protected override void EndProcessing()
        {
            // Runs once in EndProcessing, so it does not depend on pipeline input; the call sends
            // a GET to api/v1/SecretManager.
            WriteObject(RestService.Get<SecretManager>(), enumerateCollection: true);
        }
    }
}
