/*
 * Wraps one LiteDB collection as a table offering inserts, updates, deletes and a chainable query
 * API. An instance made through the public constructor holds only the repository and starts a
 * fresh query on every call. Where, Include, Skip and Limit each return a new private instance
 * that carries the narrowed query forward, leaving the original unfiltered. Terminal calls such as
 * ToArray, Count and First execute the current query.
 */
using LiteDB;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UniversalAutomation.ViewModels;

namespace UniversalAutomation

{
    public class LiteDBTable<T> : ITable<T>, IUaQueryable<T> where T : IModel
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Null for instances made by the public constructor; only chained instances set it.
        /// </summary>
        private readonly ILiteQueryable<T> _queryable;
        private LiteRepository _liteRepository;

        public LiteDBTable(LiteRepository liteRepository, ILogger logger)
        {
            _liteRepository = liteRepository;
            _logger = logger;
        }

        /// <summary>
        /// Used only by the chaining methods; the new instance is handed back as IUaQueryable.
        /// </summary>
        private LiteDBTable(ILiteQueryable<T> queryable, LiteRepository liteRepository)
        {
            _queryable = queryable;
            _liteRepository = liteRepository;
        }

        /// <summary>
        /// Falling back to a new Query&lt;T&gt;() on each access means an unchained table never
        /// keeps filters between calls.
        /// </summary>
        private ILiteQueryable<T> Queryable => _queryable ?? _liteRepository.Query<T>();

        public void Delete(T item)
        {
            _logger.LogTrace($"Delete {typeof(T)} - Id: {item.Id}");
            // Deletion matches by Id, so a stale copy of the item still removes the stored
            // document with the same Id.
            _liteRepository.DeleteMany<T>(x => x.Id == item.Id);
        }

        public IEnumerable<T> Get()
        {
            return ToArray();
        }

        public T Get(long id)
        {
            return Queryable.Where(m => m.Id == id).FirstOrDefault();
        }

        public T Insert(T item)
        {
            // The same object is returned, so any Id LiteDB assigns during the insert is visible
            // to the caller.
            _liteRepository.Insert(item);
            return item;
        }

        public void Update(T item)
        {
            _logger.LogTrace($"Update {typeof(T)} - {item.Id}");
            _liteRepository.Update(item);
        }

        public int Count()
        {
            return Queryable.Count();
        }

        public bool Exists()
        {
            return Queryable.Exists();
        }

        public T First()
        {
            return Queryable.First();
        }

        public T FirstOrDefault()
        {
            return Queryable.FirstOrDefault();
        }

        public IUaQueryable<T> Limit(int limit)
        {
            // The cast requires the object returned by Limit to also be an ILiteQueryable;
            // otherwise it throws InvalidCastException.
            return new LiteDBTable<T>((ILiteQueryable<T>)Queryable.Limit(limit), _liteRepository);
        }

        public T Single()
        {
            return Queryable.Single();
        }

        public IUaQueryable<T> Skip(int skip)
        {
            return new LiteDBTable<T>((ILiteQueryable<T>)Queryable.Skip(skip), _liteRepository);
        }

        public T[] ToArray()
        {
            return Queryable.ToArray();
        }

        public IEnumerable<T> ToEnumerable()
        {
            return Queryable.ToEnumerable();
        }

        public List<T> ToList()
        {
            return Queryable.ToList();
        }

        public IUaQueryable<T> Where(Expression<System.Func<T, bool>> predicate)
        {
            return new LiteDBTable<T>(Queryable.Where(predicate), _liteRepository);
        }

        public IUaQueryable<T> Include<K>(Expression<System.Func<T, K>> dbref)
        {
            return new LiteDBTable<T>(Queryable.Include(dbref), _liteRepository);
        }

        public IEnumerable<T> Page<K>(Expression<System.Func<T, K>> orderBy, OrderDirection orderDirection, int skip, int take)
        {
            // Ordering happens in memory: every row of the current query is loaded, sorted by the
            // compiled key, then skipped and taken. Example: 50 rows with skip 20 and take 10
            // yield rows ranked 21 to 30, returned as a list.
            if (orderDirection == OrderDirection.Ascending)
                return Queryable.ToEnumerable().OrderBy(orderBy.Compile()).Skip(skip).Take(take).ToList();
            return Queryable.ToEnumerable().OrderByDescending(orderBy.Compile()).Skip(skip).Take(take).ToList();
        }
    }
}
