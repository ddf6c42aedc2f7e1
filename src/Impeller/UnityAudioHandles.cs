/*
 * Routes music through the shared game music source and one-shot sound effects through the shared
 * effect source. Every music handle drives that same source, so Play or PlayFrom on one handle
 * swaps in its clip and replaces whatever another handle was playing. A flag records whether
 * playback time has moved off zero, to tell a freshly started track from one back at zero.
 */
using UnityEngine;
using IroncladWar;

namespace Impeller
{
    public class UnityMusicHandle : IMusicHandle
    {
        readonly AudioClip audioClip;
        bool timePastZero;
        
        public UnityMusicHandle(AudioClip audioClip)
        {
            this.audioClip = audioClip;
        }

        public bool IsPlaying
        {
            get
            {
                // Time zero is ambiguous: just started or returned to zero. Before any nonzero
                // time is seen this reports true; once time has advanced, a later zero reports
                // false. The flag only updates when this getter is read.
                if (IW_GameGlobal.MusicSource.time == 0f)
                    return !timePastZero;

                timePastZero = true;
                return true;
            }
        }
        public float Volume
        {
            get { return IW_GameGlobal.MusicSource.volume; }
            set { IW_GameGlobal.MusicSource.volume = value; }
        }

        public void Play()
        {
            // Clearing the flag makes IsPlaying report true until the source's time first
            // advances.
            timePastZero = false;
            IW_GameGlobal.MusicSource.clip = audioClip;
            IW_GameGlobal.MusicSource.time = 0f;
            IW_GameGlobal.MusicSource.Play();
        }
        public void PlayFrom(double secondsFromStart)
        {
            timePastZero = false;
            IW_GameGlobal.MusicSource.clip = audioClip;
            IW_GameGlobal.MusicSource.time = (float)secondsFromStart;
            IW_GameGlobal.MusicSource.Play();
        }
        public void Pause()
        {
            IW_GameGlobal.MusicSource.Pause();
        }
        public void Rewind()
        {
            timePastZero = false;
            IW_GameGlobal.MusicSource.Stop();
            IW_GameGlobal.MusicSource.time = 0f;
        }
        public void Stop()
        {
            IW_GameGlobal.MusicSource.Stop();
        }
    }

    public class UnitySoundHandle : ISoundHandle
    {
        public readonly AudioClip AudioClip;
        public readonly float BaseVolume;

        public UnitySoundHandle(AudioClip audioClip, float baseVolume)
        {
            AudioClip = audioClip;
            BaseVolume = baseVolume;
        }

        /// <summary>
        /// The position is ignored; the clip plays unpositioned at BaseVolume.
        /// </summary>
        public void Play(Vector3 pos = default(Vector3))
        {
            IW_GameGlobal.SoundEffectSource.PlayOneShot(AudioClip, BaseVolume);
        }
    }
}
