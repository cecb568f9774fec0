/*
 * Three states of a git run: still running, succeeded, or failed.
 */
namespace UniversalAutomation
{
	public enum GitStatusResult
	{
		Running,
		Success,
		Failed
	}
}
