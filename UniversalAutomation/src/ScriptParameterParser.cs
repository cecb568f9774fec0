/*
 * Turns a script's param block into ScriptParameter records without running the script.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;

namespace UniversalAutomation
{
    /// <summary>
    /// Reads the param block of a script with the PowerShell parser.
    /// </summary>
    public class ScriptParameterParser
    {
        public IEnumerable<ScriptParameter> GetParameters(string content)
        {
            // Parse errors are discarded, so a broken script still yields what the parser
            // recovered; null content is parsed as empty.
            var ast = Parser.ParseInput(content ?? string.Empty, out _, out _);
            if (ast.ParamBlock == null)
            {
                return Enumerable.Empty<ScriptParameter>();
            }
            // Names lack the $, an untyped parameter reports System.Object, and DefaultValue is
            // the source text with quotes included.
            return ast.ParamBlock.Parameters.Select(m => new ScriptParameter
            {
                Name = m.Name.VariablePath.UserPath,
                DisplayName = m.Name.VariablePath.UserPath,
                Type = m.StaticType.FullName,
                DefaultValue = m.DefaultValue?.Extent.Text
            }).ToList();
        }
    }
}
