using System;
using System.Linq;

namespace Impeller
{
    // An immutable convex, planar polygon represented with n > 2 points. Vertices are given in
    // counter-clockwise winding order and form a convex, closed, simple polygon.
    //
    // This class does not enforce that the points are convex, planar, or closed.
    public sealed class Polygon3 : IEquatable<Polygon3>
    {    
        private readonly Vector3[] points;
        private readonly Vector3 normal;
        private readonly Box3 bounds;

        // Create a new polygon with the points provided and compute its normal if the normal vector
        // is not given.
        public Polygon3(System.Collections.Generic.IEnumerable<Vector3> vertices, Vector3 normal = default(Vector3))
            : this(vertices == null ? new Vector3[0] : System.Linq.Enumerable.ToArray(vertices), normal)
        {

        }
        
        public Polygon3(Vector3[] vertices, Vector3 normal = default(Vector3))
        {
            // A null array is turned into an empty one so that the length check below throws
            // ImpellerException rather than a null reference error.
            points = vertices ?? new Vector3[] { };
            if(points.Length < 3) {
                throw new ImpellerException("Cannot construct a Polygon3 with fewer than 3 points");
            }
            if(normal == default(Vector3)) {
                // The normal comes from the first three points only, so it depends on them not
                // being collinear.
                this.normal = Vector3.Cross(points[1] - points[0], points[2] - points[0]).Normalized();
            }
            else {
                this.normal = normal;
            }

            bounds = Box3.BoundingPoints(points);
        }

        public Vector3[] Vertices
        {
            // Returns the internal array itself, so writes to it change this polygon.
            get { return this.points; }
        }

        public Vector3 Normal
        {
            get { return this.normal; }
        }

        public Box3 Bounds
        {
            get { return this.bounds; }
        }

        // Converts this polygon to edges. The edges are "real" in that they actually connect the vertices
        // (as they should, since our vertices are structured that way).
        public System.Collections.Generic.IEnumerable<Edge3> Edges
        {
            get {
                if(this.Vertices.Length < 2) {
                    yield break;
                }

                // Starts from the last vertex, so the first edge closes the loop back to vertex 0.
                var lastPoint = this.Vertices[this.Vertices.Length - 1];
                foreach(var nextPoint in this.Vertices) {
                    yield return new Edge3(lastPoint, nextPoint);
                    lastPoint = nextPoint;
                }
            }
        }

        public bool Contains(Vector3 point)
        {
            // The small expansion of the box keeps points on a face or edge from failing the box
            // test through rounding.
            return Bounds.Expand(1e-05f).Contains(point) &&
            this.Edges.All(edge => edge.SideOfPoint(normal, point) >= 0);
        }        

        public bool Equals(Polygon3 other)
        {
            // Same array, or arrays with equal contents.
            if(System.Object.ReferenceEquals(other, null)) {
                return false;
            }
            return (points == other.points) || Utility.ArrayContentsEqual(points, other.points);
        }

        public override bool Equals(object obj)
        {
            // Objects of another type give null here.
            var polygon = obj as Polygon3;
            return !System.Object.ReferenceEquals(polygon, null) && Equals(polygon);
        }

        public override int GetHashCode()
        {
            // Combines the hashes of the vertices, matching the content-based Equals.
            unchecked {
                int hash = 17;
                foreach(var point in points) {
                    hash = hash * 31 + point.GetHashCode();
                }
                return hash;
            }
        }

        public static bool operator ==(Polygon3 left, Polygon3 right)
        {
            // A null left side equals only a null right side.
            if(System.Object.ReferenceEquals(left, null)) {
                return System.Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(Polygon3 left, Polygon3 right)
        {
            return !(left == right);
        }
    }
}
