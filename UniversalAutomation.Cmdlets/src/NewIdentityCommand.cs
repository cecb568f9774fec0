/*
 * Creates an identity on the server after checking that the name is free, and writes the created
 * identity.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UAIdentity")]
    public class NewIdentityCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public string Name { get; set; }

        [Parameter]
        public Role Role { get; set; }

        protected override void ProcessRecord()
        {
            if (Role == null)
            {
                // When no Role is given, the identity gets the role the server returns for the
                // name Administrator.
                Role = RestService.Get<Role>("Administrator");
            }

            // A non-null lookup by name means the name is taken, so the command stops with an
            // error before anything is posted.
            var checkIdent = RestService.Get<Identity>(Name);

            if (checkIdent != null)
            {
                throw new Exception($"An Identity with the name: \"{Name}\" already exists, a unique name is required!");
            }

            WriteObject(RestService.Post<Identity>(new Identity() { Name = Name, Role = Role }));
        }
    }
}
