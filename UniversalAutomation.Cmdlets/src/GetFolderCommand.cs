/*
 * Retrieves folders: all of them, one by Id, one by name, or the children of a given parent
 * folder.
 */
using Flurl;
using UniversalAutomation.ViewModels;
using System.Management.Automation;
using System.Security;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Get, "UAFolder", DefaultParameterSetName = "All")]
    public class GetFolderCommand : RemoteCommand
    {
        [Parameter(ParameterSetName = "Children")]
        public Folder Parent { get; set; }

        [Parameter(ParameterSetName = "Id")]
        public long Id { get; set; }

        [Parameter(ParameterSetName = "Name")]
        public string Name { get; set; }

        protected override void EndProcessing()
        {
            // Tested by value rather than by set name. Parent belongs only to the Children set, so
            // a non-null Parent means that set was chosen.
            if (Parent != null)
            {
                WriteObject(RestService.Get<Folder[]>(Parent.Id, "folder", "children"), true);
            }
            else if (ParameterSetName == "Id")
            {
                WriteObject(RestService.Get<Folder>(Id), true);
            }
            else if (ParameterSetName == "Name")
            {
                WriteObject(RestService.Get<Folder>(Name), true);
            }
            else
            {
                // Reached for the default All set, when none of Parent, Id or Name was given.
                WriteObject(RestService.Get<Folder>(), true);
            }
        }
    }
}
