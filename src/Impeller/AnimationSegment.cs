/*
 * Restricts an animation to a time window: samples are shifted by StartTime, and completion
 * depends only on the clock, not on the wrapped animation's own status.
 */
using System.Collections.Generic;

namespace Impeller
{
    public sealed class AnimationSegment<TAnim> : IAnimatable<TAnim>
    {
        readonly IAnimatable<TAnim> Animation;
        readonly float StartTime;
        readonly float Duration;

        public AnimationSegment(IAnimatable<TAnim> anim, float startTime, float duration)
        {
            Animation = anim;
            StartTime = startTime;
            Duration = duration;
        }
        #region IAnimatable[TAnim] Members

        public AnimationVariant Variant
        {
            get { return Animation.Variant; }
            set { Animation.Variant = value; }
        }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get { return Animation.AllVariants; }
        }

        /// <summary>
        /// With StartTime 1 and Duration 2 this is Done from time 3 on; any earlier time, including
        /// before 1, is Playing.
        /// </summary>
        public AnimationStatus GetStatus(float time)
        {
            return time >= (Duration + StartTime) ? AnimationStatus.Done : AnimationStatus.Playing;
        }

        public TAnim GetAt(float time)
        {
            return Animation.GetAt(time - StartTime);
        }

        #endregion
    }
}
