/*
 * Converts a sequence of VariableInfo objects into one string, and parses such a string back into
 * a sequence.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalAutomation.Common.Interfaces
{
	public interface IVariableSerializer
	{
		string Serialize(IEnumerable<VariableInfo> variables);
		IEnumerable<VariableInfo> Deserialize(string content);
	}
}
