using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    // This priority queue:
    // - is not thread safe 'cuz we don't need that complexity
    // - maintains insertion order: if items are entered in equal-priority order, they are returned in the same entry-order when dequeued
    // - accepts any comparable priority type, so you don't have to use "primitives" like ints and floats
    public sealed class PriorityQueue<P, V> where P : System.IComparable<P>
    {
        public PriorityQueue()
        {
            // A SortedDictionary keeps priorities ascending, so the smallest key is served first;
            // each key holds a FIFO queue, which keeps insertion order among equal priorities.
            items = new SortedDictionary<P, Queue<V>>();
        }

        private SortedDictionary<P, Queue<V>> items;

        public bool IsEmpty
        {
            get {
                // Empty queues are removed on dequeue, so any remaining key means at least one
                // item.
                return !items.Any();
            }
        }

        public Maybe<P> NextHighestPriority
        {
            get {
                return PeekEntry().Apply(x => x.Key);
            }
        }

        public void Enqueue(P priority, V value)
        {
            Queue<V> q;
            if(!items.TryGetValue(priority, out q)) {
                q = new Queue<V>();
                items.Add(priority, q);
            }

            q.Enqueue(value);
        }

        // Returns the key-value pair associated the provided priority value along with the priority itself.
        public Maybe<KeyValuePair<P, V>> DequeueEntry()
        {
            return GetNext(true);
        }
        
        public Maybe<V> Dequeue()
        {
            return DequeueEntry().Apply(x => x.Value);
        }

        public Maybe<KeyValuePair<P, V>> PeekEntry()
        {
            return GetNext(false);
        }
        
        public Maybe<V> Peek()
        {
            return PeekEntry().Apply(x => x.Value);
        }

        public void Clear()
        {
            items.Clear();
        }

        Maybe<KeyValuePair<P, V>> GetNext(bool removeNextEntryIfPresent)
        {
            Maybe<KeyValuePair<P, V>> nextItem = Maybe.Nothing;
            var firstPair = items.FirstOrNothing();
            if (firstPair.HasValue) {
                var nextPriority = firstPair.Value.Key;
                var nextQueue = firstPair.Value.Value;
                // Every stored key has a non-empty queue, so Peek cannot fail here.
                nextItem = new KeyValuePair<P, V>(nextPriority, nextQueue.Peek());
                if(removeNextEntryIfPresent) { 
                    nextQueue.Dequeue();
                    if (nextQueue.Count == 0) {
                        // The key is removed once its queue drains, keeping IsEmpty and the
                        // first-key lookup correct.
                        items.Remove(nextPriority);
                    }
                }
            }
            return nextItem;
        } 
    }
}
