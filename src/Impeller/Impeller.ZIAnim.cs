/*
 * A runtime animation instance built from a shared ZIAnimType. It creates its own part instances
 * and tracks the active playback variant along with that variant's time range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Impeller {

public class ZIAnim {

	private readonly ZIAnimType settings;
	private readonly AnimRef<IAnimationPart>[] Parts;

	public ZIAnim(ZIAnimType settings) {
		this.settings = settings;
		Parts = new AnimRef<IAnimationPart>[settings.Parts.Length];
		for(int i = 0; i < settings.Parts.Length; i++) {
			// Each part keeps the Parent of its definition but gets a newly created part instance.
			Parts[i] = new AnimRef<IAnimationPart>(settings.Parts[i].Parent, settings.Parts[i].AnimationPart.Create(null));
		}

		Variant = AnimationVariant.Default;
		IsLooping = false;
		Direction = AnimationDirection.Forward;
	}

	public bool IsLooping { get; set; }
	public AnimationDirection Direction { get; set; }
	
	private float lastTime = 0f;
	private float lastStartTime = 0f;
	private AnimationVariant currentVariant = AnimationVariant.Default;
	private TimeRange currentRange = TimeRange.Default;
	public AnimationVariant Variant {
		get { return currentVariant; }
		// A variant missing from Playbacks is ignored silently. A known one restarts timing from
		// lastTime and resets looping and direction.
		set {
			TimeRange playback;
			if (settings.Playbacks.TryGetValue(value, out playback)) {
				currentVariant = value;
				lastStartTime = this.lastTime;
				currentRange = playback;
				IsLooping = false;
				Direction = AnimationDirection.Forward;
			}
		}
	}

	public IEnumerable<AnimationVariant> AllVariants { get { return settings.Playbacks.Keys; } }

	public AnimationStatus GetStatus(float time) {
		// With Begin 2, End 5 and lastStartTime 0, a time of 3 gives t 5, which is Done.
		var t = time - this.lastStartTime + currentRange.Begin;
		return t >= currentRange.End ? AnimationStatus.Done : AnimationStatus.Playing;
	}

	/// <summary>
	/// Builds from the type again, so the variant, looping and direction of this instance are not
	/// carried over.
	/// </summary>
	public ZIAnim Clone() {
		return new ZIAnim(settings);
	}
}
}
