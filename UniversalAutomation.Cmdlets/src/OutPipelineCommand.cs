/*
 * Passes each pipeline object through unchanged and also adds its PowerShell-serialized form to a
 * string collection the caller supplies. Null input is skipped: it is neither recorded nor passed
 * on.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsData.Out, "UAPipeline")]
    public class OutPipelineCommand : PSCmdlet
    {
        [Parameter(Mandatory = true)]
        public ICollection<string> Collection { get; set; }

        [Parameter(ValueFromPipeline = true)]
        public PSObject InputObject { get; set; }

        protected override void ProcessRecord()
        {
            if(InputObject == null)
            {
                return;
            }

            Collection.Add(PSSerializer.Serialize(InputObject));
            WriteObject(InputObject);
        }
    }
}
