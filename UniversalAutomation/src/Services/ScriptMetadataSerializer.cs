/*
 * Converts script metadata to and from PowerShell source text that rebuilds a
 * UniversalAutomation.ScriptInfo object. Serialize(Script) first maps the stored entity to a
 * ScriptInfo, then Serialize(ScriptInfo) renders that object as a series of assignments, quoting
 * each string PowerShell's single-quote way by doubling any embedded quote. Deserialize hands such
 * text to DataScriptReader and keeps only its first result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using UniversalAutomation.Common.Interfaces;

namespace UniversalAutomation.Services
{
    public class ScriptMetadataSerializer : IScriptMetadataSerializer
    {
        /// <summary>
        /// Returns the first object the script yields, or the default when it yields none.
        /// </summary>
        public ScriptInfo Deserialize(string script)
        {
            return DataScriptReader.Read<ScriptInfo>(script).FirstOrDefault();
        }

        /// <summary>
        /// Tag objects are reduced to their names, and only valid schedules are kept, each sorted
        /// into one of three kinds, with or without credentials.
        /// </summary>
        public string Serialize(Script script)
        {
            var tags = new string[0];
            if (script.Tags?.Any() == true)
            {
                tags = script.Tags.Select(m => m.Name).ToArray();
            }

            var schedules = new List<ScheduleInfo>();

            if (script.Schedules?.Any() == true)
            {
                foreach (var schedule in script.Schedules.Where(m => m.Valid))
                {
                    // Continuous schedules carry only their delay in seconds, so Delay must have a
                    // value here.
                    if (schedule.Continuous)
                    {
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                            schedules.Add(new ScheduleInfo(schedule.Delay.Value.TotalSeconds));
                        }
                        else
                        {
                            // With a user name, the schedule stores the name of the password
                            // object, not the password itself.
                            schedules.Add(new ScheduleInfo(schedule.Delay.Value.TotalSeconds, schedule.UserName, schedule.Password.Name));
                        }
                    }
                    else if (schedule.OneTime.HasValue)
                    {
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                            schedules.Add(new ScheduleInfo(schedule.OneTime.Value, schedule.TimeZoneString));
                        }
                        else
                        {
                            schedules.Add(new ScheduleInfo(schedule.OneTime.Value, schedule.TimeZoneString, schedule.UserName, schedule.Password.Name));
                        }
                    }
                    else
                    {
                        // Anything neither continuous nor one-time is treated as a cron schedule.
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                            schedules.Add(new ScheduleInfo(schedule.Cron, schedule.TimeZoneString));
                        }
                        else
                        {
                            schedules.Add(new ScheduleInfo(schedule.Cron, schedule.TimeZoneString, schedule.UserName, schedule.Password.Name));
                        }
                    }
                }
            }

            var scriptInfo = new ScriptInfo
            {
                Description = script.Description,
                ErrorAction = script.ErrorAction,
                FullPath = script.FullPath.Replace('\\', '/'),
                ManualTime = script.ManualTime,
                Name = script.Name,
                RequiredPowerShellVersion = script.RequiredPowerShellVersion,
                Schedules = schedules.ToArray(),
                Status = script.Status,
                Tags = tags,
                DisableManualInvocation = script.DisableManualInvocation
            };

            return Serialize(scriptInfo);
        }

        /// <summary>
        /// Emits a script whose last line, a bare $ScriptInfo, makes the built object its output.
        /// </summary>
        public string Serialize(ScriptInfo script)
        {
            var tags = "@()";
            // Each tag is single-quoted with embedded quotes doubled and the list is joined by
            // commas; tags a and it's become @('a','it''s'). No tags give @().
            if (script.Tags?.Any() == true)
            {
                tags = "@(";
                tags += script.Tags.Select(m => "'" + m.Replace("'", "''") + "'").Aggregate((x, y) => x + "," + y);
                tags += ")";
            }

            string schedules = string.Empty;

            if (script.Schedules?.Any() == true)
            {
                var scheduleList = new List<string>();
                foreach (var schedule in script.Schedules.Where(m => m.Valid))
                {
                    // Here the kind is chosen by whether Delay has a value; a 90 second delay
                    // renders as ::new(90).
                    if (schedule.Delay.HasValue)
                    {
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                            scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new({schedule.Delay.Value.TotalSeconds})");
                        }
                        else
                        {
                            scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new({schedule.Delay.Value.TotalSeconds}, '{schedule.UserName?.Replace("'", "''")}', '{schedule.PasswordVariable?.Replace("'", "''")}')");
                        }
                    }
                    else if (schedule.OneTime.HasValue)
                    {
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                            // One-time dates are written in the round-trip "o" format and cast
                            // back with [DateTime] in the generated line.
                            scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new([DateTime]'{schedule.OneTime.Value.ToString("o")}', '{schedule.TimeZone?.Replace("'", "''")}')");
                        }
                        else
                        {
                            scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new([DateTime]'{schedule.OneTime.Value.ToString("o")}', '{schedule.TimeZone?.Replace("'", "''")}', '{schedule.UserName?.Replace("'", "''")}', '{schedule.PasswordVariable?.Replace("'", "''")}')");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(schedule.UserName))
                        {
                             scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new('{schedule.Cron?.Replace("'", "''")}', '{schedule.TimeZone?.Replace("'", "''")}')");
                        }
                        else
                        {
                             scheduleList.Add($"$Schedules += [UniversalAutomation.ScheduleInfo]::new('{schedule.Cron?.Replace("'", "''")}', '{schedule.TimeZone?.Replace("'", "''")}', '{schedule.UserName?.Replace("'", "''")}', '{schedule.PasswordVariable?.Replace("'", "''")}')");
                        }
                    }
                }

                // Schedule lines are joined by newlines and fill slot {0}; with no schedules the
                // slot stays empty and $Schedules remains @().
                schedules += scheduleList.Aggregate((x, y) => x + Environment.NewLine + y);
            }

            // ManualTime is written unquoted as a number, DisableManualInvocation becomes $True or
            // $False from the bool's text, and ErrorAction and Status go inside quotes as their
            // string form.
            return string.Format(@"$ScriptInfo = [UniversalAutomation.ScriptInfo]::new()
$Schedules = @()
{0}
$ScriptInfo.Name = '{1}'
$ScriptInfo.Description = '{2}'
$ScriptInfo.ManualTime = {3}
$ScriptInfo.Tags = {4}
$ScriptInfo.Schedules = $Schedules
$ScriptInfo.FullPath = '{5}'
$ScriptInfo.RequiredPowerShellVersion = '{6}'
$ScriptInfo.ErrorAction = '{7}'
$ScriptInfo.DisableManualInvocation = ${8}
$ScriptInfo.Status = '{9}'
$ScriptInfo", schedules, script.Name?.Replace("'", "''"), script.Description?.Replace("'", "''"), script.ManualTime, tags, script.FullPath?.Replace("'", "''"), script.RequiredPowerShellVersion?.Replace("'", "''"), script.ErrorAction, script.DisableManualInvocation, script.Status);
        }
    }
}
