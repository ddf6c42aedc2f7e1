namespace Impeller
{
    /// <summary>
    /// The services of the machine the game runs on (IW_UnityPlatform).
    /// </summary>
    public interface IPlatform
    {
        /// <summary>
        /// A writable folder for saves and settings.
        /// </summary>
        string ExternalSavePath { get; }
        float SoundVolume { get; set; }
        float MusicVolume { get; set; }
        float VoiceVolume { get; set; }
        ISoundHandle LoadSound(string path, float volume = 1.0f);
        IMusicHandle LoadMusic(string path);
        long CreateRandomID();
    }

    /// <summary>
    /// Holds the platform, set once at start-up.
    /// </summary>
    public static class Global
    {
        public static IPlatform Platform { get; set; }
    }

    public interface ISoundHandle
    {
        void Play(Vector3 pos = default(Vector3));
    }

    public interface IMusicHandle
    {
        bool IsPlaying { get; }
        float Volume { get; set; }
        void Play();
        void Pause();
        void Stop();
    }

    public static class SoundHandle
    {
        /// <summary>
        /// A sound that plays nothing, for things that have no sound.
        /// </summary>
        public static readonly ISoundHandle Empty = new EmptySoundHandle();

        private sealed class EmptySoundHandle : ISoundHandle
        {
            public void Play(Vector3 pos = default(Vector3))
            {
            }
        }
    }
}
