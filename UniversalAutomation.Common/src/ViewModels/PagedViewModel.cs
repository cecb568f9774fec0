/*
 * Base for paged list models: holds paging input (Take, Skip, OrderBy, OrderDirection) and output
 * (Page, Total), and leaves subclasses to fill the page from the database and express their
 * settings as query parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
namespace UniversalAutomation.ViewModels
{
	/// <summary>
	/// Descending is value 0, so a new model defaults to descending order.
	/// </summary>
	public enum OrderDirection { Descending, Ascending }
	public interface IPagedViewModel
	{
		Dictionary<string, string> ToQueryParameters();
	}
	public abstract class PagedViewModel<T> : IPagedViewModel
	{
		public IEnumerable<T> Page { get; set; }
		public int? Take { get; set; }
		public int? Skip { get; set; }
		public long? Total { get; set; }
		public string OrderBy { get; set; }
		public OrderDirection OrderDirection { get; set; }

		/// <summary>
		/// Skip may be 0 but Take must be positive; e.g. Take 20, Skip 0, OrderBy "Id" pages, while
		/// Take 0 does not.
		/// </summary>
		public bool HasPageProperties => Take.HasValue && Take.Value > 0 && Skip.HasValue && !string.IsNullOrEmpty(OrderBy);

		public abstract Dictionary<string, string> ToQueryParameters();
		public abstract void PopulatePage(IDatabase database, Expression<Func<Job, bool>> filter = null);
	}
}
