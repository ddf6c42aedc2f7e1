/*
 * Immutable line segments in 2D and 3D; Edge3 can tell which side of itself a point lies on
 * relative to a face.
 */
using System;

namespace Impeller
{
    public struct Edge2
    {
        public readonly Vector2 P0;
        public readonly Vector2 P1;

        public Edge2(Vector2 p0, Vector2 p1)
        {
            P0 = p0;
            P1 = p1;
        }
    }

    public struct Edge3
    {
        public readonly Vector3 P0;
        public readonly Vector3 P1;

        public Edge3(Vector3 p0, Vector3 p1)
        {
            P0 = p0;
            P1 = p1;
        }

        /// <summary>
        /// Returns 1 or -1 for the two sides, and 0 when, for example, the point lies on the edge's
        /// line.
        /// </summary>
        public int SideOfPoint(Vector3 faceNormal, Vector3 point)
        {
            var normal = Vector3.Cross((P1 - P0), (point - P0));
            return Math.Sign(Vector3.Dot(normal, faceNormal));
        }
    }
}
