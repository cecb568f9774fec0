using System;
using System.Linq;
using System.Management.Automation;
using System.Text;

namespace UniversalAutomation
{
    /// <summary>
    /// Settings as a PowerShell script that builds the Settings object, one assignment a property;
    /// the script is read back by running it.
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
            sb.Append("$Settings");
            return sb.ToString();
        }

        public Settings Deserialize(string value)
        {
            using (var powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript(value);
                var settings = powerShellInstance.Invoke<Settings>();

                if (powerShellInstance.HadErrors)
                {
                    throw new Exception("Failed to read settings. " + powerShellInstance.Streams.Error[0]);
                }

                return settings.FirstOrDefault();
            }
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "$null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case TimeSpan timeSpan:
                    return "[TimeSpan]'" + timeSpan.ToString("c") + "'";
                case bool flag:
                    return flag ? "$true" : "$false";
                default:
                    return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
