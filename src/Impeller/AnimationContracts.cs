using System;
using System.Collections.Generic;

namespace Impeller
{
    public enum AnimationStatus
    {
        Unknown,
        Playing,
        Done
    }

    public enum AnimationDirection
    {
        Forward,
        Backward,
        ForwardThenBackward,
        BackwardThenForward
    }

    /// <summary>
    /// Something that yields a T for each moment of its playback.
    /// </summary>
    public interface IAnimatable<T>
    {
        AnimationVariant Variant { get; set; }
        IEnumerable<AnimationVariant> AllVariants { get; }
        /// <param name="time">Time since the start of the animation, in seconds.</param>
        AnimationStatus GetStatus(float time);
        T GetAt(float time);
    }

    /// <summary>
    /// A template that creates animations.
    /// </summary>
    public interface IAnimatableType<T>
    {
        IAnimatable<T> Create(object args = null);
    }

    public interface ILerpable<T>
    {
        T Lerp(T after, float blend, InterpFunc interpFunc);
    }

    public interface ITransform<T>
    {
        /// <summary>
        /// Applies this transform to other.
        /// </summary>
        T Transform(T other);
    }

    /// <summary>
    /// An animation whose every frame goes through a fixed transform.
    /// </summary>
    public class TransformAnimation<TAnim> : IAnimatable<TAnim>
    {
        readonly IAnimatable<TAnim> anim;
        readonly ITransform<TAnim> transform;

        public TransformAnimation(IAnimatable<TAnim> anim, ITransform<TAnim> transform)
        {
            this.anim = anim;
            this.transform = transform;
        }

        public AnimationVariant Variant
        {
            get { return anim.Variant; }
            set { anim.Variant = value; }
        }

        public IEnumerable<AnimationVariant> AllVariants { get { return anim.AllVariants; } }

        public AnimationStatus GetStatus(float time)
        {
            return anim.GetStatus(time);
        }

        public TAnim GetAt(float time)
        {
            return transform.Transform(anim.GetAt(time));
        }
    }

    /// <summary>
    /// An animation whose frames go through the transform that a second animation yields at the
    /// same time.
    /// </summary>
    public class TransformAnimation<TAnim, TTrans> : IAnimatable<TAnim>
        where TTrans : ITransform<TAnim>
    {
        readonly IAnimatable<TAnim> anim;
        readonly IAnimatable<TTrans> trans;
        readonly bool useTransTimeExclusively;

        /// <param name="useTransTimeExclusively">The status follows the transform animation alone.</param>
        public TransformAnimation(IAnimatable<TAnim> anim, IAnimatable<TTrans> trans, bool useTransTimeExclusively)
        {
            this.anim = anim;
            this.trans = trans;
            this.useTransTimeExclusively = useTransTimeExclusively;
        }

        public AnimationVariant Variant
        {
            get { return anim.Variant; }
            set { anim.Variant = value; }
        }

        public IEnumerable<AnimationVariant> AllVariants { get { return anim.AllVariants; } }

        /// <summary>
        /// Otherwise Playing while either plays, Done when both are done, Unknown else.
        /// </summary>
        public AnimationStatus GetStatus(float time)
        {
            var t = trans.GetStatus(time);
            if (useTransTimeExclusively)
                return t;
            var a = anim.GetStatus(time);
            return a == t ? a : a == AnimationStatus.Playing || t == AnimationStatus.Playing ? AnimationStatus.Playing : AnimationStatus.Unknown;
        }

        public TAnim GetAt(float time)
        {
            return trans.GetAt(time).Transform(anim.GetAt(time));
        }
    }

    /// <summary>
    /// A value that changes over time.
    /// </summary>
    public interface IPropertyTimeline<T>
    {
        T GetAt(float time);
    }

    public sealed class Timeline<T>
    {
    }

    /// <summary>
    /// The span of time, in seconds, that one variant of a ZIAnim plays.
    /// </summary>
    public struct TimeRange
    {
        public static readonly TimeRange Default;

        public float Begin;
        public float End;
    }

    /// <summary>
    /// An effect played between two program states.
    /// </summary>
    public interface ITransition
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        float Duration { get; }
    }

    public interface IAnimationPart
    {
    }

    public interface IAnimationPartType
    {
        IAnimationPart Create(object args);
    }

    /// <summary>
    /// A named attachment point of a unit; the name is that of the child transform.
    /// </summary>
    public sealed class HotspotID : IComparable<HotspotID>
    {
        public static readonly HotspotID Base = new HotspotID("Base");
        public static readonly HotspotID Primary = new HotspotID("Primary");
        public static readonly HotspotID Secondary = new HotspotID("Secondary");

        public HotspotID(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Orders by name, for sorted collections.
        /// </summary>
        public int CompareTo(HotspotID other)
        {
            return string.CompareOrdinal(Name, other.Name);
        }
    }

    public sealed class Scene
    {
    }

    public class Sprite
    {
    }
}
