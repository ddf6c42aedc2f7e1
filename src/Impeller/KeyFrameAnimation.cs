using System;
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    /// <summary>
    /// Describes a keyframe-based animation.
    /// </summary>
    public class KeyFrameAnimation<TAnimation> : IAnimatable<TAnimation>
        where TAnimation : ILerpable<TAnimation>
    {
        public AnimationVariant Variant { get; set; }

        public IEnumerable<AnimationVariant> AllVariants
        {
            get { yield return AnimationVariant.Default; }
        }

        public readonly KeyFrameAnimationType<TAnimation> Settings;

        public KeyFrameAnimation(KeyFrameAnimationType<TAnimation> type)
        {
            Settings = type;
        }

        public AnimationStatus GetStatus(float time)
        {
            // int.MaxValue marks an endless run, whose end cannot be reported.
            if (Settings.RunCount == int.MaxValue) return AnimationStatus.Unknown;
            // With EndTime 2 and RunCount 3, time 5.9 is run 2 (Playing) and time 6 is run 3
            // (Done).
            return (int) (time/Settings.EndTime) < Settings.RunCount ? AnimationStatus.Playing : AnimationStatus.Done;
        }

        /// <summary>
        /// The last adjusted time, kept so each callback fires once per pass. This makes an
        /// instance stateful per playback.
        /// </summary>
        private float lastTime = 0;

        /// <summary>
        /// Adjust a raw time value according to the direction and run count settings.
        /// </summary>
        /// <returns></returns>
        private float AdjustTime(float time, out bool forward)
        {
            forward = true;

            var et = Settings.EndTime;
            // Whole runs completed: with EndTime 2, time 5 is run 2 at local time 1.
            int repetition = (int) (time/et);
            if (repetition < 0)
                return 0;
            if (repetition >= Settings.RunCount)
            {
                // After the final run, hold on the frame where that run ends: EndTime after a
                // forward run, 0 after a reversed one. The small offset keeps time below EndTime,
                // like the modulo path.
                return Settings.Direction == AnimationDirection.Forward ||
                       (Settings.Direction == AnimationDirection.ForwardThenBackward && ((Settings.RunCount - 1) & 1) == 0) ||
                       (Settings.Direction == AnimationDirection.BackwardThenForward && ((Settings.RunCount - 1) & 1) == 1)
                           ? Settings.EndTime - 1e-5f
                           : 0;
            }

            time %= et;
            // Backward reverses every run, ForwardThenBackward odd runs, BackwardThenForward even
            // runs. With EndTime 2, ForwardThenBackward at time 3 gives run 1, local time 2 - 1 =
            // 1, reversed.
            if (Settings.Direction == AnimationDirection.Backward
                || (Settings.Direction == AnimationDirection.ForwardThenBackward && (repetition & 1) == 1)
                || (Settings.Direction == AnimationDirection.BackwardThenForward && (repetition & 1) == 0)
                )
            {
                time = et - time;
                forward = false;
            }

            return time;
        }

        public TAnimation GetAt(float time)
        {
            // Fewer than two keyframes leaves nothing to interpolate. No callbacks fire on this
            // path.
            if (Settings.AnimationFrames.Count < 2)
            {
                return Settings.AnimationFrames.Events.FirstOrDefault(x => true).State;
            }
                
            bool forward;
            time = AdjustTime(time, out forward);

            // Execute events between last time and this time
            Settings.CallbackFrames.GetEventsBetween(lastTime, time, forward).ForEach(evt => evt.State());
            // The direction flag lets callbacks passed during a reversed run fire as well.
            lastTime = time;

            // Get bracketing events
            Event<TAnimation> start, end;
            Settings.AnimationFrames.GetEventsBracketing(time, out start, out end);

            // Start at 1 and end at 3 with time 2 gives alpha 0.5.
            var alpha = (time - start.Time)/(end.Time - start.Time);
            return start.State.Lerp(end.State, alpha, Settings.InterpFunc);
        }
    }

    /// <summary>
    /// Describes how an animation is run.
    /// </summary>
    public class KeyFrameAnimationType<TAnimation> : IAnimatableType<TAnimation>
        where TAnimation : ILerpable<TAnimation>
    {
        /// <summary>
        /// The direction of the animation.
        /// </summary>
        public AnimationDirection Direction = AnimationDirection.Forward;


        public EventList<TAnimation> AnimationFrames = new EventList<TAnimation>();

        public EventList<Action> CallbackFrames = new EventList<Action>();

        /// <summary>
        /// How many times this animation will run
        /// </summary>
        public int RunCount = 1;

        /// <summary>
        /// Trailing callbacks after the last keyframe lengthen every run.
        /// </summary>
        public float EndTime
        {
            get { return Math.Max(AnimationFrames.EndTime, CallbackFrames.EndTime); }
        }

        /// <summary>
        /// Interpolation method
        /// </summary>
        public InterpFunc InterpFunc = InterpFuncs.Linear;

        public IAnimatable<TAnimation> Create(object args = null)
        {
            // args is ignored. Each call gets its own playback state but shares this settings
            // object, so edits here affect every instance.
            return new KeyFrameAnimation<TAnimation>(this);
        }
    }
}
