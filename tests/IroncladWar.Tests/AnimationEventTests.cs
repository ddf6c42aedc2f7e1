namespace IroncladWar.Tests
{
	using System.Linq;
	using Impeller;
	using Xunit;

	public class AnimationEventTests
	{
		[Fact]
		public void EventsBetweenWrapAroundForLoopingAnimations()
		{
			var list = new EventList<string>(new[] { new Event<string>(0, "a"), new Event<string>(1, "b"), new Event<string>(3, "c") });
			Assert.Equal(new[] { "b" }, list.GetEventsBetween(0.5f, 2, true).Select(e => e.State));
			Assert.Equal(new[] { "a", "c" }, list.GetEventsBetween(3, 0.5f, true).Select(e => e.State));
		}
	}
}
