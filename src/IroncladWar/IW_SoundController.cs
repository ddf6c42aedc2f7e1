/*
 * Plays one looping clip through the AudioSource given at construction, applying the current
 * Volumn each time a loop starts; StopLoop halts whatever that source is playing.
 */
using System;
using Impeller;
using ProtoBuf;
using UnityEngine;
using Random = System.Random;

namespace IroncladWar {
	public sealed class IW_SoundController
	{
		private const int ReservedSoundTrack = 0;
		private const int LoopFadeTime = 1000;	// In ms.
		
		private readonly AudioSource audioSource;
		public float Volumn = 1;
		
		public IW_SoundController (AudioSource audioSource)
		{
			this.audioSource = audioSource;
		}
		
		public void PlayLoop (ISoundHandle sound)
		{
			// Handles other than UnitySoundHandle are ignored, so any loop already playing
			// continues.
			UnitySoundHandle usSound = sound as UnitySoundHandle;
			if (usSound != null) {
				this.audioSource.volume = this.Volumn;
				this.audioSource.loop = true;
				this.audioSource.clip = usSound.AudioClip;
				this.audioSource.Play ();
			}
		}

		public void StopLoop ()
		{
			this.audioSource.Stop ();
		}
	}
}
