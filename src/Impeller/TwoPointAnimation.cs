using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// Provides an animation between two points, for types that implement ILerpable.
    /// </summary>
    /// <typeparam name="TTrans">The type of point to provide the animation for.</typeparam>
    public class TwoPointAnimation<TTrans> : IAnimatable<TTrans>, IAnimatableType<TTrans>
        where TTrans : ILerpable<TTrans>
    {
        readonly TTrans startPos, endPos;
        readonly float travelTime;
        readonly InterpFunc interpFunc;

        public TwoPointAnimation(TTrans startPos, TTrans endPos, float travelTime,
            InterpFunc interpFunc)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.travelTime = travelTime;
            this.interpFunc = interpFunc;
        }

        public AnimationVariant Variant { get; set; }
        public IEnumerable<AnimationVariant> AllVariants
        {
            get { yield return AnimationVariant.Default; }
        }

        /// <summary>
        /// Gets the animation status.
        /// Returns done if time is less than zero or greater than or equal to the animation lenght.
        /// Returns playing otherwise.
        /// </summary>
        /// <param name="time">Time since the start of the animation, in seconds.</param>
        public AnimationStatus GetStatus(float time)
        {
            // A negative time also counts as Done, so callers cannot tell "not started" from
            // "finished" by status alone.
            return time < 0f || time >= travelTime
                ? AnimationStatus.Done
                : AnimationStatus.Playing;
        }

        /// <summary>
        /// Interpolates between the start and end position.
        /// </summary>
        /// <param name="time">Time since the start of the animation, in seconds.
        /// Values less than 0 are treated as 0, values greater than the length
        /// of the animation are treated as the length.</param>
        public TTrans GetAt(float time)
        {
            var startPos = this.startPos;
            // The fraction is clamped to 0..1, so with travelTime 2 a time of 1 gives 0.5 and a
            // time of 5 gives 1. A travelTime of zero gives a fraction that is infinite or NaN
            // before the clamp.
            return startPos.Lerp(endPos, Utility.Clamp(0f, 1f, time / travelTime), interpFunc);
        }

        /// <summary>
        /// Gets a new instance of the animation.
        /// </summary>
        /// <param name="args">Ignored.</param>
        public IAnimatable<TTrans> Create(object args)
        {
            // The animation holds only readonly state, so the same instance is returned instead of
            // a copy.
            return this;
        }
    }
}
