namespace Impeller
{
    /// <summary>
    /// A null music handle.
    /// </summary>
    public sealed class NullMusicHandle : IMusicHandle
    {
        /// <summary>
        /// The singleton instance.
        /// </summary>
        public static readonly IMusicHandle Null = new NullMusicHandle();

        /// <summary>
        /// Create a null impl
        /// </summary>
        public NullMusicHandle()
        {
        }

        /// <summary>
        /// @IMusicHandle
        /// </summary>
        public bool IsPlaying
        {
            // Nothing ever plays, so this stays false even after Play. The handle holds no state,
            // so the shared Null instance serves all callers.
            get { return false; }
        }

        /// <summary>
        /// @IMusicHandle
        /// </summary>
        public float Volume
        {
            // Always reads 1 whatever was assigned.
            get { return 1; }
            set { }
        }

        /// <summary>
        /// @IMusicHandle
        /// </summary>
        public void Play()
        {
        }

        /// <summary>
        /// @IMusicHandle
        /// </summary>
        public void Pause()
        {
        }

        /// <summary>
        /// @IMusicHandle
        /// </summary>
        public void Stop()
        {
        }
    }
}
