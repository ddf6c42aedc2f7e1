/*
 * Maps Rectangle to and from a protobuf-net contract of four floats: Position becomes X and Y,
 * Size becomes Width and Height, and the reverse conversion feeds them back into Rectangle's
 * four-argument constructor in that order.
 */
using System.Diagnostics;
using ProtoBuf;

namespace Impeller
{
    /// <summary>
    /// Wire form of Rectangle; the field numbers are the saved format.
    /// </summary>
    [ProtoContract]
    [DebuggerDisplay("{X}, {Y}, {Width}, {Height}")]
    public class RectangleSurrogate
    {
        /// <summary>
        /// Changing these tag numbers would make previously saved rectangles read into the wrong
        /// fields.
        /// </summary>
        [ProtoMember(1)] public float X;
        [ProtoMember(2)] public float Y;
        [ProtoMember(3)] public float Width;
        [ProtoMember(4)] public float Height;

        public static implicit operator Rectangle(RectangleSurrogate sur)
        {
            return new Rectangle(sur.X, sur.Y, sur.Width, sur.Height);
        }

        public static implicit operator RectangleSurrogate(Rectangle rect)
        {
            return new RectangleSurrogate { X = rect.Position.X, Y = rect.Position.Y, Width = rect.Size.X, Height = rect.Size.Y };
        }
    }
}
