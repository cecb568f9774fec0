/*
 * Builds a Credential locally from a user name and a variable, rejecting any variable that is not
 * marked secret; nothing is sent to the server, and the work runs once in EndProcessing.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UACredential")]
    public class NewCredentialCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, Position = 1)]
        public string UserName { get; set; }

        [Parameter(Mandatory = true, Position = 2)]
        public Variable Password { get; set; }

        protected override void EndProcessing()
        {
            if(Password.Secret == false)
            {
                throw new Exception("You must use a secret variable for the password.");
            }

            WriteObject(new Credential() { UserName = UserName, Password = Password });
        }
    }
}
