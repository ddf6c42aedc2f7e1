using System;
using System.Collections;
using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// A type which interpolates along a path of segments.
    /// </summary>
    public sealed class PathInterpolator
    {
        /// <summary>
        /// Contains and tracks the data for a path interpolation
        /// </summary>
        public sealed class SegmentList : IEnumerable
        {
            /// <summary>
            /// Represents one segment within the path interpolator.
            /// </summary>
            public struct Segment
            {
                public readonly Vector2 Value;
                /// <summary>
                /// Receives the segment's start and end points and a local t in [0, 1], and returns
                /// a Y value.
                /// </summary>
                private readonly Func<Vector2, Vector2, double, double> Interpolator;


                /// <summary>
                /// Create a new segment with the given interpolation function.
                /// </summary>
                /// <param name="value"></param>
                /// <param name="interp"></param>
                public Segment(Vector2 value, InterpFunc interp)
                {
                    Value = value;
                    // X is the path's input axis, so only the eased Y is kept.
                    Interpolator = (start, end, t) => Utility.Interp(start, end, t, interp).Y;
                }


                /// <summary>
                /// Create a new segment controlled by the given bezier interpolator.
                /// </summary>
                /// <param name="value"></param>
                /// <param name="interp"></param>
                public Segment(Vector2 value, BezierInterpolator interp)
                {
                    Value = value;
                    Interpolator = interp.Interpolate;
                }

                /// <summary>
                /// Interpolate between two values according to this segment.
                /// </summary>
                /// <param name="start"></param>
                /// <param name="end"></param>
                /// <param name="t"></param>
                /// <returns></returns>
                public double Interp(Vector2 start, Vector2 end, double t)
                {
                    return Interpolator(start, end, t);
                }
            }

            /// <summary>
            /// The segments contained in this path.
            /// </summary>
            public readonly List<Segment> Segments = new List<Segment>();

            /// <summary>
            /// Add a linear segment that ends at the given point
            /// </summary>
            /// <param name="value"></param>
            public void Add(Vector2 value)
            {
                // The path starts at an implicit (0,0), so the first X must be above 0. Adding
                // 0.25 after 0.25 throws. Only this overload checks; the other Add overloads
                // append unchecked, so callers keep the X order themselves.
                if (value.X < 0 || value.X > 1 ||
                    value.X <= (Segments.Count > 0 ? Segments[Segments.Count - 1].Value : Vector2.Zero).X)
                {
                    throw new ImpellerException(string.Format(
                                                    "Invalid interpolation segment added: {0}\nSegment X values must be in the range [0, 1] and strictly increasing",
                                                    value));
                }
                Segments.Add(new Segment(value, InterpFuncs.Linear));
            }

            /// <summary>
            /// Add a bezier segment whichconnects to a previous control point.
            /// </summary>
            public void Add(Vector2 control1, Vector2 control2, Vector2 end)
            {
                Segments.Add(new Segment(end, new BezierInterpolator(control1, control2)));
            }

            /// <summary>
            /// Add a segment that interpolates with the given interpfunc
            /// </summary>
            /// <param name="value"></param>
            /// <param name="interpFunc"></param>
            public void Add(Vector2 value, InterpFunc interpFunc)
            {
                Segments.Add(new Segment(value, interpFunc));
            }

            /// <summary>
            /// Allow our list to be used directly in collection initializers
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                // Together with Add, this lets the list be filled with collection initializer
                // syntax.
                return Segments.GetEnumerator();
            }
        }

        private readonly SegmentList.Segment[] segments;

        public PathInterpolator(SegmentList segmentList)
        {
            segments = segmentList.Segments.ToArray();
        }

        /// <summary>
        /// Interpolate the path
        /// </summary>
        public double Interpolate(double t)
        {
            // Inputs outside [0, 1] are clamped first.
            t = Utility.Clamp(0d, 1d, t);
            float startX = 0;
            for (int i = 0; i < segments.Length; i++)
            {
                var segment = segments[i];
                var endX = segment.Value.X;
                // Picks the segment with startX <= t < endX. With ends at X 0.5 and 1, t = 0.75 is
                // the second segment at local t (0.75 - 0.5)/(1 - 0.5) = 0.5.
                if (endX > t && startX <= t)
                {
                    var p1 = (i == 0 ? Vector2.Zero : segments[i - 1].Value);
                    var p2 = segment.Value;
                    // Clamped again so curve overshoot cannot leave [0, 1].
                    return Utility.Clamp(0d, 1d, segment.Interp(p1, p2, (t - startX)/(endX - startX)));
                }
                startX = endX;
            }
            // t at or beyond the last X lands here, so t = 1 always gives 1.
            return 1;
        }
    }
}
