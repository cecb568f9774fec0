/*
 * Renames a script by setting the new name on the given Script object itself, then sending the
 * whole object back to the server with a put.
 */
using System;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Rename, "UAScript", DefaultParameterSetName = "All")]
    public class RenameScriptCommand : RemoteCommand
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public Script Script { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, Position = 1)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            // A null or empty name stops the command with an error before the Script object is
            // changed or sent.
            if (MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                if (string.IsNullOrEmpty(Name))
                {
                    throw new Exception("Script Name must not be null");
                }
                Script.Name = Name;
            }

            RestService.Put(Script);
        }
    }
}
