using System;
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    public class Polygon
    {
        public readonly Vector2[] Points;
        public readonly Rectangle Bounds;

        public Polygon(IEnumerable<Vector2> polygon)
        {
            // Repeats the first vertex at the end, which is the closed form IsPointWithin
            // requires. The input is enumerated several times, and an empty input throws.
            Points = polygon.Concat(new [] { polygon.First() }).ToArray();
            // Each point becomes a 1x1 rectangle so the union covers every vertex; the size is
            // then shrunk by one to the exact extents.
            Bounds = Rectangle.Union(polygon.Select(point => new Rectangle(point.X, point.Y, 1, 1)).ToList());
            Bounds.Size = Bounds.Size - Vector2.One;
        }

        public bool Contains(Vector2 point)
        {
            return Bounds.Contains(point) && IsPointWithin(point, Points);
        }

        public Vector2 GetRandomPointWithin(RandomGenerator random)
        {
            // Rejection sampling with a cap of 1000 tries; Vector2.Zero is returned when every try
            // misses, as can happen for very thin shapes.
            for(int i = 0; i < 1000; i++) {
                var randomPoint = new Vector2(
                    random.NextFloat(Bounds.Left, Bounds.Right),
                    random.NextFloat(Bounds.Top, Bounds.Bottom));
                if(Contains(randomPoint)) {
                    return randomPoint;
                }
            }
            return Vector2.Zero;

        }

        // Returns the sign of the 2D cross product: whether P2 lies left of, on, or right of the line through P0 and P1.
        static int IsLeft(Vector2 P0, Vector2 P1, Vector2 P2)
        {
            return Math.Sign((P1.X - P0.X) * (P2.Y - P0.Y) - (P2.X - P0.X) * (P1.Y - P0.Y));
        }

        // Returns true if a point is within a polygon, where the polygon is given as an array of vertices. The
        // polygon array must be cyclic: its last vertex repeats the first.
        public static bool IsPointWithin(Vector2 point, params Vector2[] polygon)
        {
            var wn = 0;    // the  winding number counter
            // loop through all edges of the polygon
            for (int i = 0; i < polygon.Length - 1; i++) { // edge from V[i] to V[i+1]
                // Winding-number test: upward crossings with the point on the left add one,
                // downward crossings with it on the right subtract one. Horizontal edges change
                // nothing.
                if (polygon[i].Y <= point.Y) {         // start y <= P.y
                    if (polygon[i + 1].Y > point.Y && IsLeft(polygon[i], polygon[i + 1], point) > 0) {      // if left and crosses upward
                        wn++;            // have  a valid up intersect - winding number is greater than zero
                    }
                } else {                       // start y > P.y (no test needed)
                    if (polygon[i + 1].Y <= point.Y && IsLeft(polygon[i], polygon[i + 1], point) < 0) {    // left and crosses downward
                        wn--;            // have  a valid down intersect - winding number is less than zero
                    }
                }
            }
            return wn != 0;                // wn == 0 only when P is outside
        }
    }
}
