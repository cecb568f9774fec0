using System.IO;
using System.Linq;
using System.Management.Automation.Language;

namespace UniversalAutomation
{
    /// <summary>
    /// Inlines dot-sourced files: ". ./Helpers.ps1" or ". $PSScriptRoot/Helpers.ps1" is replaced
    /// by that file's content, read relative to root, itself with its dot-sourced files inlined.
    /// A path that names no file stays as it is.
    /// </summary>
    public class DotSourceReplacer : IDotSourceReplacer
    {
        public string Replace(string root, Ast ast)
        {
            var text = ast.Extent.Text;
            var start = ast.Extent.StartOffset;
            var commands = ast.FindAll(m => m is CommandAst command && command.InvocationOperator == TokenKind.Dot, true)
                .Cast<CommandAst>()
                .OrderByDescending(m => m.Extent.StartOffset);

            foreach (var command in commands)
            {
                var path = GetPath(command.CommandElements[0]);
                if (path == null)
                {
                    continue;
                }
                var file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/', '\\')));
                if (!File.Exists(file))
                {
                    continue;
                }
                var content = Replace(Path.GetDirectoryName(file), Parser.ParseFile(file, out _, out _));
                text = text.Substring(0, command.Extent.StartOffset - start) + content + text.Substring(command.Extent.EndOffset - start);
            }
            return text;
        }

        private static string GetPath(CommandElementAst element)
        {
            switch (element)
            {
                case StringConstantExpressionAst constant:
                    return constant.Value;
                case ExpandableStringExpressionAst expandable when expandable.Value.StartsWith("$PSScriptRoot"):
                    return expandable.Value.Substring("$PSScriptRoot".Length);
                default:
                    return null;
            }
        }
    }
}
