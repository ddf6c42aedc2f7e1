/*
 * Time-stamped values: Event<T> carries a typed state and orders by time, while Event carries an
 * untyped state; Make builds an Event<T> with the type inferred.
 */
using System;

namespace Impeller
{
    public struct Event<T> : IComparable<Event<T>>
    {
        public readonly float Time;
        public readonly T State;

        public Event(float time, T trans)
        {
            Time = time;
            State = trans;
        }

        public int CompareTo(Event<T> other)
        {
            // Orders by Time only, while Equals and GetHashCode look only at State, so events with
            // equal states at different times are Equal yet compare non-zero.
            if (Time <= other.Time) { return Time == other.Time ? 0 : -1; } return 1;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Event<T> && object.Equals(((Event<T>)obj).State, State);
        }
    }

    public struct Event
    {
        public readonly float Time;
        public readonly object State;

        public Event(float time, object state)
        {
            Time = time;
            State = state;
        }

        public override int GetHashCode()
        {
            // Calls GetHashCode on State, so a null State throws NullReferenceException.
            return Time.GetHashCode() ^ State.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Event && ((Event)obj).Time == Time && object.Equals(((Event)obj).State,
                                                                              State);
        }

        public static Event<T> Make<T>(float time, T state)
        {
            return new Event<T>(time, state);
        }
    }
}
