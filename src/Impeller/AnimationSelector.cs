/*
 * Chooses among per-variant sprite animations and times the chosen one from when it was selected.
 * The clock starts at the first GetAt, and selecting a variant restarts it at the last sampled
 * time.
 */
using System.Collections.Generic;

namespace Impeller
{
    public class AnimationSelector : IAnimatable<Sprite>
    {
        private float lastUpdateTime;
        private float startTime;
        private AnimationVariant variant;
        private readonly SortedList<AnimationVariant, IAnimatable<Sprite>> variants =
            new SortedList<AnimationVariant, IAnimatable<Sprite>>();

        #region IAnimatable[Sprite] Members

        public AnimationVariant Variant
        {
            get { return variant; } 
            // Unknown variants are ignored, leaving the current one playing.
            set {
                if (variants.ContainsKey(value)) {
                    variant = value;
                    startTime = lastUpdateTime;
                }
            }
        }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get { return variants.Keys; }
        }

        public Maybe<IAnimatable<Sprite>> Get(AnimationVariant variant)
        {
            IAnimatable<Sprite> anim;
            if (variants.TryGetValue(variant, out anim)) { return anim.ToMaybe(); }
            return Maybe.Nothing;
        }

        public AnimationStatus GetStatus(float time)
        {
            IAnimatable<Sprite> sprite;
            // The Default variant reports Unknown even when it has an animation.
            if (Variant != AnimationVariant.Default && variants.TryGetValue(Variant, out sprite))
            { return sprite.GetStatus(time - startTime); }
            return AnimationStatus.Unknown;
        }

        public Sprite GetAt(float time)
        {
            // A zero startTime is taken as not yet started, so the first sample becomes time 0 for
            // the animation.
            if (startTime == 0) { startTime = time; }
            lastUpdateTime = time;
            time = (time - startTime);
            IAnimatable<Sprite> sprite;
            if (variants.TryGetValue(Variant, out sprite)) { return sprite.GetAt(time); }
            // Reached only while Variant is Default, since the setter accepts only stored keys;
            // the SortedList indexer throws KeyNotFoundException if Default has no entry.
            return variants[AnimationVariant.Default].GetAt(time);
        }
        #endregion
    }
}
