/*
 * Chainable query over T. Where, Include, Skip and Limit return an IUaQueryable, so calls can be
 * chained and reassigned, while Count, Exists, First, Single and the To methods produce results.
 * Page orders by a key expression in a given direction, then skips and takes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UniversalAutomation.ViewModels;

namespace UniversalAutomation
{
	public interface IUaQueryable<T>
	{
		int Count();
		bool Exists();
		T First();
		T FirstOrDefault();
		IUaQueryable<T> Limit(int limit);
		T Single();
		IUaQueryable<T> Skip(int skip);
		T[] ToArray();
		IEnumerable<T> ToEnumerable();
		List<T> ToList();
		IUaQueryable<T> Where(Expression<Func<T, bool>> predicate);
		IUaQueryable<T> Include<K>(Expression<Func<T, K>> dbref);
		IEnumerable<T> Page<K>(Expression<Func<T, K>> orderBy, OrderDirection orderDirection, int skip, int take);
	}
}
