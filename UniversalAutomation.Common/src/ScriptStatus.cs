/*
 * Review stages of a script, from draft through pending review to published or disabled.
 */
namespace UniversalAutomation
{
	public enum ScriptStatus
	{
		Draft,
		Pending_Review,
		Published,
		Disabled
	}
}
