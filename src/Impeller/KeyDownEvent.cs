namespace Impeller
{
    /// <summary>
    /// A key down event
    /// </summary>
    public sealed class KeyDownEvent : ISceneEvent
    {
        /// <summary>
        /// The key being pressed
        /// </summary>
        public readonly Key Key;

        /// <summary>
        /// Create a key down event
        /// </summary>
        public KeyDownEvent(Key key)
        {
            Key = key;
        }

        /// <summary>
        /// @ISceneEvent
        /// </summary>
        public ISceneEvent TransformedToLocalSpace(ref Matrix4 transform)
        {
            // Key events carry no position, so no transform applies and the same instance is
            // returned.
            return this;
        }
    }
}
