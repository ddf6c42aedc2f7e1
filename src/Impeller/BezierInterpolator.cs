/*
 * Evaluates a cubic Bezier curve from start to end with two fixed control points and returns its Y
 * coordinate passed through Utility.Clamp with bounds 0 and 1.
 */
using UnityEngine;

namespace Impeller
{
    public struct BezierInterpolator
    {
        public readonly Vector2 Control1;
        public readonly Vector2 Control2;

        public BezierInterpolator(Vector2 control1, Vector2 control2)
        {
            Control1 = control1;
            Control2 = control2;
        }

        public double Interpolate(Vector2 start, Vector2 end, double t)
        {
            double oneMinus = 1 - t;
            double t2 = t * t;
            double oneMinus2 = oneMinus * oneMinus;
            double oneMinus3 = oneMinus2 * oneMinus;
            double t3 = t2 * t;

            // t is the curve parameter, not an X position: t of 0 gives start.Y and t of 1 gives
            // end.Y, before clamping.
            Vector2 output = (float)oneMinus3 * start;
            output += (float)(3 * oneMinus2 * t) * Control1;
            output += (float)(3 * oneMinus * t2) * (Control2);
            output += (float)t3 * end;
            return Utility.Clamp(0, 1, output.Y);
        }
    }
}
