/*
 * Defines the messages that describe battle events and state to the battle client, as one abstract
 * protobuf-net base class with nested sealed subtypes. The ProtoInclude tags on the base let a
 * message be written through the base type and read back as the right subtype. Most subtypes only
 * carry fields for the receiver to act on. The two progress messages also hold a countdown that
 * the receiver can advance locally with Update and read as a fraction with GetProgress.
 */
using System.Collections.Generic;
using System;
using Impeller;
using ProtoBuf;
using UnityEngine;

namespace IroncladWar
{
	/// <summary>
	/// Each ProtoInclude number is the field number under which that subtype's data is nested
	/// inside the base message. A number must never be reassigned to another subtype, or stored or
	/// in-flight data would decode as the wrong message. Subtype members number their fields in
	/// their own scope, so they don't clash with these tags.
	/// </summary>
	[ProtoInclude (100, typeof (PlayAnimation))]
	[ProtoInclude (101, typeof (PlaySound))]
	[ProtoInclude (103, typeof (DescribeStatus))]
	[ProtoInclude (104, typeof (DescribeUnits))]
	[ProtoInclude (105, typeof (DescribeHand))]
	[ProtoInclude (106, typeof (MoveMarcher))]
	[ProtoInclude (107, typeof (AddUnit))]
	[ProtoInclude (108, typeof (RemoveUnit))]
	[ProtoInclude (109, typeof (PlayCardResponse))]
	[ProtoInclude (110, typeof (DescribeTrap))]
	[ProtoInclude (111, typeof (DescribeTurnProgress))]
	[ProtoInclude (112, typeof (DescribeActionPointProgress))]
	[ProtoInclude (113, typeof (ShowTeamGainingVictoryPoints))]
	[ProtoInclude (114, typeof (DescribeActionPlayed))]
	[ProtoInclude (115, typeof (EndGameInformation))]
	[ProtoInclude (116, typeof (DescribeAchievementEvent))]
	[ProtoInclude (119, typeof (PlayTrapAnimation))]
	[ProtoInclude (120, typeof (EndGamePrematurely))]
	[ProtoInclude (121, typeof (ShowTeamLosingVictoryPoints))]
	[ProtoInclude (122, typeof (BeginStageTransition))]
	[ProtoInclude (123, typeof (ShowDeckSelectionDialog))]
	[ProtoInclude (124, typeof (HideDeckSelectionDialog))]
	[ProtoInclude (125, typeof (AddUnitPreview))]
	[ProtoContract]
	public abstract class IW_BattleClientMessage
	{
		/// <summary>
		/// The constructor is protected, so only the nested subtypes can create an instance; the
		/// base is never sent on its own.
		/// </summary>
		protected IW_BattleClientMessage ()
		{
		}

		[ProtoContract]
		public sealed class PlayAnimation : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Union2<long, Index2> MarcherIDOrExplicitLocation;

			[ProtoMember (2)]
			public Animation Animation;
		
			/// <summary>
			/// Starts as an empty array, so a message that sends no extra locations yields an empty
			/// list rather than null.
			/// </summary>
			[ProtoMember (3)]
			public Index2[] AdditionalExplicitLocations = new Index2[0];
		}
	
		[ProtoContract]
		public sealed class PlaySound : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Sound Sound;
		}
	
		[ProtoContract]
		public sealed class DescribeStatus : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public IW_VaryingGameInformation GameInformation;
		}
	
		[ProtoContract]
		public sealed class DescribeUnits : IW_BattleClientMessage
		{
			/// <summary>
			/// Starts empty, so a message listing no entities still gives the receiver a usable
			/// dictionary keyed by entity ID.
			/// </summary>
			[ProtoMember (1)]
			public Dictionary<long, IW_VaryingEntityInformation> EntityInformation =
				new Dictionary<long, IW_VaryingEntityInformation> ();
		}
	
		[ProtoContract]
		public sealed class DescribeHand : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Maybe<IW_CardInstance>[] Cards = new Maybe<IW_CardInstance>[0];
		
			[ProtoMember (2)]
			public bool CardPushedOutOfHand = false;
		}
	
		[ProtoContract]
		public sealed class MoveMarcher : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public long Marcher;

			[ProtoMember (2)]
			public Index2 OldPosition;

			[ProtoMember (3)]
			public Index2 NewPosition;

			[ProtoMember (4)]
			public float Duration;
		
			[ProtoMember (5)]
			public MoveFlags MoveFlags;
		}
	
		[ProtoContract]
		public sealed class AddUnit : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public long RemoteID;

			[ProtoMember (2)]
			public IW_CardType UnitCard;
		
			[ProtoMember (3)]
			public int PlayerID;

			[ProtoMember (4)]
			public Index2 Position;
		
			[ProtoMember (5)]
			public bool PlayAlternateDeployAnimation = false;
		
			[ProtoMember (6)]
			public bool PlayDeploySound;
		
			[ProtoMember (7)]
			public bool SwappedStorySprite = false;
		
			[ProtoMember (8)]
			public bool PreventDeployAnimation = false;
		}
	
		[ProtoContract]
		public sealed class RemoveUnit : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public long RemoteID;
		}
	
		[ProtoContract]
		public sealed class PlayCardResponse : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public int CardHandle;

			[ProtoMember (2)]
			public bool Success;
		}

		[ProtoContract]
		public sealed class DescribeTurnProgress : IW_BattleClientMessage
		{
			/// <summary>
			/// Wire numbers don't follow declaration order: TurnNumber is field 4 and the phase is
			/// field 1. Only the numbers matter for compatibility, so they must not be renumbered.
			/// </summary>
			[ProtoMember (4)]
			public int TurnNumber;
		
			[ProtoMember (1)]
			public BattlefieldTurnPhase CurrentTurnPhase;
		
			[ProtoMember (2)]
			public float TimeElapsed;
		
			[ProtoMember (3)]
			public float TimeRemaining;
		
			/// <summary>
			/// Returns elapsed divided by total. For example, 3 seconds elapsed and 1 remaining
			/// gives 0.75. The zero check returns 0 when both are zero, instead of dividing 0 by 0
			/// and producing NaN.
			/// </summary>
			public float GetProgress ()
			{
				//  Calculate the progress towards the end of the turn/stage
				if (TimeElapsed + TimeRemaining == 0)
					return 0;
				
				return TimeElapsed / (TimeElapsed + TimeRemaining);
			}
		
			public void Update (double elapsedSeconds)
			{
				// When the step is larger than the time left, only the remaining time moves into
				// elapsed. For example, 0.5 remaining with a 2-second step gives elapsed +0.5 and
				// remaining 0. The total stays unchanged, so GetProgress stops at exactly 1
				// instead of overshooting.
				if (TimeRemaining < elapsedSeconds) {
					TimeElapsed += TimeRemaining;
					TimeRemaining = 0;
				} else {
					// Moves the step from remaining to elapsed, keeping their sum constant apart
					// from float rounding, so progress rises linearly across successive frames.
					TimeElapsed += (float)elapsedSeconds;
					TimeRemaining -= (float)elapsedSeconds;
				}
			}
		}
	
		/// <summary>
		/// Uses the same countdown arithmetic as DescribeTurnProgress but has no turn number or
		/// phase. A change to the update or progress logic in one class should be matched in the
		/// other.
		/// </summary>
		[ProtoContract]
		public sealed class DescribeActionPointProgress : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public float TimeElapsed;
		
			[ProtoMember (2)]
			public float TimeRemaining;
		
			public float GetProgress ()
			{
				//  Calculate the progress towards the end of the turn/stage
				if (TimeElapsed + TimeRemaining == 0)
					return 0;
			
				return TimeElapsed / (TimeElapsed + TimeRemaining);
			}
		
			public void Update (double elapsedSeconds)
			{
				if (TimeRemaining < elapsedSeconds) {
					TimeElapsed += TimeRemaining;
					TimeRemaining = 0;
				} else {
					TimeElapsed += (float)elapsedSeconds;
					TimeRemaining -= (float)elapsedSeconds;
				}
			}
		}
		
		[ProtoContract]
		public sealed class ShowTeamGainingVictoryPoints : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public TeamChoice Team;
			
			[ProtoMember (2)]
			public int VictoryPoints;
			
			[ProtoMember (3)]
			public Maybe<int> TargetLane;

			[ProtoMember (4)]
			public float ExplosionStartDelay;

			[ProtoMember(5)]
			public long Marcher;
		}
		
		[ProtoContract]
		public sealed class DescribeTrap : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Index2 Position;
			
			[ProtoMember (2)]
			public Maybe<IW_TrapState> Trap;
			
			[ProtoMember (3)]
			public Maybe<int> OldState;
		}
		
		[ProtoContract]
		public sealed class DescribeActionPlayed : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public IW_CardType CardType;
			
			[ProtoMember (2)]
			public long RemoteID;
			
			[ProtoMember (3)]
			public NotificationAnimationType Type;
		}
		
		[ProtoContract]
		public sealed class EndGameInformation : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public IW_PostBattleReport Report;
		}
		
		[ProtoContract]
		public sealed class DescribeAchievementEvent : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public AchievementEventType Type;
			
			[ProtoMember (2)]
			public Maybe<long> SourceMarcher;
			
			[ProtoMember (3)]
			public Maybe<long> TargetMarcher;

			[ProtoMember (4)]
			public Maybe<TeamChoice> Team;
		}
		
		[ProtoContract]
		public sealed class PlayTrapAnimation : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Index2 Position;
		}
		
		/// <summary>
		/// Has no fields; receiving this subtype is the whole signal, identified by its
		/// ProtoInclude tag.
		/// </summary>
		[ProtoContract]
		public sealed class EndGamePrematurely : IW_BattleClientMessage
		{
		}
		
		[ProtoContract]
		public sealed class ShowTeamLosingVictoryPoints : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public TeamChoice Team;
			
			[ProtoMember (2)]
			public int VictoryPoints;
		}
		
		/// <summary>
		/// Like the other empty messages, its meaning comes entirely from its subtype tag.
		/// </summary>
		[ProtoContract]
		public sealed class BeginStageTransition : IW_BattleClientMessage
		{
		}

		[ProtoContract]
		public sealed class ShowDeckSelectionDialog : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public Maybe<IW_Deck> Deck;
			
			[ProtoMember (2)]
			public Maybe<IW_Deck> SecondDeck;
			
			[ProtoMember (3)]
			public bool FirstDeckSelected;
		}
		
		/// <summary>
		/// Has no fields and acts as a signal only, paired by name with ShowDeckSelectionDialog.
		/// </summary>
		[ProtoContract]
		public sealed class HideDeckSelectionDialog : IW_BattleClientMessage
		{
		}

		[ProtoContract]
		public sealed class AddUnitPreview : IW_BattleClientMessage
		{
			[ProtoMember (1)]
			public IW_PendingDeployPreview pendingDeployPreview;
		}
	}
}
