/*
 * Sends a secret manager definition to the server in EndProcessing and writes back the
 * SecretManager it returns, with each script block passed as its text.
 */
using System.Management.Automation;

namespace UniversalAutomation.Cmdlets
{
	[Cmdlet(VerbsCommon.New, "UASecretManager")]
	public class NewSecretManagerCommand : RemoteCommand
	{
		[Parameter(Mandatory = true)]
		public string Name { get; set; }
		
		[Parameter(Mandatory = true)]
		public ScriptBlock Get { get; set; }
		
		[Parameter]
		public ScriptBlock Set { get; set; }
		
		[Parameter]
		public string Description { get; set; }
		
		[Parameter]
		public string RequiredPowerShellVersion { get; set; }

		protected override void EndProcessing()
		{
			// Get is mandatory, so its text is always set; Set is optional and yields null when
			// omitted.
			WriteObject(RestService.Post<SecretManager>(new SecretManager
			{
				GetSecretScript = Get.ToString(),
				Name = Name,
				SetSecretScript = Set?.ToString(),
				Description = Description,
				RequiredPowerShellVersion = RequiredPowerShellVersion
			}));
		}
	}
}
