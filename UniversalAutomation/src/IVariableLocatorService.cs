/*
 * Declares a query that returns the variables appearing in a given PowerShell script block.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalAutomation
{
    public interface IVariableLocatorService
    {
        IEnumerable<Variable> GetVariablesPresentInScriptBlock(ScriptBlock scriptBlock);
    }
}
