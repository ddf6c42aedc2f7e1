/*
 * Queues events of type T at times on a running clock and hands them back as the clock is
 * advanced. Each event is scheduled relative to nextPossibleMoment, which Advance keeps at least
 * one tick past the clock once the clock has passed it. An event added with zero delay therefore
 * falls due after the current time, not at it. Block pushes that moment later, which delays every
 * event added afterwards. Advance moves the clock and returns the due events; the loop stops at
 * the first queued time that lies past the clock.
 */
using System;
using System.Collections.Generic;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_InstantTimeline<T>
    {
        private TimeSpan currentTick;
        private TimeSpan latestScheduledEventTime;
        private TimeSpan nextPossibleMoment;
        private Impeller.PriorityQueue<TimeSpan, T> scheduledEvents;

        public IW_InstantTimeline()
        {
            this.currentTick = TimeSpan.Zero;
            // Starts one tick after zero, so an event added before the first Advance is due
            // strictly after the starting clock time and passes the check in Advance.
            this.nextPossibleMoment = TimeSpan.FromTicks(1);
            this.latestScheduledEventTime = TimeSpan.Zero;
            this.scheduledEvents = new Impeller.PriorityQueue<TimeSpan, T>();
        }

        public void AddEvent(T newEvent)
        {
            this.AddEvent(0, newEvent);
        }

        public void AddEvent(float delayInSeconds, T newEvent)
        {
            if (delayInSeconds < 0)
            {
                throw new ArgumentException("events cannot be scheduled in the past");
            }
            // Example: with nextPossibleMoment at one tick and a delay of 2 seconds, the event
            // falls due at 2 seconds plus one tick.
            var eventTimeSpan = this.nextPossibleMoment + TimeSpan.FromSeconds(delayInSeconds);
            this.scheduledEvents.Enqueue(eventTimeSpan, newEvent);
            // Keeps the running maximum of all scheduled times; it is reported in seconds by
            // LatestScheduledEventTime.
            if (eventTimeSpan > this.latestScheduledEventTime)
            {
                this.latestScheduledEventTime = eventTimeSpan;
            }
        }

        public IEnumerable<T> Advance(float secondsToAdvance)
        {
            var oldTick = this.currentTick;
            this.currentTick += TimeSpan.FromSeconds(secondsToAdvance);
            // If the clock has moved past nextPossibleMoment, the moment is reset to one tick
            // after the new clock time. A moment that Block pushed further out is left as it is.
            if (this.nextPossibleMoment < this.currentTick)
            {
                this.nextPossibleMoment = this.currentTick + TimeSpan.FromTicks(1);
            }

            var nextScheduledEvent = this.scheduledEvents.NextHighestPriority;
            if (nextScheduledEvent.HasValue)
            {
                // The earliest queued event must lie after the clock time before this advance; one
                // at or before that time would have been released by an earlier call.
                Verify.Require(nextScheduledEvent.Value > oldTick, "an event is scheduled to occur in the past!");
            }

            var results = new List<T>();
            while (true)
            {
                var result = this.scheduledEvents.NextHighestPriority;
                if (!result.HasValue)
                {
                    break;
                }
                // Events due exactly at the new clock time are released; the first one later than
                // it ends the loop.
                if (result.Value > this.currentTick)
                {
                    break;
                }
                Verify.Require(!this.scheduledEvents.IsEmpty, "Since the queue returned a next-priority value above, there must be items in the queue");
                results.Add(this.scheduledEvents.Dequeue().Value);
            }
            return results;
        }

        /// <summary>
        /// Moves the nextPossibleMoment to be (seconds) later than it was before.
        /// This keeps this timeline busy, but does not schedule a new event.
        /// </summary>
        public void Block(float seconds)
        {
            this.nextPossibleMoment += TimeSpan.FromSeconds(seconds);
        }

        public void Clear()
        {
            this.scheduledEvents.Clear();
            // Only the queue and the latest time are reset. nextPossibleMoment is not changed, so
            // time reserved by Block still delays new events.
            this.latestScheduledEventTime = this.currentTick;
        }

        public TimeSpan CurrentTime
        {
            get { return this.currentTick; }
        }

        public float LatestScheduledEventTime
        {
            get { return (float)this.latestScheduledEventTime.TotalSeconds; }
        }
    }
}
