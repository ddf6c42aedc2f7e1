/*
 * Extension helpers that wrap animations; WithDuration limits one to a time window.
 */
using UnityEngine;

namespace Impeller
{
    public static class AnimationExtensions
    {
        public class AnimAdaptor
        {
            public readonly IAnimatable<Scene> Animation;
        }

        public static IAnimatableType<Sprite> WithTransform(
            this IAnimatableType<Sprite> anim, Vector2 trans)
        {
            return null;
        }

        /// <summary>
        /// Returns an AnimationSegment: samples are shifted by startTime, and it reports Done once
        /// time reaches startTime plus duration.
        /// </summary>
        public static IAnimatable<T>
            WithDuration<T>(this IAnimatable<T> anim, float duration, float startTime = 0)
        {
            return new AnimationSegment<T>(anim, startTime, duration);
        }
    }
}
