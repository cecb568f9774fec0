/*
 * Creates a script on the server from a script block, after making sure no script already uses the
 * name. The script block's text becomes the content, the cmdlet's other parameters map onto the
 * posted Script, and the Script the server returns is written out.
 */
using System;
using System.Linq;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.New, "UAScript")]
    public class NewScriptCommand : RemoteCommand
    {
        private const string ScriptBlockParameterSet = "ScriptBlock";
        private const string FileParameterSet = "File";
        [Parameter(Mandatory = true, ParameterSetName = ScriptBlockParameterSet)]
        public ScriptBlock ScriptBlock { get; set; }

        [Parameter]
        public int ManualTime { get; set; }

        [Parameter(Mandatory = true)]
        public string Name { get; set; }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public ScriptParameter[] Parameter { get; set; }

        [Parameter]
        public Tag[] Tag { get; set; }

        [Parameter]
        public ScriptStatus Status { get; set; }

        [Parameter]
        public Folder Folder { get; set; }
        
        [Parameter]
        public string RequiredPowerShellVersion { get; set; }

        [Parameter]
        public string Notes { get; set; }

        [Parameter]
        public SwitchParameter DisableManualInvocation { get; set; }


        protected override void ProcessRecord()
        {
            // The stored script's error action is Stop unless the caller passes -ErrorAction, in
            // which case the bound value is used; this setting is sent with the script rather than
            // applied to this cmdlet.
            ActionPreference errorAction = ActionPreference.Stop;
            if (MyInvocation.BoundParameters.ContainsKey("ErrorAction"))
            {
                errorAction = (ActionPreference)MyInvocation.BoundParameters["ErrorAction"];
            }

            // The name is looked up twice, first with .ps1 appended and then as given, so for Name
            // Report an existing Report.ps1 or Report blocks the create.
            var checkScript = RestService.Get<Script>(Name + ".ps1");

            if (checkScript == null)
            {
                checkScript = RestService.Get<Script>(Name);
            }

            if (checkScript != null)
            {
                throw new Exception("A Script with the name: \"" + Name + "\" already exists! Please provide a unique name!");
            }
            // Parameter and Tag arrays are sent as lists, or as null when they are not given;
            // DisableManualInvocation is true only when the switch is present.
            Script script = RestService.Post<Script>(
                new Script()
                {
                    Content = ScriptBlock.ToString(),
                    ManualTime = ManualTime,
                    Name = Name,
                    Description = Description,
                    ScriptParameters = Parameter?.ToList(),
                    Tags = this.Tag?.ToList(),
                    Status = Status,
                    Folder = this.Folder,
                    ErrorAction = errorAction,
                    RequiredPowerShellVersion = RequiredPowerShellVersion,
                    CommitNotes = Notes,
                    DisableManualInvocation = DisableManualInvocation.IsPresent
                });
            WriteObject(script);
        }
    }
}
