/*
 * Turns ScriptInfo or Script metadata into a string, and parses a string back into ScriptInfo.
 */
using System.Management.Automation;

namespace UniversalAutomation.Common.Interfaces
{
	public interface IScriptMetadataSerializer
	{
		string Serialize(ScriptInfo scriptInfo);
		string Serialize(Script script);
		ScriptInfo Deserialize(string script);

	}
}
