/*
 * Fetches an identity by id from the server, applies only the parameters the caller bound, and
 * writes the whole record back with PUT.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UAIdentity")]
    public class SetIdentityCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0, ParameterSetName = "Identity")]
        public Identity Identity { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public Role Role { get; set; }

        protected override void ProcessRecord()
        {

            // With a piped Identity, its Id is copied first, so both parameter sets continue
            // through the same id-based fetch.
            if (ParameterSetName == "Identity")
            {
                Id = Identity.Id;
            }

            // Fetches the server's current copy, so fields the caller did not pass keep their
            // stored values.
            var currentIdentity = RestService.Get<Identity>(Id, "identity");

            // BoundParameters tells an omitted Name apart from one passed explicitly. Only an
            // explicit null or empty Name throws, before anything is sent.
            if (MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                if (string.IsNullOrEmpty(Name))
                {
                    throw new System.Exception("Identity Name must not be null");
                }
                currentIdentity.Name = Name;
            }

            // An unbound Role leaves the fetched value untouched.
            if (MyInvocation.BoundParameters.ContainsKey("Role"))
            {
                currentIdentity.Role = Role;
            }

            RestService.Put(currentIdentity);    // Update object



        }
    }
}
