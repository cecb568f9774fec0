/*
 * Turns variables into PowerShell text, one [UniversalAutomation.VariableInfo]::new(...) line each
 * with embedded quotes doubled, and reads such text back through DataScriptReader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using UniversalAutomation.Common.Interfaces;

namespace UniversalAutomation.Services
{
    public class VariableSerializer : IVariableSerializer
    {
        public string Serialize(IEnumerable<VariableInfo> variables)
        {
            var variableString = string.Empty;

            foreach (var variable in variables)
            {
                // A variable tied to a secret manager stores the manager's name plus $true instead
                // of its value; an empty list yields an empty string.
                if (string.IsNullOrEmpty(variable.SecretManager))
                {
                    variableString += $"[UniversalAutomation.VariableInfo]::new('{variable.Name?.Replace("'", "''")}','{variable.Value?.Replace("'", "''")}'){Environment.NewLine}";
                }
                else
                {
                    variableString += $"[UniversalAutomation.VariableInfo]::new('{variable.Name?.Replace("'", "''")}','{variable.SecretManager?.Replace("'", "''")}', $true){Environment.NewLine}";
                }
            }

            return variableString;
        }

        public IEnumerable<VariableInfo> Deserialize(string value)
        {
            return DataScriptReader.Read<VariableInfo>(value);
        }
    }
}
