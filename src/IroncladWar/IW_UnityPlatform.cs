namespace IroncladWar
{
    using System.IO;
    using Impeller;
    using UnityEngine;

    public class IW_UnityPlatform : IPlatform
    {
        public IW_UnityPlatform() 
        {
        }

        /// <inheritdoc />
        public string ExternalSavePath
        {
            // Unity's per-user writable folder; what it resolves to depends on the platform.
            get
            {
                return Application.persistentDataPath;
            }
        }
       
        /// <summary>
        /// Gets or sets the sound effect volume of the game, which should be a value between zero and one,
        /// inclusive, with one being full volume.
        /// </summary>
        public float SoundVolume
        {
            get
            {
                // Reads the shared Unity source directly, so this fails if used before
                // IW_UnityBehavior.Start has assigned it.
                return IW_GameGlobal.SoundEffectSource.volume;
            }

            set
            {
                // Unity clamps AudioSource volume to the range zero to one, so values outside it
                // are not kept.
                IW_GameGlobal.SoundEffectSource.volume = value;
            }
        }

        /// <summary>
        /// Gets or sets the music volume of the game, which should be a value between zero and one,
        /// inclusive, with one being full volume.
        /// </summary>
        public float MusicVolume
        {
            get
            {
                return IW_GameGlobal.MusicSource.volume;
            }

            set
            {
                IW_GameGlobal.MusicSource.volume = value;
            }
        }

        /// <summary>
        /// Gets or sets the voice volume of the game, which should be a value between zero and one,
        /// inclusive, with one being full volume.
        /// </summary>
        public float VoiceVolume
        {
            // Stored only here; nothing shown applies it to an audio source.
            get;
            set;
        }

        /// <summary>
        /// Loads a sound from the given path within the game's resource folder.
        /// </summary>
        /// <remarks>
        /// Before calling this, the caller <b>must</b> ensure that the sounds they wish to load are
        ///	included in cacheSounds.txt. See that file manually for more information.
        /// </remarks>
        /// <param name="path">The path of the sound to load.</param>
        /// <param name="baseVolume">The "base" volume of this sound. See <see cref="UnitySoundHandle.BaseVolume"/>.</param>
        /// <returns>A sound handle for that sound.</returns>
        public ISoundHandle LoadSound(string path, float baseVolume = 1.0f)
        {
            // Any exception while loading turns into a null handle, so callers must check for
            // null.
            try
            {
                // Resources.Load takes paths without an extension, so "sfx/hit.wav" becomes
                // "sfx/hit"; a missing clip gives a null AudioClip rather than an exception.
                return new UnitySoundHandle(Resources.Load<AudioClip>(Path.ChangeExtension(path, null)), baseVolume);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads a music track from the given path within the game's resource folder.
        /// </summary>
        /// <remarks>
        /// Before calling this, the caller <b>must</b> ensure that the music tracks they wish to
        /// load are included in cacheMusic.txt. See that file manually for more information.
        /// </remarks>
        /// <param name="path">The path of the music track to load.</param>
        /// <returns>A music handle for that track.</returns>
        public IMusicHandle LoadMusic(string path)
        {
            // Unlike LoadSound, exceptions are not caught here.
            return new UnityMusicHandle(Resources.Load<AudioClip>(Path.ChangeExtension(path, null)));
        }

        public long CreateRandomID()
        {
            // The int overload excludes the maximum, so the result is 0 to 9999998; separate calls
            // can return the same value.
            return Random.Range(0, 9999999);
        }
    }
}
