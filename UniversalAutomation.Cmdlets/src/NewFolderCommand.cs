/*
 * Creates a folder on the server with the given name, optionally under a parent folder, and writes
 * what the server returns.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UAFolder")]
    public class NewFolderCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public string Name { get; set; }

        [Parameter]
        public Folder Parent { get; set; }

        protected override void ProcessRecord()
        {
            WriteObject(RestService.Post(new Folder() { Name = Name, Parent = Parent }));
        }
    }
}
