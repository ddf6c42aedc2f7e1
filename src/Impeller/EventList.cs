/*
 * Wraps a time-ordered event array for lookups: a binary search finds the two events surrounding a
 * time, and a range query yields events inside a time window, wrapping around for loops.
 */
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    public struct EventList<TEvent>
    {
        /// <summary>
        /// Must be sorted by ascending Time for the bracketing search to work.
        /// </summary>
        public readonly Event<TEvent>[] Events;

        public EventList(Event<TEvent>[] events)
        {
            Events = events;
        }

        public EventList(List<Event<TEvent>> events)
        {
            Events = events.ToArray();
        }

        public EventList(TEvent defaultValue)
        {
            Events = new[] {
                new Event<TEvent>(0, defaultValue)
            };
        }

        public bool HasEvents { get { return Events != null && Events.Length > 0; } }
        /// <summary>
        /// Unlike HasEvents, these read Events without a null check, and a default-constructed
        /// EventList has null Events.
        /// </summary>
        public int Count { get { return Events.Length; } }
        public float StartTime
        {
            get { return Events.Length <= 0 ? 0 : Events[0].Time; }
        }
        public float EndTime
        {
            get {
                return Events.Length <= 0 ? 0 : Events[Events.Length - 1].Time;
            }
        }

        /// <summary>
        /// Narrows a window until the two indexes are adjacent; with times 0,1,2,3 and time 1.5 it
        /// goes from 0..3 to 1..3 to 1..2. Before the first event it returns 0 and 1, past the last
        /// it returns the last two.
        /// </summary>
        void GetIndexesBracketing(float time, out int beforeFrame, out int afterFrame)
        {
            beforeFrame = 0;
            afterFrame = Events.Length - 1;
            while (afterFrame - beforeFrame > 1)
            {
                var middle = (afterFrame + beforeFrame) / 2;
                var middleEvent = Events[middle];
                if (time >= middleEvent.Time) { beforeFrame = middle; }
                else { afterFrame = middle; }
            }
        }

        public void GetEventsBracketing(float time, out Event<TEvent> left, out Event<TEvent> right)
        {
            // With one event both outputs are that event; with none both are a default event at
            // time 0.
            if (Events.Length < 2) {
                left = Events.Length <= 0 ? new Event<TEvent>() : Events[0];
                right = left;
                return;
            }
            int leftIndex, rightIndex;
            GetIndexesBracketing(time, out leftIndex, out rightIndex);
            left = Events[leftIndex];
            right = Events[rightIndex];
        }

        /// <summary>
        /// Gets the events occurring between firstTime and secondTime.
        /// Events that fall outside of [first,second) are not returned.
        /// Wraps around when first is greater then second for looping sounds.
        /// </summary>
        public IEnumerable<Event<TEvent>> GetEventsBetween(float firstTime, float secondTime, bool forward)
        {
            if (firstTime == secondTime) { yield break; }
            // Results come in array order, so in the wrapped case with first 0.8 and second 0.2,
            // events before 0.2 are yielded before those at or after 0.8.
            foreach (var evt in Events)
            {
                if (firstTime < secondTime && evt.Time >= firstTime && evt.Time < secondTime)
                { yield return evt; }
                else if (firstTime >= secondTime &&
                    (evt.Time >= firstTime || evt.Time < secondTime))
                { yield return evt; }
            }
        }
    }

    public static class EventList
    {
        public static EventList<T> Create<T>(T defaultValue)
        {
            return new EventList<T>(defaultValue);
        }
    }
}
