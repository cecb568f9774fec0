/*
 * Accepts any object to set or remove, plus a parameterless Sync; none return a value.
 */
namespace UniversalAutomation
{
	public interface IGitSyncService
	{
		void Set(object obj);
		void Remove(object obj);
		void Sync();
	}
}
