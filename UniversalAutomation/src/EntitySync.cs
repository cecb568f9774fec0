using System;

namespace UniversalAutomation
{
    /// <summary>
    /// The base of the syncs: an object handed to Set or Remove goes on to the typed member.
    /// </summary>
    public abstract class EntitySync<T> : IEntitySync
    {
        public abstract int Priority { get; }

        public Type EntityType => typeof(T);

        void IEntitySync.Set(object obj) => Set((T)obj);

        void IEntitySync.Remove(object obj) => Remove((T)obj);

        public abstract void Set(T entity);

        public abstract void Remove(T entity);

        public abstract void Sync(GitChange gitChange);
    }
}
