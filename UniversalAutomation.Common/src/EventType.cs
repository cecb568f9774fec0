/*
 * Names server and script events, from script completion to server start and stop.
 */
namespace UniversalAutomation
{
	public enum EventType
	{
		ScriptFinished,
		FeedbackRequested,
		ServerStarted,
		ServerStopped,
		ScriptAdded,
		ScriptRemoved
	}
}
