using System.Linq;
using System.Collections.Generic;

namespace Impeller
{
    /// <summary>
    /// Stacks several animations, applying the transform of each animation to the last.
    /// </summary>
    /// <typeparam name="TTrans">The type of transform to return.</typeparam>
    public class TransformAnimationStack<TTrans> : IAnimatable<TTrans>
        where TTrans : ITransform<TTrans>
    {
        readonly IAnimatable<TTrans>[] transforms;

        public TransformAnimationStack(params IAnimatable<TTrans>[] transforms)
        {
            this.transforms = transforms;
        }


        public AnimationVariant Variant
        {
            get
            {
                // The first animation's variant stands for the whole stack, since the setter gives
                // every animation the same value; an empty stack reports Default.
                return transforms.Length > 0
                    ? transforms[0].Variant
                    : AnimationVariant.Default;
            }
            set
            {
                // On an empty stack this sets nothing, so a later read still returns Default.
                transforms.ForEach(anim => anim.Variant = value);
            }
        }
        public IEnumerable<AnimationVariant> AllVariants
        {
            get
            {
                return transforms.SelectMany(anim => anim.AllVariants);
            }
        }

        /// <summary>
        /// Gets the animation status. Returns playing if any animations are playing.
        /// Returns unknown otherwise.
        /// </summary>
        /// <param name="time">Time since the start of the animation, in seconds.</param>
        public AnimationStatus GetStatus(float time)
        {
            // Each animation is asked at the same time value; a stack whose animations are all
            // finished reports Unknown rather than Done.
            return transforms.Any(trans => trans.GetStatus(time) == AnimationStatus.Playing)
                ? AnimationStatus.Playing
                : AnimationStatus.Unknown;
        }

        /// <summary>
        /// Returns the result of applying the transforms of each animation, in order.
        /// </summary>
        /// <param name="time">Time since the start of the animation, in seconds.</param>
        public TTrans GetAt(float time)
        {
            // An empty stack yields the default transform, which is null for reference types.
            if(transforms.Length == 0)
                return default(TTrans);

            var trans = transforms[0].GetAt(time);
            // Each later result is applied onto the accumulated one, so order matters: with three
            // animations the result is (r0 transformed by r1) transformed by r2.
            for(int i = 1; i < transforms.Length; i++)
                trans = trans.Transform(transforms[i].GetAt(time));

            return trans;
        }
    }
}
