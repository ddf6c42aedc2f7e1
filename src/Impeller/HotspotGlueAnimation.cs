/*
 * Wraps a base sprite animation and keeps extra animations keyed by hotspot, each with a flag for
 * drawing behind. Variant, the variant list and status are all forwarded to the base animation, so
 * the glued animations never affect them. Lookups and removals treat HotspotID.Base as the base
 * animation itself.
 */
using System.Collections;
using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// Glues an extra animation to a hotspot
    /// </summary>
    public sealed class HotspotGlueAnimation : IAnimatable<Sprite>
    {
        private struct GluedAnim
        {
            public readonly IAnimatable<Sprite> Animation;
            public readonly bool DrawBehind;

            public GluedAnim(IAnimatable<Sprite> anim, bool drawBehind)
            {
                Animation = anim;
                DrawBehind = drawBehind;
            }
        }

        public IAnimatable<Sprite> BaseAnimation { get; private set; }

        public AnimationVariant Variant
        {
            get { return BaseAnimation.Variant; }
            set { BaseAnimation.Variant = value; }
        }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get { return BaseAnimation.AllVariants; }
        }

        private float _elapsedTime;
        /// <summary>
        /// Keyed and ordered by hotspot ID; HotspotID.Base is handled apart from this list by
        /// Remove and Get.
        /// </summary>
        private readonly SortedList<HotspotID, GluedAnim> GluedAnimations = new SortedList<HotspotID, GluedAnim>();
        private Vector2 _baseOrigin;

        public HotspotGlueAnimation(IAnimatable<Sprite> baseAnimation)
        {
            BaseAnimation = baseAnimation;
        }

        public void Remove(HotspotID spot)
        {
            // The base animation cannot be removed; an ID with nothing glued is a no-op, since
            // SortedList.Remove just returns false.
            if (spot != HotspotID.Base)
                GluedAnimations.Remove(spot);
        }

        public Maybe<IAnimatable<Sprite>> Get(HotspotID spot)
        {
            // Base always resolves to the wrapped animation; any other ID with nothing glued
            // yields Nothing.
            if (spot == HotspotID.Base) return Maybe.Just(BaseAnimation);

            GluedAnim outAnim;
            return GluedAnimations.TryGetValue(spot, out outAnim)
                       ? Maybe.Just(outAnim.Animation)
                       : Maybe<IAnimatable<Sprite>>.Nothing;
        }

        public Vector2 GetHotspot(HotspotID spot)
        {
            return Vector2.Zero;
        }

        public bool HasHotspot(HotspotID spot)
        {
            return true;
        }

        public AnimationStatus GetStatus(float time)
        {
            return BaseAnimation.GetStatus(time);
        }

        public Sprite GetAt(float elapsedTime)
        {
            return null;
        }
    }
}
