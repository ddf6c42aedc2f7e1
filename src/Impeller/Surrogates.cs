/*
 * Protobuf-net contracts that hold Vector2 and Vector3 components as float fields, with implicit
 * conversions both ways so vectors and surrogates can be swapped freely.
 */
using System.Diagnostics;
using ProtoBuf;

namespace Impeller
{
    [ProtoContract]
    [DebuggerDisplay("{X}, {Y}")]
    public class Vector2Surrogate
    {
        /// <summary>
        /// Tags 1 and 2 are the wire field numbers, so renumbering them leaves previously
        /// serialized data unreadable.
        /// </summary>
        [ProtoMember(1)] public float X;
        [ProtoMember(2)] public float Y;

        public static implicit operator Vector2(Vector2Surrogate sur)
        {
            // This reads sur's fields, so converting a null surrogate throws
            // NullReferenceException.
            return new Vector2(sur.X, sur.Y);
        }

        public static implicit operator Vector2Surrogate(Vector2 vec)
        {
            return new Vector2Surrogate
            {
                X = vec.X,
                Y = vec.Y
            };
        }
    }

    [ProtoContract]
    [DebuggerDisplay("{X}, {Y}, {Z}")]
    public class Vector3Surrogate
    {
        [ProtoMember(1)] public float X;
        [ProtoMember(2)] public float Y;
        /// <summary>
        /// Z takes tag 3, while X and Y keep the same tags as in the two-component surrogate.
        /// </summary>
        [ProtoMember(3)] public float Z;

        public static implicit operator Vector3(Vector3Surrogate sur)
        {
            return new Vector3(sur.X, sur.Y, sur.Z);
        }

        public static implicit operator Vector3Surrogate(Vector3 vec)
        {
            return new Vector3Surrogate
            {
                X = vec.X, Y = vec.Y, Z = vec.Z
            };
        }
    }
}
