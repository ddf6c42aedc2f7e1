/*
 * Plays queued items in order: callbacks run as soon as they reach the front, and each animation
 * is timed from the moment it first reaches the front during a GetAt call. Sampling drives the
 * queue, so GetAt both advances it and returns the current value, while GetStatus only reports.
 * After the queue empties, the last animation keeps being sampled, or defaultValue is returned if
 * none ever started.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Impeller
{
    public class AnimationQueue<TAnim> : IAnimatable<TAnim>, IEnumerable
    {
        readonly Queue<Item> animQueue = new Queue<Item>();
        readonly TAnim defaultValue;
        /// <summary>
        /// The animation currently timed from lastStartTime; it stays set after being dequeued.
        /// </summary>
        IAnimatable<TAnim> lastAnim;
        float lastStartTime;

        public AnimationQueue(TAnim defaultValue) {
            this.defaultValue = defaultValue;
        }

        #region IAnimatable[TAnim] Members

        public AnimationVariant Variant
        {
            get {
                // Variant reads and writes go to the first queued animation item, skipping
                // callbacks.
                var firstAnim = animQueue.FirstOrNothing(it => it.Type == ItemType.Animation);
                if (!firstAnim.HasValue) { return AnimationVariant.Default; }
                return firstAnim.Value.Animation.Variant;
            }
            set {
                var firstAnim = animQueue.FirstOrNothing(it => it.Type == ItemType.Animation);
                if (firstAnim.HasValue) { firstAnim.Value.Animation.Variant = value; }
            }
        }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get
            {
                var firstAnim = animQueue.FirstOrNothing(it => it.Type == ItemType.Animation);
                if (!firstAnim.HasValue) { yield return AnimationVariant.Default; }
                else
                {
                    foreach (var variant in firstAnim.Value.Animation.AllVariants)
                    { yield return variant; }
                }
            }
        }
        #endregion

        #region IAnimatable[TAnim] Members

        public AnimationStatus GetStatus(float time)
        {
            // Anything still queued counts as Playing, including callbacks not yet run.
            if (animQueue.Count > 0) { return AnimationStatus.Playing; }
            return lastAnim == null ? AnimationStatus.Done
                : lastAnim.GetStatus(time - lastStartTime);
        }

        void RunCallbacks(float time)
        {
            while (animQueue.Count > 0 && animQueue.Peek().Type ==
                   ItemType.Callback) { animQueue.Dequeue().Callback(); }
            // Compared by reference, so the same instance queued twice in a row keeps its earlier
            // start time.
            if (animQueue.Count > 0 && lastAnim != animQueue.Peek().Animation)
            {
                lastAnim = animQueue.Peek().Animation;
                lastStartTime = time;
            }
        }

        public TAnim GetAt(float time)
        {
            if (animQueue.Count > 0)
            {
                RunCallbacks(time);
                // At most one animation finishes per call: an animation started at 2 that ends at
                // local time 1 is dequeued by a call at 3.2, and the next one starts with
                // lastStartTime 3.2.
                if (animQueue.Count > 0 &&
                    animQueue.Peek().Animation.GetStatus(time - lastStartTime)
                    != AnimationStatus.Playing)
                {
                    animQueue.Dequeue();
                    RunCallbacks(time);
                }
            }
            return lastAnim == null ? defaultValue : lastAnim.GetAt(time - lastStartTime);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return animQueue.GetEnumerator();
        }

        private enum ItemType : byte { Empty = 0, Animation = 1, Callback = 2 }
        /// <summary>
        /// Type says which of Animation or Callback was set; the other stays null.
        /// </summary>
        private class Item
        {
            public readonly IAnimatable<TAnim> Animation;
            public readonly System.Action Callback;
            public readonly ItemType Type;

            public Item(IAnimatable<TAnim> anim)
            {
                Type = ItemType.Animation;
                Animation = anim;
            }

            public Item(System.Action callback)
            {
                Type = ItemType.Callback;
                Callback = callback;
            }
        }

        #endregion
    }
}
