/*
 * Fetches a single Stats object through RestService.GetSingle, once, in EndProcessing, and writes
 * it out.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAStats", DefaultParameterSetName = "All")]
    public class GetStatsCommand : RemoteCommand
    {
        protected override void EndProcessing()
        {
            WriteObject(RestService.GetSingle<Stats>(), true);
        }
    }
}
