/*
 * Stored named value with a Secret flag, a SecretManager reference, and creation and update times.
 */
using System;
namespace UniversalAutomation
{
	public class Variable : IModel
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
		public bool Secret { get; set; }
		public SecretManager SecretManager { get; set; }
		public DateTime CreatedTime { get; set; }
		public DateTime UpdatedTime { get; set; }
	}
}
