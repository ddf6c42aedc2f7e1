/*
 * Editable positions and sizes for an original rectangle, a hole and a window, plus a Show toggle,
 * for a visual test.
 */
using Impeller;

namespace Pressurizer.Tests
{
	public sealed class RectangleSetVisualTest
	{
		public bool Show;
		public Vector2 OriginalPosition = new Vector2(600, 400);
		public Vector2 OriginalSize = new Vector2(200, 100);
		public Vector2 HolePosition = new Vector2(650, 420);
		public Vector2 HoleSize = new Vector2(80, 50);
		public Vector2 WindowPosition = new Vector2(700, 350);
		public Vector2 WindowSize = new Vector2(200, 200);
	}
}
