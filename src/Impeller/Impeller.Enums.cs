namespace Impeller
{
    public enum Direction
    {
        None,
        Left,
        Right,
        Up,
        UpLeft,
        UpRight,
        Down,
        DownLeft,
        DownRight
    }

    public enum LeftOrRight
    {
        Left,
        Right
    }

    public enum FirstOrLast
    {
        First,
        Last
    }

    public enum PixFormat
    {
        OneByte,
        RGB,
        BGR,
        RGBA,
        ARGB,
        BGRA,
        ABGR
    }

    public enum Key
    {
    }

    public enum MouseButton
    {
    }

    /// <summary>
    /// Where Rectangle.MoveTo puts a rectangle against another: at most one vertical and one
    /// horizontal side; the POS flags put it inside that side instead of outside; INNER_BORDER
    /// drops the vertical padding and OUTER_BORDER the horizontal one.
    /// </summary>
    [System.Flags]
    public enum RectRegion
    {
        TOP = 1,
        BOTTOM = 2,
        TOP_MASK = TOP | BOTTOM,
        BOTTOM_MASK = TOP | BOTTOM,
        LEFT = 4,
        RIGHT = 8,
        LEFT_MASK = LEFT | RIGHT,
        RIGHT_MASK = LEFT | RIGHT,
        TOP_POS_MASK = 16,
        LEFT_POS_MASK = 32,
        INNER_BORDER = 64,
        INNER_BORDER_MASK = INNER_BORDER,
        OUTER_BORDER = 128,
        OUTER_BORDER_MASK = OUTER_BORDER
    }

    /// <summary>
    /// A solid in 3D space.
    /// </summary>
    public interface I3DObject
    {
    }

    /// <summary>
    /// An input or timing event passed down the scene.
    /// </summary>
    public interface ISceneEvent
    {
        /// <summary>
        /// The same event as seen in the space that the transform leads into.
        /// </summary>
        ISceneEvent TransformedToLocalSpace(ref Matrix4 transform);
    }
}
