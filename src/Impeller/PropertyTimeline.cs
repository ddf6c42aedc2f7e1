/*
 * Builds timelines that return a value for any time. The value is either a fixed constant or is
 * interpolated between the two events that bracket the requested time.
 */
using System;

namespace Impeller
{
    // Defines values that change over time.
    public static class PropertyTimeline
    {
        public static IPropertyTimeline<TProp> Create<TProp>(TProp constantValue)
        {
            return new ConstantProperty<TProp>(constantValue);
        }
        
        public static IPropertyTimeline<TProp> Create<TFrame, TProp>(Func<TFrame, TFrame, float, TProp> interpolator, EventList<TFrame> events)
        {
            return new VaryingProperty<TFrame, TProp>(interpolator, events);
        }

        private sealed class VaryingProperty<TFrame, TProp> : IPropertyTimeline<TProp>
        {
            private readonly EventList<TFrame> events;
            private readonly Func<TFrame, TFrame, float, TProp> interpolator;

            public VaryingProperty(Func<TFrame, TFrame, float, TProp> interpolator, EventList<TFrame> events)
            {
                this.events = events;
                this.interpolator = interpolator;
            }

            public VaryingProperty(Func<TFrame, TFrame, float, TProp> interpolator, TFrame defValue)
            {
                this.events = EventList.Create(defValue);
                this.interpolator = interpolator;
            }

            /// <summary>
            /// An empty event list yields default(TProp). Otherwise the fraction is measured
            /// between the bracketing events: with a at time 2, b at time 6 and a query at 3, the
            /// fraction is (3-2)/(6-2) = 0.25.
            /// </summary>
            public TProp GetAt(float time)
            {
                Event<TFrame> a, b;
                if(events.Count < 1) {
                    return default(TProp);
                }
                events.GetEventsBracketing(time, out a, out b);
                float percentBetween = 0;
                // When both bracketing events share a time, the fraction stays 0. This avoids
                // dividing by zero and passes a's state at full weight.
                if(a.Time != b.Time) {
                    percentBetween = (time - a.Time) / (b.Time - a.Time);
                }
                return interpolator(a.State, b.State, percentBetween);
            }
        }

        private sealed class ConstantProperty<TProp> : IPropertyTimeline<TProp>
        {
            private readonly TProp constantValue;

            public ConstantProperty(TProp value)
            {
                constantValue = value;
            }

            /// <summary>
            /// The time argument is ignored.
            /// </summary>
            public TProp GetAt(float time)
            {
                return constantValue;
            }
        }
    }
}
