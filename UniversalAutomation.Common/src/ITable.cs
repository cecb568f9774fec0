/*
 * Table of IModel rows: adds get-all, get by Id, insert, update and delete on top of IUaQueryable
 * querying.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
namespace UniversalAutomation
{
	public interface ITable<T> : IUaQueryable<T> where T : IModel
	{
		IEnumerable<T> Get();
		T Get(long id);
		T Insert(T item);
		void Delete(T item);
		void Update(T item);
	}
}
