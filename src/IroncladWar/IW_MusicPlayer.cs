using System;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// Manage the state of a looping music channel. All the public methods are threadsafe on the
	/// understanding that the underlying audio engine won't do something awful if, for instance,
	/// we ask it to Play the same song twice at the same time.
	/// </summary>
	public sealed class IW_MusicPlayer
	{
		float volume;
		DateTime currentSongStartTime;

		public IW_MusicPlayer()
		{
			MasterVolume = 1.0f;
			CurrentSong = new NullMusicHandle();
			currentSongStartTime = DateTime.Now;
			FadeVelocity = 0.0f;
		}

		/// <summary>
		/// Debugging or volume control
		/// </summary>
		public float MasterVolume { get; set; }
		public float Volume {
			get { return volume; }
			set {
				volume = value;
				// The platform volume is MasterVolume times Volume, so 0.5 and 0.8 give 0.4.
				Global.Platform.MusicVolume = MasterVolume * value;
			}
		}

		public IMusicHandle CurrentSong { get; private set; }

		public float FadeVelocity { get; private set; }

		public double CurrentSongElapsedTime
		{
			// Elapsed time is measured on the wall clock from the start or seek point, not read
			// from the audio engine.
			get { return (DateTime.Now - IW_GameGlobal.MusicPlayer.currentSongStartTime).TotalSeconds; }
		}

		public void Update(double elapsedSeconds)
		{
			// Volume moves by velocity times elapsed time, clamped to [0, 1]; a 1-second fade has
			// velocity ±1 per second.
			Volume = Utility.Clamp(0f, 1f, this.volume + (float)elapsedSeconds * FadeVelocity);
		}

		public void BeginFadingOut(float durationOfFade)
		{
			FadeVelocity = -1.0f / durationOfFade;
		}

		public void BeginFadingIn(float durationOfFade)
		{
			FadeVelocity = 1.0f / durationOfFade;
		}

		public void SetVolume(float volume)
		{
			Volume = volume;
			FadeVelocity = 0.0f;
		}

		public void Play(IMusicHandle song)
		{
			this.CurrentSong = song;
			currentSongStartTime = DateTime.Now;
			CurrentSong.Play();
		}

		public void PlayFrom(IMusicHandle song, double position)
		{
			this.CurrentSong = song;
			// The start time is backdated by the position so CurrentSongElapsedTime keeps counting
			// from the song's true start.
			currentSongStartTime = DateTime.Now - TimeSpan.FromSeconds(position);
			// test for seek in the hope that other platforms get it right someday
			var handle = song as UnityMusicHandle;
			if (handle != null) {
				handle.PlayFrom(position);
			} else {
				song.Play();
			}
		}

		public void RewindSong()
		{
			currentSongStartTime = DateTime.Now;
			var handle = CurrentSong as UnityMusicHandle;
			if (handle != null) {
				handle.Rewind();
				handle.Play();
			}
		}
	}
}
