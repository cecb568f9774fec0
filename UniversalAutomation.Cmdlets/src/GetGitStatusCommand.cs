/*
 * Fetches git status records from the server once, in EndProcessing, and writes each one to the
 * pipeline.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAGitStatus", DefaultParameterSetName = "All")]
    public class GetGitStatusCommand : RemoteCommand
    {
        protected override void EndProcessing()
        {
            WriteObject(RestService.Get<GitStatus>(), true);
        }
    }
}
