/*
 * Writes a Settings object as a PowerShell script of literal assignments and reads such a script
 * back into Settings. ToLiteral decides how each property value is written. Deserialize relies on
 * DataScriptReader and takes its first object, or null.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Text;

namespace UniversalAutomation
{
    /// <summary>
    /// Settings as a PowerShell script that builds the Settings object, one assignment a property;
    /// the script is read back from its syntax tree.
    /// </summary>
    public class SettingsSerializer : ISettingsSerializer
    {
        public string Serialize(Settings settings)
        {
            var sb = new StringBuilder();
            sb.AppendLine("$Settings = [UniversalAutomation.Settings]::new()");
            foreach (var property in typeof(Settings).GetProperties().Where(m => m.Name != nameof(Settings.Id)))
            {
                sb.AppendLine($"$Settings.{property.Name} = {ToLiteral(property.GetValue(settings))}");
            }
            // The last line outputs the object, so the script evaluates to it.
            sb.Append("$Settings");
            return sb.ToString();
        }

        public Settings Deserialize(string value)
        {
            return DataScriptReader.Read<Settings>(value).FirstOrDefault();
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "$null";
                case string text:
                    // Quotes are doubled, so it's becomes 'it''s'.
                    return "'" + text.Replace("'", "''") + "'";
                case TimeSpan timeSpan:
                    // The c format is culture-free, for example [TimeSpan]'01:30:00'.
                    return "[TimeSpan]'" + timeSpan.ToString("c") + "'";
                case bool flag:
                    return flag ? "$true" : "$false";
                default:
                    // Invariant culture keeps 1.5 from being written as 1,5.
                    return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
