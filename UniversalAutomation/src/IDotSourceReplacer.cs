/*
 * Declares a conversion from a root string and a parsed PowerShell syntax tree into a string.
 */
using System.Management.Automation.Language;

namespace UniversalAutomation
{
    public interface IDotSourceReplacer
    {
        string Replace(string root, Ast ast);
    }
}
