/*
 * Updates a tag's name, color or description. The current tag is fetched by id, the bound values
 * are applied, and the tag is sent back with PUT.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UATag")]
    public class SetTagValueCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "Tag", Position = 0, ValueFromPipeline = true)]
        public Tag Tag { get; set; }

        [Parameter(Mandatory = false)]
        public string Name { get; set; }

        [Parameter(Mandatory = false)]
        public string Color { get; set; }

        [Parameter(Mandatory = false)]
        public string Description { get; set; }

        protected override void ProcessRecord()
        {
            // The piped Tag supplies only its Id, and fresh data is fetched afterwards.
            if (ParameterSetName == "Tag")
            {
                Id = Tag.Id;
            }

            // GET api/v1/Tag/{Id} through the single-id overload.
            var currentTag = RestService.Get<Tag>(Id);

            // Color and Description accept any bound value, including empty.
            if (MyInvocation.BoundParameters.ContainsKey("Color"))
            {
                currentTag.Color = Color;
            }

            if (MyInvocation.BoundParameters.ContainsKey("Description"))
            {
                currentTag.Description = Description;
            }

            // Name is checked last, but the PUT comes after it, so a bad Name stops the update
            // before anything is sent.
            if (MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                if (string.IsNullOrEmpty(Name))
                {
                    throw new System.Exception("Tag name must not be null");
                }

                currentTag.Name = Name;
            }

            RestService.Put(currentTag);    // Update object
        }
    }
}
