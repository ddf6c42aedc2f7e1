using System;
using ProtoBuf;
using System.Diagnostics;

namespace Impeller
{

    /// <summary>
    /// A structure containing 2 indices
    /// </summary>
    [DebuggerDisplay("{I}, {J}")]
    public struct Index2
    {
        /// <summary>
        /// Create a new Index2
        /// </summary>
        public Index2(int i, int j)
        {
            I = i;
            J = j;
        }

        public int I, J;

        /// <summary>
        /// The (0, 0) index
        /// </summary>
        public static readonly Index2 Zero = new Index2(0, 0);

        /// <summary>
        /// Unit for I index
        /// </summary>
        public static readonly Index2 UnitI = new Index2(1, 0);

        /// <summary>
        /// Unit for J index
        /// </summary>
        public static readonly Index2 UnitJ = new Index2(0, 1);

        /// <summary>
        /// Four-neighbours in the order J-1, I-1, J+1, I+1: (2,3) yields (2,2), (1,3), (2,4),
        /// (3,3). No bounds are applied, so callers filter cells outside their grid.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Index2> AdjacentIndices
        {
            get
            {
                yield return new Index2(I, J - 1);
                yield return new Index2(I - 1, J);
                yield return new Index2(I, J + 1);
                yield return new Index2(I + 1, J);
            }
        }
        /// <summary>
        /// Only the two J-neighbours, in the same order as AdjacentIndices.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Impeller.Index2> AboveAndBelow
        {
            get
            {
                yield return new Index2(I, J - 1);
                yield return new Index2(I, J + 1);
            }
        }

        /// <summary>
        /// Return the manhattan distance to another index
        /// </summary>
        public int ManhattanDistanceTo(Index2 other)
        {
            // (1,2) to (4,0) is 3 + 2 = 5.
            return Math.Abs(I - other.I) + Math.Abs(J - other.J);
        }


        #region Operators and equality

        /// <summary>
        /// Equality with another index
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Index2 other)
        {
            return I == other.I && J == other.J;
        }

        /// <summary>
        /// Get a hashcode
        /// </summary>
        public override int GetHashCode()
        {
            // Wrapping overflow is intended here. Equal indices give equal hashes: (0,0) gives
            // 17*23*23 = 8993.
            unchecked
            {
                int hash = 17;
                hash = hash*23 + I.GetHashCode();
                hash = hash*23 + J.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Convert to a string
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}, {1}]", I, J);
        }

        /// <summary>
        /// Compare 2 indices
        /// </summary>
        public static bool operator ==(Index2 left, Index2 right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compare 2 indices
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Index2 left, Index2 right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Negate an index
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Index2 operator -(Index2 value)
        {
            return new Index2(-value.I, -value.J);
        }

        /// <summary>
        /// Add two indices
        /// </summary>
        public static Index2 operator +(Index2 left, Index2 right)
        {
            return new Index2(left.I + right.I, left.J + right.J);
        }

        /// <summary>
        /// Subtract two indices
        /// </summary>
        public static Index2 operator -(Index2 left, Index2 right)
        {
            return new Index2(left.I - right.I, left.J - right.J);
        }


        /// <summary>
        /// Multiple an index by a scalar
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Index2 operator *(Index2 left, int right)
        {
            // Integer arithmetic wraps on overflow unless the build is checked.
            return new Index2(left.I * right, left.J * right);
        }


        /// <summary>
        /// Divide an index by a scalar
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Index2 operator /(Index2 left, int right)
        {
            // Integer division truncates toward zero, so (-3,5)/2 is (-1,2). A divisor of 0 throws
            // DivideByZeroException.
            return new Index2(left.I / right, left.J / right);
        }


        #endregion
    }

    /// <summary>
    /// Wire form of Index2. Field numbers 1 and 2 are the stored format, so renumbering breaks
    /// existing saved data.
    /// </summary>
    [ProtoContract]
    [DebuggerDisplay("{I}, {J}")]
    public class Index2Surrogate
    {
        [ProtoMember(1)] public int I;
        [ProtoMember(2)] public int J;

        public Index2Surrogate()
        {
        }

        public static implicit operator Index2(Index2Surrogate value)
        {
            return new Index2(value.I, value.J);
        }

        public static implicit operator Index2Surrogate(Index2 value)
        {
            return new Index2Surrogate {I = value.I, J = value.J};
        }
    }

    /// <summary>
    /// An index value in 3dims
    /// </summary>
    [DebuggerDisplay("({I}, {J}, {K})")]
    public struct Index3
    {
        public readonly int I;
        public readonly int J;
        public readonly int K;

        public Index3(int i, int j, int k)
        {
            I = i;
            J = j;
            K = k;
        }

        /// <summary>
        /// The zero index
        /// </summary>
        public static readonly Index3 Zero;

        /// <summary>
        /// The "one" index
        /// </summary>
        public static readonly Index3 One = new Index3(1, 1, 1);


        /// <summary>
        /// An index3 that gets used as a sentinel value.
        /// </summary>
        public static readonly Index3 Smallest = new Index3(int.MinValue, int.MinValue, int.MinValue);

        /// <summary>
        /// An index3 that gets used as a sentinel value.
        /// </summary>
        public static readonly Index3 Largest = new Index3(int.MaxValue, int.MaxValue, int.MaxValue);

        /// <summary>
        /// Convert this to a vector3
        /// </summary>
        /// <returns></returns>
        public Vector3 AsVector3()
        {
            return new Vector3(I, J, K);
        }

        /// <summary>
        /// Return a component-wise minimum index of 2 others
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static Index3 MinComponents(Index3 first, Index3 second)
        {
            // Largest is the identity here and Smallest is the identity for MaxComponents, so they
            // can seed running min/max bounds.
            return new Index3(Math.Min(first.I, second.I), Math.Min(first.J, second.J), Math.Min(first.K, second.K));
        }

        /// <summary>
        /// Return a component-wise maximum index of 2 others
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static Index3 MaxComponents(Index3 first, Index3 second)
        {
            return new Index3(Math.Max(first.I, second.I), Math.Max(first.J, second.J), Math.Max(first.K, second.K));
        }

        /// <summary>
        /// Equality override
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Defers to ==, which compares the same three fields GetHashCode mixes.
            return obj is Index3 && this == (Index3) obj;
        }

        /// <summary>
        /// Get the hashcode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash*23 + I.GetHashCode();
                hash = hash*23 + J.GetHashCode();
                hash = hash*23 + K.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Add indices
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static Index3 operator +(Index3 first, Index3 second)
        {
            // Wraps on overflow unless checked, so adding to Largest gives negative components.
            return new Index3(first.I + second.I, first.J + second.J, first.K + second.K);
        }
        /// <summary>
        /// Subtract indices
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static Index3 operator -(Index3 first, Index3 second)
        {
            return new Index3(first.I - second.I, first.J - second.J, first.K - second.K);
        }

        /// <summary>
        /// Index equality
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Index3 left, Index3 right)
        {
            return left.I == right.I && left.J == right.J && left.K == right.K;
        }


        /// <summary>
        /// Index inequality
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Index3 left, Index3 right)
        {
            return !(left == right);
        }
    }

    /// <summary>
    /// A box in index space
    /// </summary>
    public struct IndexBox3
    {
        public IndexBox3(Index3 min, Index3 max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Going by Zero holding nothing and One holding one cell, Max is exclusive. Nothing here
        /// enforces Min &lt;= Max.
        /// </summary>
        public readonly Index3 Min;
        public readonly Index3 Max;

        /// <summary>
        /// An Index box containing nothing.
        /// </summary>
        public static readonly IndexBox3 Zero;

        /// <summary>
        /// An index box contining one element.
        /// </summary>
        public static readonly IndexBox3 One = new IndexBox3(Index3.Zero, Index3.One);
    }
}
