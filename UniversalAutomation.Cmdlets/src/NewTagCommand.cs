/*
 * Creates a tag with an optional color and description, and writes the tag the server returns.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UATag")]
    public class NewTagCommand : RemoteCommand
    {
        [Parameter(Mandatory = true)]
        public string Name { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string Description { get; set; }

        protected override void ProcessRecord()
        {
            // If a tag is already found under this name, the command stops with an error before
            // anything is posted.
            var checkIfExists = RestService.Get<Tag>(Name);

            if (checkIfExists != null)
            {
                throw new Exception($"A Tag with the name: \"{Name}\" already exists. Provide a unique name.");
            }
            WriteObject(RestService.Post(new Tag() { Name = Name, Color = Color, Description = Description }));
        }
    }
}
