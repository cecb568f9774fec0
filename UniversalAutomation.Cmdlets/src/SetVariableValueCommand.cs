/*
 * Changes a variable's value or name. The current variable is fetched by id, the bound fields are
 * overlaid, and the record is stored again with PUT.
 */
using System.Management.Automation;
using UniversalAutomation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommon.Set, "UAVariable")]
    public class SetVariableValueCommand : RemoteCommand
    {

        [Parameter(Mandatory = true, ParameterSetName = "Id", Position = 0)]
        public long Id { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "Variable", Position = 0, ValueFromPipeline = true)]

        public Variable Variable { get; set; }

        [Parameter(Mandatory = false)]

        public string Value { get; set; }

        [Parameter(Mandatory = false)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            // The piped Variable only provides the Id; the stored copy is read again.
            if (ParameterSetName == "Variable")

            {
                Id = Variable.Id;

            }
            // GET api/v1/Variable/{Id}.
            var currentVariable = RestService.Get<Variable>(Id);
            

            // Value may be set to null or empty. Only the Name check throws.
            if (MyInvocation.BoundParameters.ContainsKey("Value"))
            {
                currentVariable.Value = Value;
            }

            // A Name passed explicitly as null or empty throws before the PUT, leaving the stored
            // variable unchanged.
            if (MyInvocation.BoundParameters.ContainsKey("Name"))
            {
                if (string.IsNullOrEmpty(Name))
                {
                    throw new System.Exception("Variable name must not be null");
                }

                currentVariable.Name = Name;
            }

            RestService.Put(currentVariable);    // Update object 

        }
    }
}
