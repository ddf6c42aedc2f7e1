/*
 * An AnimationGroupType is filled with timed events, each a sprite animation type or a callback,
 * and Create turns it into an AnimationGroup holding its own live animation instances. The group
 * reports Playing while any of its events still counts as active, measuring each event's time from
 * that event's start offset.
 */
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    /// <summary>
    /// Generic over the callback arguments so that we can launch callbacks that may modify the
    /// GUI (like sounds) from this component instead of from build queue builders.
    /// The same applies for TAnim.
    /// </summary>
    public class AnimationGroup<TAnim, TArgs> : IAnimatable<TAnim>
                   where TAnim : class
    {
        private readonly TArgs CallbackArgs;
        private readonly List<Event> Events = new List<Event>();

        public AnimationGroup(AnimationGroupType<TArgs> type, TArgs callbackArgs)
        {
            // The list is copied first because the loop below overwrites entries with fresh
            // instances; writing into the type's own list would replace its templates for every
            // later Create.
            Events = new List<Event>(type.Events);
            for (int i = 0; i < Events.Count; ++i)
            { Events[i] = Instantiate(Events[i]); }
            CallbackArgs = callbackArgs;
        }

        #region IAnimatable[TAnim] Members

        public AnimationVariant Variant
        {
            get { return AnimationVariant.Default; }
            set { }
        }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get { yield return AnimationVariant.Default; }
        }

        /// <summary>
        /// Callbacks pass through unchanged; any other state is treated as an animation type and
        /// created with null args.
        /// </summary>
        private static Event Instantiate(Event evt)
        {
            if (evt.State is System.Action<TArgs>) { return evt; }
            var animation = (evt.State as IAnimatableType<TAnim>).Create(null);
            var ret = new Event(evt.Time, animation);
            return ret;
        }

        /// <summary>
        /// Each animation is queried at its local time, so an event at offset 0.5 queried at 2 is
        /// asked about 1.5; a callback event alone is enough to report Playing.
        /// </summary>
        public AnimationStatus GetStatus(float time)
        {
            var minutComplete = Events.Any(evt => {
                return (evt.State is System.Action<TArgs>) || ((evt.State as IAnimatable<TAnim>).GetStatus(time - evt.Time) == AnimationStatus.Playing);
            });
            return !minutComplete ? AnimationStatus.Done : AnimationStatus.Playing;
        }

        public TAnim GetAt(float time)
        {
            return null;
        }

        #endregion
    }
    /// <summary>
    /// Collects events in insertion order; together with the Add overloads, implementing
    /// IEnumerable lets it be filled with collection initializer syntax.
    /// </summary>
    public class AnimationGroupType<TArgs> : IAnimatableType<Sprite>, System.Collections.IEnumerable
    {
        public readonly List<Event> Events = new List<Event>();

        public void Add(float startTimeOffset, IAnimatableType<Sprite> anim)
        {
            Events.Add(new Event(startTimeOffset, anim));
        }

        public void Add(float startTimeOffset, System.Action<TArgs> callback)
        {
            Events.Add(new Event(startTimeOffset, callback));
        }

        #region IAnimatableType Members

        /// <summary>
        /// args is cast to TArgs, so an object of another type throws InvalidCastException.
        /// </summary>
        public IAnimatable<Sprite> Create(object args)
        {
            return new AnimationGroup<Sprite, TArgs>(this, (TArgs)args);
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Events.GetEnumerator();
        }

        #endregion
    }
}
