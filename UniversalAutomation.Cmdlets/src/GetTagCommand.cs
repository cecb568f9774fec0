/*
 * Retrieves tags: all of them, one by Id, or one by name.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UATag", DefaultParameterSetName = "All")]
    public class GetTagCommand : RemoteCommand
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
        /// This runs once per invocation because no parameter binds from the pipeline.
        /// </summary>
        protected override void EndProcessing()
        {
            // Both named sets make their parameter mandatory, so the set name alone decides the
            // query. Anything else is the default All set.
            if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Tag>(Id), true);
            }
            else if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Tag>(Name), true);
            }
            else // All
            {
                WriteObject(RestService.Get<Tag>(), true);
            }
        }
    }
}
