/*
 * Retrieves roles: all of them, one by name, or one by Id.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UARole", DefaultParameterSetName = "All")]
    public class GetRoleCommand : RemoteCommand
    {
        /// <summary>
        /// Neither Name nor Id is mandatory. The set is still picked by which one is passed,
        /// falling back to All.
        /// </summary>
        [Parameter(
            ParameterSetName = "Name",
            Position = 0)]
        public string Name { get; set; }

        [Parameter(
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        /// <summary>
        /// This works in ProcessRecord although nothing binds from the pipeline, so it runs once
        /// per invocation.
        /// </summary>
        protected override void ProcessRecord()
        {
            if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Role>(Name), true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Role>(Id), true);
            }
            else if (ParameterSetName == "All")
            {
                WriteObject(RestService.Get<Role>(), true);
            }
        }
    }
}
