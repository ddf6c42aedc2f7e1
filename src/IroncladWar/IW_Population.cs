/*
 * Holds a set of entities together with a game clock, an animation bin, and queues of sounds,
 * callbacks and updatables. A scheduled sound or callback stores an absolute due time, which is
 * the elapsed time plus its delay. Each Update moves the clock forward and updates the animations.
 * It then plays and drops the due sounds, fires the due events, drops finished updatables and
 * updates the rest with the frame delta.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// A Population object is a complete description of the current units, sound, elapsed time, and more.
	/// </summary>
	[DebuggerDisplay("@{Name}")]
	public class IW_Population : AlwaysMutableCollection<IW_Entity>
	{
		public string Name = "[Unnamed]";

		public float ElapsedGameTime {get; private set;}

		public RandomGenerator Random = new RandomGenerator ();

		public readonly IW_AnimationBin AnimationBin = new IW_AnimationBin ();

		// queues
		private readonly List<Event<ISoundHandle>> SoundQueue = new List<Event<ISoundHandle>> ();
		private readonly List<Event<Action>> EventQueue = new List<Event<Action>> ();
		private readonly List<IW_IUpdatableThatFinishes> Updatables = new List<IW_IUpdatableThatFinishes> ();

		public IW_Population (string name)
		{
			Name = name;
		}

		public Maybe<IW_Entity> GetEntityByRemoteID(long remoteId)
		{
			// This is a linear search that returns the first match, or Nothing.
			return this.Where(entity => entity.RemoteID.ValueEquals(remoteId)).FirstOrNothing();
		}
		
		public Maybe<IW_Entity> GetEntityByID(long id)
		{
			return this.Where(entity => entity.ID == id).FirstOrNothing();
		}

		public void ScheduleSound (float startDelay, ISoundHandle sound)
		{
			// For example, with the clock at 10 and a delay of 0.5, the sound is due at 10.5. It
			// plays on the first Update that moves the clock to 10.5 or later.
			this.SoundQueue.Add (Event.Make (ElapsedGameTime + startDelay, sound));
		}

		public void ScheduleEvent (float startDelay, Action callback)
		{
			this.EventQueue.Add (Event.Make (this.ElapsedGameTime + startDelay, callback));
		}

		public void ScheduleUpdatable (IW_IUpdatableThatFinishes updatable)
		{
			this.Updatables.Add (updatable);
		}

		public void Update (double elapsedSeconds)
		{
			var deltaT = (float)elapsedSeconds;

			// The clock moves forward before any queue is checked, so a zero delay fires on the
			// next Update.
			this.ElapsedGameTime += deltaT;

			this.AnimationBin.Update (this.ElapsedGameTime);

			this.SoundQueue.Where (evt => this.ElapsedGameTime >= evt.Time).ForEach (evt => evt.State.Play (default(Vector3)));
			this.SoundQueue.RemoveAll (evt => this.ElapsedGameTime >= evt.Time);

			// Due events are taken out before they fire, so callbacks may schedule new events.
			var dueEvents = this.EventQueue.Where (evt => this.ElapsedGameTime >= evt.Time).ToList ();
			this.EventQueue.RemoveAll (evt => this.ElapsedGameTime >= evt.Time);
			dueEvents.ForEach (evt => evt.State ());

			// Finished updatables are removed before updating, so one that finishes during this
			// loop is removed on the next call.
			this.Updatables.RemoveAll(updatable => updatable.IsFinished);
			
			// Calling ScheduleUpdatable from inside an updatable's Update changes the list during
			// this foreach, and List then throws InvalidOperationException.
			foreach (var updatable in this.Updatables)
			{
				updatable.Update (deltaT);
			}
		}
	}
}
