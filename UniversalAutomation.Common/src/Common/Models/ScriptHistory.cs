/*
 * Holds one recorded revision of a script: its content plus commit id, author, message and time.
 */
using System;
namespace UniversalAutomation.Common.Models
{
	public class ScriptHistory
	{
		public string CommitId { get; set; }
		public string Content { get; set; }
		public string Author { get; set; }
		public string Message { get; set; }
		public DateTime Timestamp { get; set; }
	}
}
