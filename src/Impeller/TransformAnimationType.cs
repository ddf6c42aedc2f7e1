namespace Impeller
{
    /// <summary>
    /// Stores how to specify, for an animation of a given type, a transform to use on
    /// the final animation result.
    /// </summary>
    /// <typeparam name="TAnim">The type of the animation.</typeparam>
    public class TransformAnimationType<TAnim> : IAnimatableType<TAnim>
    {
        readonly IAnimatableType<TAnim> AnimType;
        readonly ITransform<TAnim> Transform;

        public TransformAnimationType(IAnimatableType<TAnim> animType, ITransform<TAnim> transform)
        {
            AnimType = animType;
            Transform = transform;
        }

        public IAnimatable<TAnim> Create(object args)
        {
            // The args passed here are not forwarded; the inner animation type is always created
            // with null.
            return new TransformAnimation<TAnim>(AnimType.Create(null), Transform);
        }
    }

    /// <summary>
    /// Stores how to specify, for an animation of a given type, a transform to use on
    /// the final animation result.
    /// </summary>
    /// <typeparam name="TAnim">The type of the animation.</typeparam>
    /// <typeparam name="TTrans">The type of transform to use.</typeparam>
    public class TransformAnimationType<TAnim, TTrans> : IAnimatableType<TAnim>
        where TTrans : ITransform<TAnim>
    {
        readonly IAnimatableType<TAnim> AnimType;
        readonly IAnimatableType<TTrans> TransType;
        readonly bool useTransTimeExlusively;

        /// <summary>
        /// useTransTimeExlusively is passed unchanged to each TransformAnimation created.
        /// </summary>
        public TransformAnimationType(IAnimatableType<TAnim> animType, IAnimatableType<TTrans> transform, bool useTransTimeExlusively = false)
        {
            AnimType = animType;
            TransType = transform;
            this.useTransTimeExlusively = useTransTimeExlusively;
        }

        public IAnimatable<TAnim> Create(object args)
        {
            // Both inner types get null args, and every call builds a new TransformAnimation
            // around freshly created inner animations.
            return new TransformAnimation<TAnim, TTrans>(AnimType.Create(null), TransType.Create(null), useTransTimeExlusively);
        }
    }
}
