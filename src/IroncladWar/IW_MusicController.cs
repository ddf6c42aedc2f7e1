using System;
using System.Collections.Generic;
using Impeller;

namespace IroncladWar
{
	public sealed class IW_MusicController
	{
		public static readonly float NormalTransitionDuration = 1.0f,
		                             InterruptTransitionDuration = 0.010f;

		/// <summary>
		/// Index 0 is the active song; the entries after it are queued to play once it finishes
		/// fading out.
		/// </summary>
		private List<SongState> playlist = new List<SongState>();

		public IW_MusicController()
		{
		}
		
		private sealed class SongState
		{
			public SongState(IMusicHandle song, bool isInterrupt, bool loop)
			{
				Song = song;
				this.IsInterrupt = isInterrupt;
				this.IsLooping = loop;
			}

			public IMusicHandle Song { get; private set; }
			public double StartTime { get; private set; }
			public bool IsInterrupt { get; private set; }
			public bool IsLooping { get; private set; }
			public bool IsFadingOut { get; set; }

			private Maybe<Action> onSongEnd;
			
			public SongState GetResumeState()
			{
				// If we need to preserve state, replay what we were playing
				// when this song started and skip to where that song had been.
				// We make a copy (with MemberwiseClone) since the current state
				// needs to stay as is in order to avoid the restart logic in
				// IW_MusicController.Update
				var ret = (SongState)MemberwiseClone();
				// A resume state records how far the current song has played, so Play can seek
				// back to that point and fade in.
				ret.StartTime = IW_GameGlobal.MusicPlayer.CurrentSongElapsedTime;
				ret.IsFadingOut = false;
				return ret;
			}

			public void Play(Action onSongEnd)
			{
				// A nonzero start time means this is a resumed song, so it seeks and fades in; a
				// fresh song starts at full volume instead.
				if (StartTime > 0) {
					IW_GameGlobal.MusicPlayer.SetVolume(0);
					IW_GameGlobal.MusicPlayer.PlayFrom(Song, StartTime);
					IW_GameGlobal.MusicPlayer.BeginFadingIn(NormalTransitionDuration);
				} else {
					IW_GameGlobal.MusicPlayer.SetVolume(0);
					IW_GameGlobal.MusicPlayer.Play(Song);
					IW_GameGlobal.MusicPlayer.SetVolume(1);
				}

				this.onSongEnd = onSongEnd;
			}

			public void Update()
			{
				// Watch for the nonlooping music to finish.
				if (onSongEnd.HasValue && !Song.IsPlaying) {
					onSongEnd.Value();
					if (!IsLooping) {
						onSongEnd = Impeller.Maybe.Nothing;
					}
				}
			}

			public override string ToString()
			{
				return Song.ToString();
			}
		}

		/// <summary>
		/// Compares songs by reference.
		/// </summary>
		private static bool TheseSongsAreEquivalent(IMusicHandle song1, IMusicHandle song2)
		{
			// aren't sound files lightweight objects? as opposed to the actual sound?
			return song1 == song2;
		}

		private bool SongShouldBeQueued(IMusicHandle song)
		{
			if (playlist.Count == 0) {
				return true;
			}
			// While an interrupt plays, the song to compare against is the one queued next after
			// it.
			if (playlist[0].IsInterrupt) {
				// Don't add copies of this same song when an interrupt is playing.
				// It probably means that the interrupt decided to override OnMusicFinished
				// and fire off code which, in normal circumstances, would have just
				// queued the same song. For instance, the ambience tutorial village.
				if (playlist.Count >= 2 && TheseSongsAreEquivalent(song, playlist[1].Song)) {
					return false;
				}
			} else {
				if (TheseSongsAreEquivalent(song, playlist[0].Song)) {
					return false;
				}
			}
			return true;
		}
		
		public void Play(IMusicHandle song, bool loop = true)
		{
			Verify.Require(song != null, "attempted to play a null song");
			
			lock (this) {
				if (SongShouldBeQueued(song)) {
					if (playlist.Count > 0) {
						if (!playlist[0].IsInterrupt) {
							playlist[0].IsFadingOut = true;
						}
						
						// A new song replaces everything queued behind the active one, including
						// pending resume states.
						playlist.RemoveRange(1, playlist.Count - 1);
					}
					
					playlist.Add(new SongState(song, false, loop));
				}
			}
		}
		
		public void Interrupt(IMusicHandle interruptSong, bool resumeCurrentSongAfterwards = true)
		{
			Verify.Require(interruptSong != null, "attempted to play (as an interruption) a null song");

			lock (this) {
				if (playlist.Count > 0) {
					// An interrupt arriving during another interrupt replaces it in place, with no
					// fade and no new resume entry.
					if (playlist[0].IsInterrupt) {
						// The interrupt song is behaving like it's no interrupt song at all.
						playlist[0] = new SongState(interruptSong, true, false);
					} else {
						playlist[0].IsFadingOut = true;
						playlist.Insert(1, new SongState(interruptSong, true, false));
						if (resumeCurrentSongAfterwards) {
							// The resume entry goes after the interrupt, so the interrupted song
							// picks up where it left off.
							playlist.Insert(2, playlist[0].GetResumeState());
						}
					}
					
				} else {
					// The playlist is empty - just play something in place of the interruption
					playlist.Add(new SongState(interruptSong, false, true /*doesn't matter*/));
				}
			}
		}
		
		public void Stop()
		{
			lock (this) {
				if (playlist.Count > 0) {
					playlist[0].IsFadingOut = true;
					playlist.RemoveRange(1, playlist.Count - 1);
				}
			}
		}
		
		public void Update()
		{
			// Update the active song when we've got one
			lock (this) {
				if (playlist.Count == 0) {
					// Nothing to play
					return;
				}
				var activeSong = playlist[0];
				
				// If the player isn't on the active song (for example, after the previous entry
				// was removed), the active song is started.
				if (IW_GameGlobal.MusicPlayer.CurrentSong != activeSong.Song) {
					// This state has to play.
					activeSong.Play(OnMusicFinished);
				} else if (activeSong.IsFadingOut) {
					// An entry is only dropped once its fade-out reaches volume 0, which relies on
					// IW_MusicPlayer.Update advancing the fade.
					if (IW_GameGlobal.MusicPlayer.Volume <= 0) {
						// This song has finished fading out; we continue with the next one.
						playlist.RemoveAt(0);
					} else {
						// Still suppressing the current song
						IW_GameGlobal.MusicPlayer.BeginFadingOut(NormalTransitionDuration);
					}
				} else {
					IW_GameGlobal.MusicPlayer.BeginFadingIn(NormalTransitionDuration);
				}
			}

			lock (this) {
				if (playlist.Count > 0) {
					playlist[0].Update();
				}
			}
		}

		private void OnMusicFinished()
		{
			lock (this) {
				if (playlist.Count == 0) {
					return;
				}
				var activeSong = playlist[0];
				// Looping songs rewind in place; for non-Unity handles the rewind only resets the
				// elapsed clock.
				if (activeSong.IsLooping) {
					// Replay!
					IW_GameGlobal.MusicPlayer.RewindSong();
					IW_GameGlobal.MusicPlayer.SetVolume(1);		
				} else {
					// We've just finished some music, which ordinarily comes out to
					// an empty playlist and silence. But if there was an interruption,
					// we'll be left with that interruption's continuation.
					playlist.RemoveAt(0);
					// This re-enters Update while the lock is held; the lock is reentrant on the
					// same thread, so the next entry starts right away.
					Update();
				}
			}
		}
	}
}
