/*
 * Supplies small float value types for geometry: 2D, 3D and 4D vectors, a row-major matrix that
 * maps 2D points and displacements, an angle type, a box face and a half-open integer range. All
 * are structs whose operators and helpers return new values rather than changing their operands.
 * Vector equality is exact float comparison, and the division helpers follow float rules, so a
 * zero divisor gives infinity or NaN rather than an exception.
 */
using System;

namespace Impeller
{
    public struct Vector2
    {
        public static readonly Vector2 Zero = new Vector2(0, 0);
        public static readonly Vector2 One = new Vector2(1, 1);

        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float LengthSquared { get { return X * X + Y * Y; } }

        /// <summary>
        /// The square root of LengthSquared, computed in double and narrowed to float.
        /// </summary>
        public float Length { get { return (float)Math.Sqrt(LengthSquared); } }

        public Vector3 AsVector3(float z)
        {
            return new Vector3(X, Y, z);
        }

        /// <summary>
        /// The zero vector has Length 0, and 0/0 in float gives NaN in both components.
        /// </summary>
        public static Vector2 Normalize(Vector2 v)
        {
            return v / v.Length;
        }

        /// <summary>
        /// Each axis is chosen on its own, so the minimum of (1, 5) and (3, 2) is (1, 2), which is
        /// neither input.
        /// </summary>
        public static Vector2 ComponentMin(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
        }

        public static Vector2 ComponentMax(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Vector2 Multiply(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X * b.X, a.Y * b.Y);
        }

        /// <summary>
        /// Component-wise quotient.
        /// </summary>
        public static Vector2 Divide(Vector2 a, Vector2 b)
        {
            // A zero component in b yields infinity or NaN in that component, with no exception.
            return new Vector2(a.X / b.X, a.Y / b.Y);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        /// <summary>
        /// Exact comparison: vectors that differ only by rounding are unequal, and a vector holding
        /// NaN is not equal to itself.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
        public override string ToString() { return string.Format("({0}, {1})", X, Y); }
    }

    public struct Vector3
    {
        public static readonly Vector3 Zero = new Vector3(0);
        public static readonly Vector3 One = new Vector3(1);
        /// <summary>
        /// Sentinels for running minimum and maximum bounds, like Index3's.
        /// </summary>
        public static readonly Vector3 Largest = new Vector3(float.MaxValue);
        /// <summary>
        /// float.MinValue is the most negative float, not the smallest positive one, so
        /// ComponentMax of Smallest and any finite vector returns that vector.
        /// </summary>
        public static readonly Vector3 Smallest = new Vector3(float.MinValue);

        public float X;
        public float Y;
        public float Z;

        public Vector3(float value)
        {
            X = Y = Z = value;
        }

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float LengthSquared { get { return X * X + Y * Y + Z * Z; } }

        public Vector3 Normalized()
        {
            var length = (float)Math.Sqrt(LengthSquared);
            // A zero-length vector divides 0 by 0 and comes back as NaN in every component.
            return new Vector3(X / length, Y / length, Z / length);
        }

        /// <summary>
        /// Each returns a new vector with one component replaced; the vector it is called on is
        /// unchanged.
        /// </summary>
        public Vector3 WithX(float x) { return new Vector3(x, Y, Z); }
        public Vector3 WithY(float y) { return new Vector3(X, y, Z); }
        public Vector3 WithZ(float z) { return new Vector3(X, Y, z); }

        public static Vector3 ComponentMin(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Vector3 ComponentMax(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            // Operand order matters: Cross((1, 0, 0), (0, 1, 0)) is (0*0 - 0*1, 0*0 - 1*0, 1*1 -
            // 0*0) = (0, 0, 1), and swapping the arguments negates it.
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        /// <summary>
        /// Only the scalar-on-the-left form exists for Vector3; a Vector3 times a float on the
        /// right does not compile.
        /// </summary>
        public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    /// <summary>
    /// Row-major 4x4 matrix; points are row vectors multiplied on the left, so Row3 holds the
    /// translation.
    /// </summary>
    public struct Matrix4
    {
        /// <summary>
        /// Ones on the diagonal and a zero Row3, so both Transform and TransformVector return their
        /// input unchanged.
        /// </summary>
        public static readonly Matrix4 Identity = new Matrix4(
            new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

        public Vector4 Row0;
        public Vector4 Row1;
        public Vector4 Row2;
        public Vector4 Row3;

        public Matrix4(Vector4 row0, Vector4 row1, Vector4 row2, Vector4 row3)
        {
            Row0 = row0;
            Row1 = row1;
            Row2 = row2;
            Row3 = row3;
        }

        /// <summary>
        /// Transforms a point (z 0, w 1): the translation applies.
        /// </summary>
        public Vector2 Transform(Vector2 point)
        {
            // With the identity rows and Row3 starting (5, 7), Transform((1, 2)) is (1, 2) + (5,
            // 7) = (6, 9).
            return TransformVector(point) + new Vector2(Row3.X, Row3.Y);
        }

        /// <summary>
        /// Transforms a displacement (z 0, w 0): the translation does not apply.
        /// </summary>
        public Vector2 TransformVector(Vector2 vector)
        {
            // Only the X and Y of Row0 and Row1 take part: the result is x times Row0 plus y times
            // Row1 in two dimensions. With Row0 = (0, 1) and Row1 = (-1, 0), the vector (1, 0)
            // maps to (0, 1).
            return new Vector2(vector.X * Row0.X + vector.Y * Row1.X, vector.X * Row0.Y + vector.Y * Row1.Y);
        }
    }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;

        public static float DegreesToRadians(float degrees)
        {
            // 180 degrees gives Pi and 90 gives Pi / 2, at float precision.
            return degrees * Pi / 180f;
        }
    }

    /// <summary>
    /// Angle in radians; the sibling of Degrees.
    /// </summary>
    public struct Radians
    {
        private readonly float value;

        public Radians(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// Narrows a double to float, so any precision beyond float is lost.
        /// </summary>
        public static explicit operator Radians(double value)
        {
            return new Radians((float)value);
        }

        public static explicit operator Degrees(Radians angle)
        {
            // Converts in double: an angle of Pi radians gives 180 degrees.
            return new Degrees(angle.value * 180.0 / Math.PI);
        }

        /// <summary>
        /// Lets a Radians be used wherever a float is expected.
        /// </summary>
        public static implicit operator float(Radians angle)
        {
            return angle.value;
        }

        public static Radians operator -(float left, Radians right)
        {
            // Subtracts the angle from a plain float, as in Pi - angle, keeping the result in
            // radians.
            return new Radians(left - right.value);
        }
    }

    /// <summary>
    /// Position of a 2D transform animation.
    /// </summary>
    public struct Transform2
    {
        public Vector2 Position;
    }

    /// <summary>
    /// A four-cornered face of a box.
    /// </summary>
    public struct Quad3
    {
        private readonly Vector3 a, b, c, d;

        public Quad3(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
        }

        public Polygon3 AsPolygon3()
        {
            // The polygon keeps the corners in the order a, b, c, d given to the constructor.
            return new Polygon3(new[] { a, b, c, d });
        }
    }

    /// <summary>
    /// 2D index range, Begin inclusive and End exclusive.
    /// </summary>
    public struct Range2
    {
        public readonly Index2 Begin;
        public readonly Index2 End;

        public Range2(Index2 begin, Index2 end)
        {
            Begin = begin;
            End = end;
        }

        public static Range2 FromZeroTo(Index2 end)
        {
            return new Range2(Index2.Zero, end);
        }

        public bool Contains(Index2 index)
        {
            // Half-open on both axes: a range from (0, 0) to (3, 2) contains (2, 1) but not (3, 1)
            // or (2, 2).
            return index.I >= Begin.I && index.I < End.I && index.J >= Begin.J && index.J < End.J;
        }

        /// <summary>
        /// Row by row (J outer, I inner), the order of Grid's cells.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Index2> Indices
        {
            get
            {
                // FromZeroTo((2, 2)) yields (0, 0), (1, 0), (0, 1), (1, 1); if End is not above
                // Begin on either axis, nothing is yielded.
                for (int j = Begin.J; j < End.J; j++)
                    for (int i = Begin.I; i < End.I; i++)
                        yield return new Index2(i, j);
            }
        }
    }
}
