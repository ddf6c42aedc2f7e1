/*
 * Axis-aligned rectangle value type stored as a top-left Position plus a Size, with Top as the
 * smaller Y. It offers derived edges and anchor points, conversions, and padding and growth
 * helpers. Containment and overlap tests and union and intersection build on the BottomRight
 * corner. Placement logic reads RectRegion flags to compute the shift that aligns one rectangle
 * against another. Every operation copies the struct and returns a new value, so callers must
 * assign the result.
 */
using System;

namespace Impeller
{
	[System.Diagnostics.DebuggerDisplayAttribute("Position: ({Position.X}, {Position.Y}), Size: ({Size.X}, {Size.Y})")]
	public struct Rectangle : IEquatable<Rectangle>
	{

		public const float Epsilon = 1e-05f;

		public Vector2 Position;
		public Vector2 Size;

		/// <summary>
		/// Places the rectangle at the origin with the given size.
		/// </summary>
		public Rectangle(Vector2 size)
		{
			Position = new Vector2();
			Size = size;
		}

		public Rectangle(Vector2 pos, Vector2 size)
		{
			Position = pos;
			Size = size;
		}
		public Rectangle(float x, float y, float width, float height)
		{
			Position = new Vector2(x, y);
			Size = new Vector2(width, height);
		}

		public static readonly Rectangle Zero = new Rectangle();
		public static readonly Rectangle One = new Rectangle(0, 0, 1, 1);

		#region Properties

		/// <summary>
		/// True only when a dimension is exactly zero; a negative width or height does not count as
		/// empty.
		/// </summary>
		public bool IsEmpty
		{
			get { return Size.X == 0 || Size.Y == 0; }
		}

		public Vector2 TopLeft
		{
			get { return Position; }
		}

		public Vector2 TopCenter
		{
			get { return Position + new Vector2(Size.X / 2.0f, 0); }
		}

		public Vector2 TopRight
		{
			get { return Position + new Vector2(Size.X, 0); }
		}

		public Vector2 LeftCenter
		{
			get { return Position + new Vector2(0, Size.Y / 2.0f); }
		}

		public Vector2 Center
		{
			get { return Position + Size / 2.0f; }
		}

		public Vector2 RightCenter
		{
			get { return Position + new Vector2(Size.X, Size.Y / 2.0f); }
		}

		public Vector2 BottomRight
		{
			get { return Position + Size; }
		}

		public Vector2 BottomCenter
		{
			get { return Position + new Vector2(Size.X / 2.0f, Size.Y); }
		}

		public Vector2 BottomLeft
		{
			get { return Position + new Vector2(0, Size.Y); }
		}

		public float Left
		{
			get { return Position.X; }
		}

		public float Top
		{
			get { return Position.Y; }
		}

		public float Right
		{
			get { return Position.X + Size.X; }
		}

		public float Bottom
		{
			get { return Position.Y + Size.Y; }
		}

		public float Width
		{
			get { return Size.X; }
		}

		public float Height
		{
			get { return Size.Y; }
		}

		#endregion

		#region From... functions

		/// <summary>
		/// Keeps the 2D extent and gives the box a thin depth, passing 0 for the Position corner
		/// and 1e-05f for the BottomRight corner.
		/// </summary>
		public Box3 AsBox3()
			=> new Box3(Position.AsVector3(0), BottomRight.AsVector3(1e-05f));

		public Vector4 AsVector4LTRB()
			=> new Vector4(Left, Top, Right, Bottom);

		public static Rectangle AtOriginWithSize(Vector2 size)
		{
			return new Rectangle(Vector2.Zero, size);
		}

		/// <summary>
		/// Does not reorder its arguments, so right &lt; left gives a negative width; use
		/// FromCorners when the order is unknown.
		/// </summary>
		public static Rectangle FromLTRB(float left, float top, float right, float bottom)
		{
			return new Rectangle(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Either pair of opposite corners works: (10,2) and (4,8) give Position (4,2) and Size
		/// (6,6).
		/// </summary>
		public static Rectangle FromCorners(Vector2 a, Vector2 b)
		{
			Vector2 mins = Vector2.ComponentMin(a, b);
			return new Rectangle(mins, Vector2.ComponentMax(a, b) - mins);
		}
		#endregion

		/// <summary>
		/// A negative size shrinks the rectangle; Expand(2) on (0,0,10,10) gives (-2,-2,14,14).
		/// </summary>
		public Rectangle Expand(float size)
		{
			var rect = this;
			rect.Position.X -= size;
			rect.Position.Y -= size;
			rect.Size.X += 2.0f * size;
			rect.Size.Y += 2.0f * size;
			return rect;
		}

		public Rectangle Expand(float x, float y)
		{
			var rect = this;
			rect.Position.X -= x;
			rect.Position.Y -= y;
			rect.Size.X += 2.0f * x;
			rect.Size.Y += 2.0f * y;
			return rect;
		}

		/// <summary>
		/// Each side moves out by its own amount, so the size grows by the sum of the opposite
		/// margins.
		/// </summary>
		public Rectangle Expand(float minX, float minY, float maxX, float maxY)
		{
			var rect = this;
			rect.Position.X -= minX;
			rect.Position.Y -= minY;
			rect.Size.X += (minX + maxX);
			rect.Size.Y += (minY + maxY);
			return rect;
		}

		public Rectangle Expand(Vector2 delta)
			=> Expand(delta.X, delta.Y);


		#region Boolean testing of rectangles
		public bool Contains(Vector2 b)
		{
			return Contains(b.X, b.Y);
		}

		/// <summary>
		/// Inclusive on all four edges, so a point on the border counts as inside.
		/// </summary>
		public bool Contains(float x, float y)
		{
			return x >= Left && x <= Right && y >= Top && y <= Bottom;
		}

		/// <summary>
		/// Succeeds when adding b leaves this unchanged; an empty b returns this from Union, so it
		/// always counts as contained.
		/// </summary>
		public bool Contains(Rectangle b)
		{
			return Union(this, b) == this;  // Extremely lazy...
		}

		/// <summary>
		/// Inclusive comparisons, so rectangles that only share an edge count as overlapping even
		/// though Intersect returns Zero for them.
		/// </summary>
		public bool Overlaps(Rectangle b)
		{
			return Left <= b.Right && Right >= b.Left &&
				Top <= b.Bottom && Bottom >= b.Top;
		}

		/// <summary>
		/// Returns the shared area, clamped to 0 when they are apart; (0,0,10,10) and (5,5,10,10)
		/// give 5*5 = 25.
		/// </summary>
		public float CalculateOverlap(Rectangle b)
		{
			float area_width = Math.Max(0, Math.Min(this.Right, b.Right) - Math.Max(this.Left, b.Left));
			float area_height = Math.Max(0, Math.Min(this.Bottom, b.Bottom) - Math.Max(this.Top, b.Top));
			return area_width * area_height;
		}
		#endregion

		public override string ToString()
		{
			return string.Format("[{0}, {1}]", Position, Size);
		}

		#region Rectangle Combination Functions

		// Calculate a new rectangle representing the Union of a Rectangle and a point.
		public static Rectangle Union(Rectangle a, Vector2 b)
		{
			var int_begin = Vector2.ComponentMin(a.Position, b);
			return new Rectangle(int_begin, Vector2.ComponentMax(a.BottomRight, b) - int_begin);
		}

		/// <summary>
		/// An empty list returns Zero. The first element is unioned with itself on the first pass,
		/// which changes nothing. Empty members are skipped by the two-rectangle Union.
		/// </summary>
		public static Rectangle Union(System.Collections.Generic.IList<Rectangle> rectangles)
		{
			if (rectangles.Count > 0)
			{
				Rectangle result = rectangles[0];
				foreach (var rectangle in rectangles)
					result = Union(result, rectangle);
				return result;
			}
			return Zero;
		}

		// This is a convenience function to move the whole rectangle by a certain amount
		public Rectangle Translate(Vector2 offset)
		{
			return Translate(offset.X, offset.Y);
		}

		// This is a convenience function to move the whole rectangle by a certain amount
		public Rectangle Translate(float x, float y)
		{
			var rect = this;
			rect.Position += new Vector2(x, y);
			return rect;
		}

		// Calculate a new rectangle representing the Union of two Rectangles.
		public static Rectangle Union(Rectangle a, Rectangle b)
		{
			// Empty inputs are skipped so a zero-size rectangle at the origin does not pull the
			// union out to (0,0).
			if (a.IsEmpty)
				return b;

			if (b.IsEmpty)
				return a;

			var int_begin = Vector2.ComponentMin(a.Position, b.Position);
			return new Rectangle(int_begin, Vector2.ComponentMax(a.BottomRight, b.BottomRight) - int_begin);
		}

		// Calculate a new rectangle representing the intersection of two Rectangles.
		public static Rectangle Intersect(Rectangle a, Rectangle b)
		{
			// The overlap runs from the larger top-left to the smaller bottom-right; (0,0,10,10)
			// and (5,5,10,10) give (5,5,5,5). Touching or disjoint inputs return Zero.
			var int_begin = Vector2.ComponentMax(a.Position, b.Position);
			var int_end = Vector2.ComponentMin(a.BottomRight, b.BottomRight);
			var size = int_end - int_begin;
			if (size.X > 0 && size.Y > 0)
				return new Rectangle(int_begin, size);
			else
				return Zero;
		}
		#endregion

		#region Calculations

		//returns the shift that moves this rectangle within the other one
		public Vector2 ClampWithin(Rectangle other, float padding)
		{
			// The padding shrinks the target area first, so the result keeps that gap from each
			// edge of other. The returned shift is meant for Translate.
			var bounds = other.Expand(-padding, -padding);
			var x = Utility.Clamp(bounds.Left, bounds.Right - this.Size.X, this.Position.X);
			var y = Utility.Clamp(bounds.Top, bounds.Bottom - this.Size.Y, this.Position.Y);
			Vector2 shift = new Vector2(x, y) - this.Position;
			return shift;
		}

		//at rect region
		public Rectangle At(RectRegion region, Rectangle other, float padding = 0)
			=> Translate(MoveTo(region, other, padding));

		/// <summary>
		/// Starts with the center-to-center offset, so an axis that no region flag selects stays
		/// centered on other. With the TOP_POS_MASK bits set, a top region aligns this Top with
		/// other.Top plus padding, placing it inside. Otherwise it puts this Bottom at other.Top
		/// minus padding, placing it outside. The horizontal axis follows the same rule. The
		/// INNER_BORDER and OUTER_BORDER bits drop the padding on the vertical and horizontal axis
		/// respectively.
		/// </summary>
		public Vector2 MoveTo(RectRegion region, Rectangle other, float padding)
		{
			var vector = other.Center - Center;
			var goTop = (region & RectRegion.TOP_MASK) == (RectRegion.TOP);
			var goBottom = (region & RectRegion.BOTTOM_MASK) == (RectRegion.BOTTOM);
			var goLeft = (region & RectRegion.LEFT_MASK) == (RectRegion.LEFT);
			var goRight = (region & RectRegion.RIGHT_MASK) == (RectRegion.RIGHT);

			var ignoreVerticalPadding = ((region & RectRegion.INNER_BORDER_MASK) == (RectRegion.INNER_BORDER));
			var ignoreHorizontalPadding = ((region & RectRegion.OUTER_BORDER_MASK) == (RectRegion.OUTER_BORDER));

			var border_padding_v = (ignoreVerticalPadding ? 0f : padding);
			var border_padding_h = (ignoreHorizontalPadding ? 0f : padding);
			//vertical
			var moveToTop = ((region & RectRegion.TOP_POS_MASK) == RectRegion.TOP_POS_MASK);

			if (goTop)
			{
				vector.Y = other.Top + (moveToTop ? -this.Top + border_padding_v : -this.Bottom - border_padding_v);
			}
			else if (goBottom)
			{
				vector.Y = other.Bottom + (moveToTop ? -this.Bottom - border_padding_v : -this.Top + border_padding_v);
			}

			var moveToLeft = (region & (RectRegion.LEFT_POS_MASK)) == RectRegion.LEFT_POS_MASK;

			if (goLeft)
			{
				vector.X = other.Left + (moveToLeft ? -this.Left + border_padding_h : -this.Right - border_padding_h);
			}
			else if (goRight)
			{
				vector.X = other.Right + (moveToLeft ? -this.Right - border_padding_h : -this.Left + border_padding_h);
			}
			return vector;
		}

		/// <summary>
		/// Moves a default rectangle at the origin with size zero, so the returned offset equals
		/// the anchor point itself on this rectangle.
		/// </summary>
		public Vector2 GetPoint(RectRegion region, float padding = 0)
			=> new Rectangle().MoveTo(region, this, padding);

		/// <summary>
		/// Projects a point onto the closed rectangle, one axis at a time.
		/// </summary>
		public Vector2 Clamp(Vector2 point)
			=> new Vector2(
			Utility.Clamp(Left, Right, point.X),
			Utility.Clamp(Top, Bottom, point.Y));
		#endregion

		#region Equality operators
		public override bool Equals(object obj)
		{
			return obj is Rectangle && Equals((Rectangle)obj);
		}

		/// <summary>
		/// Equal rectangles hash alike because Equals compares the same two vectors, but swapping
		/// Position and Size gives the same hash.
		/// </summary>
		public override int GetHashCode()
			=> Position.GetHashCode() ^ Size.GetHashCode();

		/// <summary>
		/// Exact float comparison; no tolerance is applied.
		/// </summary>
		public bool Equals(Rectangle other)
			=> Position == other.Position && Size == other.Size;

		public static bool operator ==(Rectangle left, Rectangle right)
			=> left.Equals(right);

		public static bool operator !=(Rectangle left, Rectangle right)
			=> !left.Equals(right);
		#endregion
	}
}
