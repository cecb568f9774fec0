/*
 * Matches the variable names used in a script against the stored variables and returns those, each
 * loaded with its secret manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;

namespace UniversalAutomation
{
    /// <summary>
    /// Finds the stored variables that a script names, so a job gets only those.
    /// </summary>
    public class VariableLocatorService : IVariableLocatorService
    {
        private readonly IDatabase _database;

        public VariableLocatorService(IDatabase database)
        {
            _database = database;
        }

        public IEnumerable<Variable> GetVariablesPresentInScriptBlock(ScriptBlock scriptBlock)
        {
            // Nested script blocks are searched too. Names keep any scope or drive qualifier, so
            // $script:Foo does not match a variable named Foo.
            var names = scriptBlock.Ast.FindAll(m => m is VariableExpressionAst, true)
                .Cast<VariableExpressionAst>()
                .Select(m => m.VariablePath.UserPath)
                .ToList();
            // Matching ignores case, as PowerShell does.
            return _database.Variables.Include(m => m.SecretManager).ToArray()
                .Where(m => names.Contains(m.Name, StringComparer.OrdinalIgnoreCase))
                .ToList();
        }
    }
}
