using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Reflection;

namespace UniversalAutomation
{
    /// <summary>
    /// Reads the data scripts kept under ".ua" (tags, variables, settings and script metadata) from
    /// their syntax tree instead of running them: literals, [DateTime] and [TimeSpan] conversions,
    /// "::new" calls of the model types, variables, and assignments to variables, to their
    /// properties and with "+=". Any other statement is refused, so a file in the repository runs
    /// no command on the server.
    /// </summary>
    public static class DataScriptReader
    {
        public static IEnumerable<T> Read<T>(string script)
        {
            var ast = Parser.ParseInput(script ?? string.Empty, out _, out var errors);
            if (errors.Any())
            {
                throw new ParseException(errors);
            }

            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var output = new List<T>();
            foreach (var statement in ast.EndBlock.Statements)
            {
                if (statement is AssignmentStatementAst assignment && assignment.Right is CommandExpressionAst right)
                {
                    var value = Evaluate(right.Expression, variables);
                    if (assignment.Left is VariableExpressionAst variable && assignment.Operator == TokenKind.Equals)
                    {
                        variables[variable.VariablePath.UserPath] = value;
                    }
                    else if (assignment.Left is VariableExpressionAst list && assignment.Operator == TokenKind.PlusEquals)
                    {
                        variables[list.VariablePath.UserPath] = ((IEnumerable)Evaluate(list, variables)).Cast<object>().Append(value).ToArray();
                    }
                    else if (assignment.Left is MemberExpressionAst member && member.Member is StringConstantExpressionAst name && assignment.Operator == TokenKind.Equals)
                    {
                        var target = Evaluate(member.Expression, variables);
                        var property = target?.GetType().GetProperty(name.Value, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) ?? throw NotData(member);
                        property.SetValue(target, LanguagePrimitives.ConvertTo(value, property.PropertyType));
                    }
                    else
                    {
                        throw NotData(statement);
                    }
                }
                else if (statement is PipelineAst pipeline && pipeline.GetPureExpression() is ExpressionAst expression)
                {
                    output.Add(LanguagePrimitives.ConvertTo<T>(Evaluate(expression, variables)));
                }
                else
                {
                    throw NotData(statement);
                }
            }
            return output;
        }

        private static object Evaluate(ExpressionAst expression, Dictionary<string, object> variables)
        {
            switch (expression)
            {
                case VariableExpressionAst variable when variables.TryGetValue(variable.VariablePath.UserPath, out var value):
                    return value;
                case ConvertExpressionAst convert when convert.StaticType == typeof(DateTime) || convert.StaticType == typeof(TimeSpan):
                    return LanguagePrimitives.ConvertTo(Evaluate(convert.Child, variables), convert.StaticType);
                case InvokeMemberExpressionAst call when call.Static && call.Expression is TypeExpressionAst type
                    && call.Member is StringConstantExpressionAst method && method.Value.Equals("new", StringComparison.OrdinalIgnoreCase):
                    // Only the models of this product are built.
                    var model = typeof(Tag).Assembly.GetType(type.TypeName.FullName, false, true) ?? throw NotData(type);
                    return Activator.CreateInstance(model, call.Arguments?.Select(m => Evaluate(m, variables)).ToArray() ?? new object[0]);
                default:
                    return expression.SafeGetValue();
            }
        }

        private static Exception NotData(Ast ast)
        {
            return new InvalidOperationException($"Line {ast.Extent.StartLineNumber} is not data: {ast.Extent.Text}");
        }
    }
}
