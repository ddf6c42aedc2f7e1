/*
 * Immutable pair of a parent index, held in a Maybe, and an animation part.
 */
namespace Impeller
{
    public struct AnimRef<T>
    {
        public readonly Maybe<int> Parent;

        public readonly T AnimationPart;

        public AnimRef(Maybe<int> parent, T animPart)
        {
            Parent = parent;
            AnimationPart = animPart;
        }
    }
}
