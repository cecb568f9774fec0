/*
 * Shared shape of stored models: a settable long Id, which ITable.Get(long) looks up.
 */
namespace UniversalAutomation
{
	public interface IModel
	{
		long Id { get; set; }
	}
}
