/*
 * Describes one kind of trap. It holds blocking and tooltip flags, display text, and delegate
 * hooks for triggering, attacking, per-update logic and enqueueing animations. Every hook defaults
 * to a no-op, and TrapAttack defaults to returning false. IW_TrapAnimationManager's State setter
 * calls EnqueueStateAnimations on the assigned type.
 */
using Impeller;
using UnityEngine;

namespace IroncladWar
{
	public sealed class IW_TrapType : IW_IArchetype
	{
		public int InitialState;
		public bool BlocksInfantry;
        public bool BlocksBots;
        public bool HideTooltip;
		public bool EntireSquareIsHoverable;


		public string Name = string.Empty;
	
		public string Description = string.Empty;


		public TrapTriggeredDelegate TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => { };

		/// <summary>
		/// Shared placeholder with its tooltip hidden and all hooks left at their defaults.
		/// </summary>
		public static readonly IW_TrapType NoLongerExists = new IW_TrapType() { HideTooltip = true };

		// Returns false if the trap did not fire.
		public TrapAttackDelegate TrapAttack = (battlefield, location, currentTrapInstance) => false;

		public TrapUpdateDelegate TrapUpdate = (battlefield, location, currentTrapInstance) => { };

		public EnqueueStateAnimationsDelegate EnqueueStateAnimations = (a, b) => { };

		public EnqueueTriggerAnimationsDelegate EnqueueTriggerAnimations = (a) => { };


		public IW_ContentID ContentID { get; set; }
		public void CalculateDerivedValues() { }
		public void Validate() { }

		/// <summary>
		/// Constructing a preview manager runs its State setter, so this type's
		/// EnqueueStateAnimations is called with the given state, team and square.
		/// </summary>
		public void GetIdleScene(int state, Maybe<TeamChoice> team, Index2 square)
		{

			var trapAnimationManager = new IW_TrapAnimationManager(square, true, new IW_TrapState() {Type = this, State = state, Team = team});
		}
	}
}
