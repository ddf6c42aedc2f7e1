using System;
using ProtoBuf;

namespace Impeller
{
    /// <summary>
    /// 4x4 matrix.  Used for serialization.
    /// </summary>
    [ProtoContract]
    public class Matrix4Surrogate
    {
        /// <summary>
        /// Rows are stored as fields 1 to 4 in row order. This is the saved format.
        /// </summary>
        [ProtoMember(1)] public Vector4Surrogate Row0;
        [ProtoMember(2)] public Vector4Surrogate Row1;
        [ProtoMember(3)] public Vector4Surrogate Row2;
        [ProtoMember(4)] public Vector4Surrogate Row3;

        public Matrix4Surrogate()
        {
        }

        public static implicit operator Matrix4(Matrix4Surrogate sur)
        {
            return new Matrix4((Vector4)sur.Row0, (Vector4)sur.Row1, (Vector4)sur.Row2, (Vector4)sur.Row3);
        }

        public static implicit operator Matrix4Surrogate(Matrix4 mat)
        {
            // Each row becomes a Vector4Surrogate through its conversion operator.
            return new Matrix4Surrogate
                       {
                           Row0 = mat.Row0,
                           Row1 = mat.Row1,
                           Row2 = mat.Row2,
                           Row3 = mat.Row3
                       };
        }
    }

    /// <summary>
    /// Represents a value that may or may not extant.
    /// </summary>
    public struct Maybe
    {
        /// <summary>
        /// No value.
        /// </summary>
        public static readonly Maybe Nothing;

        /// <summary>
        /// Lets the type argument be inferred: Maybe.Just(5) instead of Maybe&lt;int&gt;.Just(5).
        /// </summary>
        public static Maybe<T> Just<T>(T value)
        {
            return Maybe<T>.Just(value);
        }

        /// <summary>
        /// Exactly one of the two delegates runs, and its result is returned. Neither delegate is
        /// checked for null.
        /// </summary>
        public static TResult Switch<T, TResult>(Maybe<T> maybe, Func<T, TResult> caseJust, Func<TResult> caseNothing)
        {
            if (maybe.HasValue)
                return caseJust(maybe.Value);
            else
                return caseNothing();
        }
    }

    /// <summary>
    /// Protobuf-able surrogate for a Maybe.
    /// </summary>
    [ProtoContract]
    public class MaybeSurrogate<T>
    {
        /// <summary>
        /// Kept separate from Value so that Just of a default value round-trips. Protobuf-net does
        /// not write default field values, so Value alone could not tell Just(0) from Nothing.
        /// </summary>
        [ProtoMember(1)] public bool HasValue;
        [ProtoMember(2)] public T Value;

        public MaybeSurrogate()
        {
        }

        public static implicit operator Maybe<T>(MaybeSurrogate<T> sur)
        {
            // Value is read only when HasValue is set.
            return sur.HasValue ? Maybe<T>.Just(sur.Value) : Maybe<T>.Nothing;
        }

        public static implicit operator MaybeSurrogate<T>(Maybe<T> maybe)
        {
            // Nothing is written as HasValue false with Value left at its default.
            return maybe.HasValue
                       ? new MaybeSurrogate<T> {HasValue = true, Value = maybe.Value}
                       : new MaybeSurrogate<T>();
        }
    }

    /// <summary>
    /// A mouse down event
    /// </summary>
    public sealed class MouseDownEvent : ISceneEvent
    {
        /// <summary>
        /// Which button is pressed
        /// </summary>
        public readonly MouseButton Button;
        /// <summary>
        /// Where the mouse is
        /// </summary>
        public readonly Vector2 Position;

        /// <summary>
        /// Create a mouse down event
        /// </summary>
        public MouseDownEvent(MouseButton button, Vector2 position)
        {
            Button = button;
            Position = position;
        }

        /// <summary>
        /// @ISceneEvent
        /// </summary>
        public ISceneEvent TransformedToLocalSpace(ref Matrix4 transform)
        {
            // Returns a new event in local space; the original stays in the parent's space.
            return new MouseDownEvent(Button, transform.Transform(Position));
        }
    }

    /// <summary>
    /// A mouse motion event
    /// </summary>
    public sealed class MouseMotionEvent : ISceneEvent
    {
        /// <summary>
        /// The mouse position
        /// </summary>
        public readonly Vector2 Position;
        /// <summary>
        /// The mouse motion
        /// </summary>
        public readonly Vector2 Motion;

        /// <summary>
        /// Create a mouse motion event
        /// </summary>
        public MouseMotionEvent(Vector2 position, Vector2 motion)
        {
            Position = position;
            Motion = motion;
        }

        /// <summary>
        /// @ISceneEvent
        /// </summary>
        public ISceneEvent TransformedToLocalSpace(ref Matrix4 transform)
        {
            // Motion is a displacement, so it goes through TransformVector rather than the point
            // Transform used for Position.
            return new MouseMotionEvent(transform.Transform(Position), transform.TransformVector(Motion));
        }
    }

    /// <summary>
    /// mouse up event
    /// </summary>
    public sealed class MouseUpEvent : ISceneEvent
    {
        /// <summary>
        /// Which button is up
        /// </summary>
        public readonly MouseButton Button;
        /// <summary>
        /// the position of the mouse
        /// </summary>
        public readonly Vector2 Position;

        /// <summary>
        /// Create a mouse up event
        /// </summary>
        public MouseUpEvent(MouseButton button, Vector2 position)
        {
            Button = button;
            Position = position;
        }

        /// <summary>
        /// @ISceneEvent
        /// </summary>
        /// <returns></returns>
        public ISceneEvent TransformedToLocalSpace(ref Matrix4 transform)
        {
            return new MouseUpEvent(Button, transform.Transform(Position));
        }
    }

    /// <summary>
    /// It's nothing.
    /// </summary>
    public struct Nothing
    {
        /// <summary>
        /// The value.
        /// </summary>
        public static readonly Nothing Value;
    }

}
