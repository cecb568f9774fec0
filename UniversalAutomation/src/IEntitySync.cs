/*
 * Declares a per-type entity handler with a priority, offering set and remove operations and sync
 * from a Git change.
 */
using System;

namespace UniversalAutomation
{
    public interface IEntitySync {
        int Priority { get; }
        Type EntityType { get; }
        void Set(object obj);
        void Remove(object obj);
        void Sync(GitChange gitChange);
    }
}
