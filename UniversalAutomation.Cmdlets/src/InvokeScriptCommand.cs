/*
 * Runs a stored script on the server as a job and writes the resulting Job. During parameter
 * binding, GetDynamicParameters asks the server for the script's declared parameters and exposes
 * each one as a dynamic parameter of this cmdlet. ProcessRecord then collects whichever of those
 * were bound, serializes them into JobParameters and posts a JobContext for the script's Id.
 * GetScriptParameters serves both steps and fills in Script when only an Id was given, so Script
 * and Id carry state from binding into each record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace UniversalAutomation
{
    [Cmdlet(VerbsLifecycle.Invoke, "UAScript")]
    public class InvokeScriptCommand : RemoteCommand, IDynamicParameters
    {
      
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0, ParameterSetName = "Script")]
        public Script Script { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0, ParameterSetName = "Id")]
        public long Id { get; set; }

        [Parameter]
        public SwitchParameter WaitForDebugger { get; set; }

        [Parameter]
        public string PowerShellVersion { get; set; }

        [Parameter]
        public string Notes { get; set; }

        [Parameter]
        public Credential Credential { get; set; }

        /// <summary>
        /// Names of parameters that belong to this cmdlet or its base class; a bound name in this
        /// list is never forwarded to the script as a job parameter.
        /// </summary>
        private readonly string[] knownParameters = { "Script", "Id", "ComputerName", "AppToken", "Notes", "Credential", "PowerShellVersion" };

        /// <summary>
        /// Returns the script's declared parameters from the server. When only Id is known, it also
        /// loads the Script itself, so Script stays set for later calls.
        /// </summary>
        private ScriptParameter[] GetScriptParameters()
        {
            IEnumerable<ScriptParameter> scriptParameters;
            if (Script == null)
            {
                Script = RestService.Get<Script>(Id);
                scriptParameters = RestService.Get<ScriptParameter[]>(Id,"script","parameter");
            }
            else
            {
                scriptParameters = RestService.Get<ScriptParameter[]>(Script.Id,"script","parameter");
            }

            return scriptParameters.ToArray();
        }

        public object GetDynamicParameters()
        {
            RuntimeDefinedParameterDictionary dictionary = new RuntimeDefinedParameterDictionary();
            // Id 0 is the unbound default of long, so this test means neither a Script nor an Id
            // has been supplied yet.
            if (Script == null && Id == 0)
            {
                // Piped input is bound after this call, so no script is known yet.
                return dictionary;
            }
            ScriptParameter[] scriptParameters = GetScriptParameters();
            foreach (var scriptParameter in scriptParameters)
            {
                var type = typeof(object);
                try
                {
                    // If the session cannot resolve the type name, the parameter stays typed as
                    // object and a warning is written, so binding can still go ahead.
                    type = LanguagePrimitives.ConvertTo<Type>(scriptParameter.Type);
                }
                catch(Exception e)
                {
                    WriteWarning(e.Message);
                }
                // A bare ParameterAttribute makes the dynamic parameter optional, named only, and
                // valid in every parameter set.
                var param = new RuntimeDefinedParameter(scriptParameter.Name, type, new System.Collections.ObjectModel.Collection<Attribute>(){
                    new ParameterAttribute()
                });

                dictionary.Add(scriptParameter.Name, param);
            }

            return dictionary;
        }

        protected override void ProcessRecord()
        {
            if (ParameterSetName == "Script")
            {
                // Keeps Id in step with the given Script, because the post below addresses the
                // script by Id.
                Id = Script.Id;
            }
            else if (Script?.Id != Id)
            {
                // A script loaded for another Id, by an earlier record or while binding, is
                // loaded again for this one.
                Script = null;
            }
            ScriptParameter[] scriptParameters = GetScriptParameters();
            List<JobParameter> jobParameters = new List<JobParameter>();
            if (scriptParameters.Any() == true)
            {
                // Only the script's own parameters go on; common parameters such as ErrorAction
                // or Verbose are the cmdlet's.
                foreach (var boundParameterName in MyInvocation.BoundParameters.Keys.Where(m => !knownParameters.Contains(m) && scriptParameters.Any(s => s.Name == m)))
                {
                    object boundParameter = MyInvocation.BoundParameters[boundParameterName];
                    JobParameter jobParameter = new JobParameter()
                    {
                        Name = boundParameterName,
                        Value = PSSerializer.Serialize(boundParameter),
                        Type = scriptParameters.First(m => m.Name == boundParameterName).Type
                    };
                    jobParameters.Add(jobParameter);
                }
            }
            long parentJobId;
            try
            {
                // A parentJobId variable holding a long in the calling session links this job to a
                // parent. A missing variable, or one of another type, makes the cast throw, which
                // gives -1.
                parentJobId = (long)GetVariableValue("parentJobId");
            }
            catch
            {
                parentJobId = -1;
            }
            ActionPreference? errorAction = null;
            // ErrorAction stays null unless the caller bound it, so only an explicit -ErrorAction
            // is passed to the job.
            if (MyInvocation.BoundParameters.ContainsKey("ErrorAction"))
            {
                errorAction = (ActionPreference)MyInvocation.BoundParameters["ErrorAction"];
            }
            JobContext context = new JobContext()
            {
                JobParameters = jobParameters,
                ParentJobId = parentJobId,
                Debug = WaitForDebugger.IsPresent,
                LineNumber = MyInvocation.ScriptLineNumber,
                ErrorAction = errorAction,
                PowerShellVersion = PowerShellVersion,
                Notes = Notes,
                Credential = Credential
            };
            // The post returns the new job's id, which is then used to fetch the full Job and
            // write it.
            long id = RestService.Post<long>("script", context, Id.ToString());

            WriteObject(RestService.Get<Job>(id));
        }
    }
}
