/*
 * Turns the cmdlet's parameters into one Schedule and posts it through RestService for each Script
 * that arrives from the pipeline. The Cron parameter set schedules by cron expression in a time
 * zone, while the Continuous set sets a delay instead.
 */
using System;
using System.Management.Automation;
using NodaTime;
using NodaTime.TimeZones;

namespace UniversalAutomation.Cmdlets
{
	[Cmdlet(VerbsCommon.New, "UASchedule")]
	public class NewScheduleCommand : RemoteCommand
	{
		[Parameter(Mandatory = true, ValueFromPipeline = true, Position = 1, ParameterSetName = "Cron")]
		[Parameter(Mandatory = true, ValueFromPipeline = true, Position = 1, ParameterSetName = "Continuous")]
		public Script Script { get; set; }

		[Parameter(Mandatory = true, Position = 2, ParameterSetName = "Cron")]
		public string Cron { get; set; }

		[Parameter(ParameterSetName = "Cron")]
		public string TimeZone { get; set; } = DateTimeZoneProviders.Tzdb.GetSystemDefault().Id;

		[Parameter] public Credential Credential { get; set; }

		[Parameter(ParameterSetName = "Continuous", Mandatory = true)]
		public SwitchParameter Continuous { get; set; }

		[Parameter(ParameterSetName = "Continuous")]
		public TimeSpan Delay { get; set; }

		/// <summary>
		/// These write-only setters each replace Delay and do not add to it; for example,
		/// -DelayMinute 2 gives a Delay of 00:02:00.
		/// </summary>
		[Parameter(ParameterSetName = "Continuous")]
		public int DelaySecond
		{
			set { Delay = TimeSpan.FromSeconds(value); }
		}

		[Parameter(ParameterSetName = "Continuous")]
		public int DelayMinute
		{
			set { Delay = TimeSpan.FromMinutes(value); }
		}

		[Parameter(ParameterSetName = "Continuous")]
		public int DelayHour
		{
			set { Delay = TimeSpan.FromHours(value); }
		}

		protected override void ProcessRecord()
		{
			// In the Continuous set, Cron is null but TimeZone still holds its default.
			RestService.Post(new Schedule
			{
				Cron = Cron,
				Script = Script,
				TimeZoneString = TimeZone,
				Continuous = Continuous,
				Delay = Delay,
				UserName = Credential?.UserName,
				Password = Credential?.Password
			});
		}
	}
}
