/*
 * Job lifecycle states, plus Historical and Active, which JobPagedViewModel uses as filter groups.
 */
namespace UniversalAutomation
{
	public enum JobStatus
	{
		Queued,
		Running,
		Completed,
		Failed,
		WaitingOnFeedback,
		Canceled,
		Canceling,
		Historical,
		Active
	}
}
