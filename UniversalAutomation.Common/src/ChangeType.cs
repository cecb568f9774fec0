/*
 * Lists the kinds of change a file can carry; Unmodified is the default zero value.
 */
namespace UniversalAutomation
{
	public enum ChangeType
	{
		Unmodified,
		Added,
		Deleted,
		Modified,
		Renamed,
		Copied,
		Ignored,
		Untracked,
		TypeChanged,
		Unreadable,
		Conflicted
	}
}
