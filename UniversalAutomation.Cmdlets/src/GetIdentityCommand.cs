/*
 * Retrieves identities: all of them, one by numeric Id, or one by name.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAIdentity", DefaultParameterSetName = "All")]
    public class GetIdentityCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Name",
            Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// Both named sets make their parameter mandatory, so the final else only sees the Id set,
        /// where Id is always bound.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "All")
            {
                // All is the default set, chosen when neither -Id nor -Name is passed.
                WriteObject(RestService.Get<Identity>(), true);
            }
            else if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Identity>(Name), true);
            }
            else
            {
                WriteObject(RestService.Get<Identity>(Id), true);
            }
        }
    }
}
