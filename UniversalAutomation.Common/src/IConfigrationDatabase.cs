/*
 * Exposes the server Settings as a configuration section that supports upsert, remove and sync.
 */
using System.Linq.Expressions;
namespace UniversalAutomation
{
	public interface IConfigrationDatabase
	{
		IConfigurationSection<Settings> ServerOptions { get; }
	}
}
