/*
 * Checks the Impeller helpers the game is built on, each through its public members: the Maybe
 * option type, the seeded random generator and the topological sorter.
 */
namespace IroncladWar.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Impeller;
	using Xunit;

	public class ImpellerTests
	{
		[Fact]
		public void MaybeConvertsFromNothingAndValuesAndComparesByValue()
		{
			Maybe<int> none = Maybe.Nothing, zero = 0, five = 5;
			// Default, the untyped Maybe.Nothing and Maybe<int>.Nothing all compare equal.
			Assert.True(none == default(Maybe<int>) && none == Maybe.Nothing && none == Maybe<int>.Nothing);
			// Zero is a value, not nothing.
			Assert.True(zero.HasValue && zero != Maybe.Nothing && zero != none);
			Assert.True(five == 5 && five != 4 && five == Maybe.Just(5) && five != zero);
			// Comparing nothing with a plain value gives false rather than an exception.
			Assert.False(none == 0);
			Assert.True(five.ValueEquals(5) && !none.ValueEquals(0));
			Assert.True(five.Equals((object)Maybe.Just(5)) && !none.Equals((object)zero));
			Assert.Equal(Maybe.Just(5).GetHashCode(), five.GetHashCode());
			Maybe<string> nothingString = Maybe.Nothing, text = "a";
			Assert.True(text == "a" && text != "b" && nothingString != "a");
			// Reading Value of nothing throws InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => none.Value);
		}

		[Fact]
		public void MaybeCombinatorsRunOnlyOnAValue()
		{
			Maybe<int> none = Maybe.Nothing, five = 5;
			Assert.Equal(10, five.Apply(x => x * 2).Value);
			// The throwing lambda proves Apply does not call it on nothing.
			Assert.False(none.Apply<int>(x => throw new InvalidOperationException()).HasValue);
			Assert.Equal(5, five.ApplyOrDefault(-1, x => x));
			Assert.Equal(-1, none.ApplyOrDefault(-1, x => x));
			Assert.Equal(5, five.Or(7));
			Assert.Equal(7, none.Or(7));
			Assert.Equal("just 5", five.Switch(x => "just " + x, () => "nothing"));
			Assert.Equal("nothing", none.Switch(x => "just " + x, () => "nothing"));
			int acted = 0;
			none.Act(x => acted++);
			// Only the call on five runs, so acted ends at 0 + 5.
			five.Act(x => acted += x);
			Assert.Equal(5, acted);
		}

		[Fact]
		public void RandomGeneratorRepeatsForASeedAndKeepsItsRanges()
		{
			RandomGenerator a = new RandomGenerator(42), b = new RandomGenerator(42), r = new RandomGenerator(7);
			// Two generators with the same seed give the same twenty draws.
			Assert.Equal(Enumerable.Range(0, 20).Select(_ => a.NextInt(1000)).ToList(), Enumerable.Range(0, 20).Select(_ => b.NextInt(1000)).ToList());
			// The two-argument NextInt excludes its upper bound: 3 to 6 gives 3, 4 and 5, each
			// seen within 500 draws.
			Assert.Equal(new[] { 3, 4, 5 }, Enumerable.Range(0, 500).Select(_ => r.NextInt(3, 6)).Distinct().OrderBy(x => x));
			Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 500).Select(_ => r.NextInt(3)).Distinct().OrderBy(x => x));
			// NextFloat is half-open too, with the lower bound in and the upper out.
			Assert.All(Enumerable.Range(0, 500).Select(_ => r.NextFloat(10, 40)), x => Assert.True(x >= 10 && x < 40));
			Assert.All(Enumerable.Range(0, 500).Select(_ => r.NextFloat(10)), x => Assert.True(x >= 0 && x < 10));
			// Chance(0) never succeeds and Chance(1) always does.
			Assert.True(Enumerable.Range(0, 100).All(_ => !r.Chance(0) && r.Chance(1)));
			var list = Enumerable.Range(0, 10).ToList();
			r.Shuffle(list);
			// Shuffle reorders in place and loses no element.
			Assert.Equal(Enumerable.Range(0, 10), list.OrderBy(x => x));
			Assert.Contains(r.Choice(list), list);
		}

		[Fact]
		public void TopologicalSorterVisitsSourcesFirstOtherwiseInListOrderAndReportsCycles()
		{
			var sorter = new TopologicalSorter<string>();
			foreach (var node in new[] { "a", "b", "c", "d" })
				sorter.AddNode(node);
			sorter.AddEdge("c", "a");
			sorter.AddEdge("d", "c");
			var order = new List<string>();
			var cycles = new List<string>();
			sorter.Sort(order.Add, (x, y) => cycles.Add(x + y));
			// Nodes come in list order, each after what points into it: a pulls in c, c pulls in
			// d, and b comes last.
			Assert.Equal(new[] { "d", "c", "a", "b" }, order);
			Assert.Empty(cycles);
			// Edges are directed, but this check looks both ways; a and d have none yet.
			Assert.True(sorter.ContainsEdgeEitherWay("a", "c") && !sorter.ContainsEdgeEitherWay("a", "d"));

			// An edge from a to d closes the cycle a, d, c.
			sorter.AddEdge("a", "d");
			order.Clear();
			sorter.Sort(order.Add, (x, y) => cycles.Add(x + y));
			// The order is unchanged, and the cycle is reported once, with the edge's endpoints a
			// and d.
			Assert.Equal(new[] { "d", "c", "a", "b" }, order);
			Assert.Equal(new[] { "ad" }, cycles);
		}
	}
}
