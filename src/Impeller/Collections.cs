using System;
using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// Seedable random numbers. Maxima are exclusive for ints, as the callers' ranges show
    /// (NextInt(3) picks one of three cases).
    /// </summary>
    public sealed class RandomGenerator
    {
        private readonly Random random;

        public RandomGenerator()
        {
            random = new Random();
        }

        /// <summary>
        /// The same seed gives the same sequence.
        /// </summary>
        public RandomGenerator(uint seed)
        {
            random = new Random(unchecked((int)seed));
        }

        public int NextInt(int maxExclusive)
        {
            return random.Next(maxExclusive);
        }

        public int NextInt(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }

        public float NextFloat(float max)
        {
            return NextFloat(0, max);
        }

        /// <summary>
        /// From min (inclusive) to max (exclusive).
        /// </summary>
        public float NextFloat(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// True with the given probability: 0 never, 1 always.
        /// </summary>
        public bool Chance(double probability)
        {
            return random.NextDouble() < probability;
        }

        public T Choice<T>(IList<T> items)
        {
            return items[NextInt(items.Count)];
        }

        /// <summary>
        /// Fisher-Yates, in place.
        /// </summary>
        public void Shuffle<T>(IList<T> items)
        {
            for (int i = items.Count - 1; i > 0; i--)
            {
                int j = NextInt(i + 1);
                T swap = items[i];
                items[i] = items[j];
                items[j] = swap;
            }
        }
    }

    /// <summary>
    /// Orders nodes so that the source of every edge comes before its target; nodes that no edge
    /// orders keep the order of the node list.
    /// </summary>
    public sealed class TopologicalSorter<T>
    {
        private readonly List<T> nodes = new List<T>();
        private readonly Dictionary<T, List<T>> predecessors = new Dictionary<T, List<T>>();

        public void AddNode(T node)
        {
            nodes.Add(node);
            predecessors.Add(node, new List<T>());
        }

        public bool ContainsNode(T node)
        {
            return predecessors.ContainsKey(node);
        }

        /// <summary>
        /// From is to be visited before to. Both must be nodes.
        /// </summary>
        public void AddEdge(T from, T to)
        {
            predecessors[to].Add(from);
        }

        public bool ContainsEdgeEitherWay(T a, T b)
        {
            return predecessors[b].Contains(a) || predecessors[a].Contains(b);
        }

        public void ShuffleNodeList(RandomGenerator random)
        {
            random.Shuffle(nodes);
        }

        /// <summary>
        /// Visits every node once. An edge that closes a cycle is passed to onCycle and then
        /// ignored.
        /// </summary>
        public void Sort(Action<T> visit, Action<T, T> onCycle)
        {
            var done = new HashSet<T>();
            var open = new HashSet<T>();
            foreach (var node in nodes)
                Visit(node, done, open, visit, onCycle);
        }

        private void Visit(T node, HashSet<T> done, HashSet<T> open, Action<T> visit, Action<T, T> onCycle)
        {
            if (done.Contains(node))
                return;
            open.Add(node);
            foreach (var from in predecessors[node])
            {
                if (open.Contains(from))
                    onCycle(from, node);
                else
                    Visit(from, done, open, visit, onCycle);
            }
            open.Remove(node);
            done.Add(node);
            visit(node);
        }
    }

    public sealed class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }

    public sealed class ReadOnlyList<T> : System.Collections.ObjectModel.ReadOnlyCollection<T>
    {
        public ReadOnlyList(IList<T> list) : base(list)
        {
        }
    }
}
