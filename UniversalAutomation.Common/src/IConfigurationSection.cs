/*
 * Store for items of one type: upsert or remove an item, each returning a string, or sync to get
 * items.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
namespace UniversalAutomation
{
	public interface IConfigurationSection<T>
	{
		string Upsert(T item);
		string Remove(T item);
		IEnumerable<T> Sync();
	}
}
