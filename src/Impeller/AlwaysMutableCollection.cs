/*
 * A set whose changes are staged: Add, Remove, RemoveWhere and RemoveAll only record what should
 * change, and CommitChanges applies it. Until then enumeration sees only the committed items, so
 * callers can queue changes while looping over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    public class AlwaysMutableCollection<T> : IEnumerable<T>
    {
        protected HashSet<T> items = new HashSet<T>();
        protected HashSet<T> itemsToAdd = new HashSet<T>();
        protected HashSet<T> itemsToRemove = new HashSet<T>();

        #region Collection Members

        public virtual void Add(T item)
        {
            itemsToAdd.Add(item);
        }

        public virtual void Remove(T item)
        {
            itemsToRemove.Add(item);
        }

        public virtual void RemoveWhere(Func<T, bool> predicate)
        {
            // Tests only committed items, so an item still waiting in itemsToAdd is not matched.
            var query = from i in items where predicate(i) select i;
            var itemsToRemove = query.ToArray();
            this.itemsToRemove.UnionWith(itemsToRemove);
        }

        public virtual void RemoveAll()
        {
            // Pending removals stay queued while pending additions are dropped, so nothing queued
            // before this call survives the next commit.
            itemsToRemove.UnionWith(items);
            itemsToAdd.Clear();
        }

        public virtual void CommitChanges()
        {
            // Removals run before additions, so an item both removed and added since the last
            // commit ends up present.
            items.ExceptWith(itemsToRemove);
            itemsToRemove.Clear();

            items.UnionWith(itemsToAdd);
            itemsToAdd.Clear();
        }
        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
