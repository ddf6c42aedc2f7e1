/*
 * A shared animation definition made of part templates and one time range per playback variant.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Impeller {

public sealed class ZIAnimType {

	public readonly AnimRef<IAnimationPartType>[] Parts;
	public readonly Dictionary<AnimationVariant, TimeRange> Playbacks;
}
}
