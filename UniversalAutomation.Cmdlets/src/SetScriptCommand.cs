/*
 * Edits a script record. It loads the current script by id, changes only the fields the caller
 * bound, and writes the whole script back with PUT together with commit notes. A piped Script only
 * supplies the Id. Status text is mapped onto the ScriptStatus enum, and both Content and
 * ScriptBlock can set the script body.
 */
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UAScript")]
    public class SetScriptCommand : RemoteCommand
    {

        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0, ParameterSetName ="Script")]
        public Script Script { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public double ManualTime { get; set; }

        [Parameter]
        [ValidateSet("Draft", "Pending Review", "Pending", "Review", "Published", "Disabled")]
        public string Status { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public ScriptBlock ScriptBlock { get; set; }

        [Parameter]
        public string Notes { get; set; }

        [Parameter]
        public string RequiredPowerShellVersion { get; set; }

        [Parameter]
        public bool DisableManualInvocation { get; set; }

        [Parameter]
        public ActionPreference ScriptErrorAction { get; set; }

        protected override void ProcessRecord()
        {
           
            // The piped Script's other properties are ignored; values come from the fresh GET
            // below.
            if(ParameterSetName == "Script")
            {
                Id = Script.Id;
            }

            // Fetches from api/v1/script/{Id} through the controller overload.
            var currentScript = RestService.Get<Script>(Id, "script");

            // Only an explicitly bound null or empty Name throws. An omitted Name keeps the stored
            // one.
            if(MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                if(string.IsNullOrEmpty(Name))
                {
                    throw new System.Exception("Script Name must not be null");
                }
                currentScript.Name = Name;
            }

            // The BoundParameters check is what lets an explicit $false be applied. Checking the
            // value alone could not tell it apart from omission.
            if (MyInvocation.BoundParameters.ContainsKey("DisableManualInvocation"))
            {
                currentScript.DisableManualInvocation = DisableManualInvocation;
            }

                if (MyInvocation.BoundParameters.ContainsKey("Description"))
            {
                currentScript.Description = Description;
            }

            // ManualTime defaults to 0 when unbound, so the key check stops omission from
            // overwriting the stored time with 0.
            if (MyInvocation.BoundParameters.ContainsKey("ManualTime"))
            {
                currentScript.ManualTime = ManualTime;
            }

            if(MyInvocation.BoundParameters.ContainsKey("ScriptErrorAction"))
            {
                currentScript.ErrorAction = ScriptErrorAction;
            }

            // Status is matched in lower case, so the three review spellings all map to Pending_Review.
            if(MyInvocation.BoundParameters.ContainsKey("Status"))
            {
                // ValidateSet accepts any casing, for example "PUBLISHED", so the comparisons
                // lower-case the input first. The branches are mutually exclusive, so only one
                // assignment runs.
                if(Status.ToLower() == "draft")
                {
                    currentScript.Status = ScriptStatus.Draft;
                }
                if(Status.ToLower() == "pending review" || Status.ToLower() == "review" || Status.ToLower() == "pending")
                {
                    currentScript.Status = ScriptStatus.Pending_Review;
                }
                if(Status.ToLower() == "published")
                {
                    currentScript.Status = ScriptStatus.Published;
                }
                if(Status.ToLower() == "disabled")
                {
                    currentScript.Status = ScriptStatus.Disabled;
                }
            }

            // Content is applied first.
            if(MyInvocation.BoundParameters.ContainsKey("Content"))
            {
                currentScript.Content = Content;
            }

            // This runs after Content, so when both are bound the ScriptBlock text is the one
            // kept.
            if(MyInvocation.BoundParameters.ContainsKey("ScriptBlock"))
            {
                currentScript.Content = ScriptBlock.ToString();
            }

            if(MyInvocation.BoundParameters.ContainsKey("RequiredPowerShellVersion"))
            {
                currentScript.RequiredPowerShellVersion = RequiredPowerShellVersion;
            }
            
            // Notes are sent on every call, even when not bound. An omitted or empty value becomes
            // "None Specified", so CommitNotes is never empty.
            if(Notes == null || Notes == "")
            {
                Notes = "None Specified";
            }
            currentScript.CommitNotes = Notes;

            RestService.Put(currentScript);    // Update object

        }
    }
}
