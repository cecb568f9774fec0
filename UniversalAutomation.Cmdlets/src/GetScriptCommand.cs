/*
 * Retrieves scripts in one of six ways: all of them, by Id, by name, by tag, by piped identity or
 * by piped folder Id. The pipeline sets query the server once per record; the rest run once in
 * EndProcessing. Tag filtering is done locally after fetching every script.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAScript", DefaultParameterSetName = "All")]
    public class GetScriptCommand : RemoteCommand
    {
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Id",
            Position = 0)]
        public long Id { get; set; }

        [Parameter(
            Mandatory = true,
            ParameterSetName = "Identity",
            Position = 0,
            ValueFromPipeline = true)]
        public Identity Identity { get; set; }

        /// <summary>
        /// The FolderId set is handled per record, so each piped folder Id is queried.
        /// </summary>
        [Parameter(
            Mandatory = true,
            ParameterSetName = "FolderId",
            Position = 0,
            ValueFromPipeline = true)]
        public long FolderId { get; set; }

        /// <summary>
        /// Name is not bound from the pipeline, so a name lookup is a single request.
        /// </summary>
        [Parameter(
            Mandatory = true,
            ParameterSetName = "Name",
            Position = 0,
            ValueFromPipeline = false)]
        public string Name { get; set; }

        [Parameter(
            Mandatory = false,
            ParameterSetName = "ByTagObject")]
        public Tag Tag { get; set; }

        protected override void ProcessRecord()
        {
            // Only the Identity and FolderId sets are handled per record. Every other set runs
            // once, in EndProcessing.
            if (ParameterSetName == "Identity")
            {
                WriteObject(RestService.Get<Script[]>(Identity.Id, "identity", "script"), true);
            }
            else if (ParameterSetName == "FolderId")
            {
                WriteObject(RestService.Get<Script[]>(FolderId, "folder", "script"), true);
            }
        }

        /// <summary>
        /// This runs once per invocation, after every pipeline record has been processed.
        /// </summary>
        protected override void EndProcessing()
        {
            if (ParameterSetName == "All")
            {
                WriteObject(RestService.Get<Script>(), true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Script>(Id), true);
            }
            else if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Script>(Name), true);
            }
            else if (ParameterSetName == "ByTagObject")
            {
                // The server is asked for every script and the tag match is done here, so the cost
                // grows with the total number of scripts.
                var scripts = RestService.Get<Script>();
                var filteredScripts = new List<Script>();
                foreach (var s in scripts)
                {
                    // A tag matches by its Id; a script without tags matches none.
                    if (s.Tags?.Any(m => m.Id == Tag?.Id) == true)
                    {
                        filteredScripts.Add(s);
                    }
                }
                // The filtered list is unrolled, so when nothing matches, nothing is written
                // rather than an empty list.
                WriteObject(filteredScripts, true);
            }
        }
    }
}
