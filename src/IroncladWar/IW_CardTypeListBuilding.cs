/*
 * Builds the delegates that carry out card plays on the battlefield, the rules the smart player
 * uses to accept or refuse a proposed play, and the static lookup tables and nested stat types a
 * card type carries. CreateDeployAction finds its square through GetDeployLocation, may divert to
 * the card's own PerformAction by chance, and otherwise replaces any marcher on that square with
 * the new one, keeping the old one's control state and shootout value. ManeuverRule and the
 * minimum-range rules only read battlefield state and return Play or DoNotPlay. WalkSound and
 * WalkSoundDelay use the marcher's own walk sounds when it has them and the WalkSoundKey tables
 * otherwise.
 */
using Impeller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IroncladWar
{
	public sealed partial class IW_CardType
	{
		/// <summary>
		/// Turns the single target of a deploy play into a grid square. A row target asks the row
		/// for this player's deploy square, a square target gives its own location, and an entity
		/// target gives the square that entity occupies now. The result is Nothing when the entity
		/// is not on the grid, and after Verify.Fail when the target is of any other kind; cardType
		/// is not read.
		/// </summary>
		public static Maybe<Index2> GetDeployLocation(IW_CardType cardType, IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_IBattlefieldTarget[] targets)
		{
			// A deploy play must carry exactly one target; the message reports how many arrived,
			// e.g. 2 for a two-target array.
			var target = Verify.RequireValue(targets.SingleOrNothing(), "deploy card requires exactly one target, received " + targets.Length);
			// identify whichever square is the target of this play
			Index2 location;
			if (target is IW_BattlefieldTargetRow)
			{
				location = (target as IW_BattlefieldTargetRow).GetDeployLocation(player);
			}
			else if (target is IW_BattlefieldTargetSquare)
			{
				location = (target as IW_BattlefieldTargetSquare).Location;
			}
			else if (target is IW_BattlefieldTargetEntity)
			{
				// An entity target deploys onto the square that entity stands on;
				// CreateDeployAction later removes that occupant before placing the new marcher.
				var marcher = (target as IW_BattlefieldTargetEntity).Entity;
				var square  = battlefield.GetPositionOfEntity(marcher);
				if (!square.HasValue)
					return Maybe.Nothing;

				location    = square.Value;
			}
			else
			{
				Verify.Fail("unacceptable target for deploying a unit");
				return Maybe.Nothing;
			}

			return location;
		}

		/// <summary>
		/// Returns the action for an equipment card. The one target must be an entity on the grid
		/// whose marcher allows equipment, and a secondary-slot part is refused by marchers that
		/// prevent secondary parts. Every refusal returns false before EquipMarcher, so a refused
		/// play changes nothing on the board.
		/// </summary>
		public static BattlefieldActionDelegate CreatePartInstallAction(IW_CardType cardType)
		{
			return (battlefield, player, targets) =>
			{
				var target	= Verify.RequireValue(targets.SingleOrNothing(), "equipment card requires exactly one target, received " + targets.Length);
				var entity	= Verify.RequireType<IW_BattlefieldTargetEntity>(target).Entity;
				if (!battlefield.GetPositionOfEntity(entity).HasValue)
					return false;

				if (!entity.MarcherAspect.MarcherStats.Marcher.AllowsEquipment)
					return false;

				if (entity.MarcherAspect.MarcherStats.Marcher.PreventSecondaryParts && cardType.Equipment.Slot == EquipmentSlot.Secondary)
					return false;

				// The Plow part cannot go on the EarthmoverHulk; a failure sound plays for the
				// player before the refusal.
				if (cardType == IW_CardTypes.Plow && entity.MarcherAspect.MarcherStats == IW_CardTypes.EarthmoverHulk)
				{
					battlefield.PlaySound(Sound.EarthmoverPlowFailure, player);
					return false;
				}

				battlefield.EquipMarcher(entity, cardType);
				return true;
			};
		}



		/// <summary>
		/// Returns the action for a unit card; swappedStorySprite is passed on to CreateMarcher for
		/// the marcher it creates.
		/// </summary>
		public static BattlefieldActionDelegate CreateDeployAction(IW_CardType cardType, bool swappedStorySprite)
		{
			return (battlefield, player, targets) =>
			{
				var locationMaybe = GetDeployLocation(cardType, battlefield, player, targets);

				if (locationMaybe.HasValue == false)
					return false;

				// Dmitry deploys only while the battlefield reports CanPlayDmitry. This check runs
				// before the random roll below, so a refused Dmitry never reaches PerformAction
				// either.
				if (cardType == IW_CardTypes.Dmitry && !battlefield.CanPlayDmitry)
					return false;

				// perform other actions instead of summoning a unit
				if (battlefield.RandomGenerator.Chance(cardType.ChanceToPerformActionInsteadOfDeploying))
					return cardType.PerformAction(battlefield, player, targets);

				// Defaults for an empty square: the new marcher gets Go control and its shootout
				// value is not raised.
				StopOrGo originalControl = StopOrGo.Go;
				int originalSV = 0;

				// If the target square holds a marcher, it is taken off the grid and its control
				// and shootout value pass to the replacement; e.g. an occupant with shootout value
				// 3 and Stop control leaves the new marcher stopped with its shootout value raised
				// by 3.
				var originalMarcherMaybe = battlefield.GetSquare(locationMaybe.Value);
				if (originalMarcherMaybe.HasValue && originalMarcherMaybe.Value.Item.HasValue)
				{
					var originalMarcher = originalMarcherMaybe.Value.Item.Value;
					originalControl = originalMarcher.MarcherAspect.Control;
					originalSV = originalMarcher.ShootoutValue;
					battlefield.RemoveMarcherFromGrid(originalMarcher, Maybe.Nothing);
				}


				// The marcher is created and given the inherited control and shootout value before
				// DeployMarcher places it on the square.
				var deployed = battlefield.CreateMarcher(cardType, player,  swappedStorySprite);
				deployed.MarcherAspect.Control = originalControl;
				deployed.ShootoutValue += originalSV;
				battlefield.DeployMarcher(locationMaybe.Value, deployed, false, true, false);

				// A card with PreEquipment equips that part right after deployment, so the part
				// goes onto a marcher that is already on the grid.
				if (cardType.Marcher.PreEquipment.HasValue)
				{
					deployed.MarcherAspect.Equip(cardType.Marcher.PreEquipment.Value);
				}

				// heal friendly infantry when this unit is deployed
				if (cardType.Marcher.OnDeployHealFriendlyInfantry)
				{
					Sounds.Deploy.Repair.Play();
					// The friendly infantry are collected into an array first; each then gets a
					// queued attack event with no delay and damage -1, which the comment above
					// treats as healing by 1.
					var infantries = battlefield.GetOtherFriendlyMarchers(deployed).Where(x => x.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry).ToArray();
					foreach (var infantry in infantries)
					{
						battlefield.QueueBattlefieldEvent(0.000f, new IW_AttackEvent
						{
							Target = infantry.Location,
							Damage = -1,
							HitAnimation = Animation.InfantryHealedByAction,
							InflictingTeam = player.Team
						});
					}
				}

				return true;
			};
		}

		/// <summary>
		/// Wraps a handler that needs one entity target: it demands exactly one target of entity
		/// type, looks up that entity's square and passes both to the handler. An entity that is
		/// not on the grid makes the play return false without calling the handler.
		/// </summary>
		public static BattlefieldActionDelegate CreateSingleTargetAction(BattlefieldSingleTargetActionDelegate singleTargetAction)
		{
			return (battlefield, player, targets) =>
			{
				var target	= Verify.RequireValue(targets.SingleOrNothing(), "card expected one target, received " + targets.Count());
				var entity	= Verify.RequireType<IW_BattlefieldTargetEntity>(target).Entity;

				var location = battlefield.GetPositionOfEntity(entity);
				if (!location.HasValue)
					return false;

				return singleTargetAction(battlefield, player, entity, location.Value);
			};
		}

		public void CalculateDerivedValues()
		{

		}

		/// <summary>
		/// Cost must be Nothing, which marks a token card, or a single digit from 0 to 9; e.g. a
		/// cost of 10 or -1 fails the check.
		/// </summary>
		public void Validate()
		{
			Verify.Require(!Cost.HasValue || (Cost.Value >= 0 && Cost.Value < 10), "card types must be token cards (Cost = Nothing) or have a cost between 0 and 9");
		}

		public override string ToString()
		{
			return "Card: " + Name;
		}

		// evaluate the rule that the other parameters supplied, such that the cards that are lower in the deck meet the description better,
		// and the cards that are higher in the deck prevent the proposed play the rule suggests,
		// e.g. receiving a proposed play as "play a unit", the top card is usually "can't do it", followed by things like "nah", "do it if 3 units are on the board", etc

		public static RuleOutcome NeverPlayRule(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedPlay)
		{
			// Rule that refuses every proposed play. AlwaysPlayRule below is its opposite and is
			// the default value of each card type's Rule field.
			return RuleOutcome.DoNotPlay;
		}

		public static RuleOutcome AlwaysPlayRule(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedPlay)
		{
			return RuleOutcome.Play;
		}

		/// <summary>
		/// Judges a maneuver play whose first target is the moving marcher and whose second is the
		/// destination row J. The checks run in order and the first that matches returns, so the
		/// mission and unit vetoes near the top outweigh any later reason to play, and a play with
		/// fewer than two targets cannot be judged.
		/// </summary>
		public static RuleOutcome ManeuverRule(IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction proposedAction)
		{
			var actualSquare		= Verify.RequireType<IW_BattlefieldTargetEntity>(proposedAction.Targets[0]).Entity;
			var destinationRow		= Verify.RequireType<IW_BattlefieldTargetRow>(proposedAction.Targets[1]).J;

			var actualSquarePosition = battlefield.GetPositionOfEntity(actualSquare);

			// Mission-specific vetoes: the RocketAutomaton in SavannahGA, and the
			// PrussianConscript during stage 0 of DLC2_Mission8.
			if (battlefield.Mission.Equals(IW_MissionTypes.SavannahGA) && actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.RocketAutomaton)
				return RuleOutcome.DoNotPlay;

			if (battlefield.Mission.Equals(IW_MissionTypes.DLC2_Mission8) && battlefield.CurrentStage == 0 && actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.PrussianConscript)
				return RuleOutcome.DoNotPlay;

			// Technician, MiningEngineer and ConfederateCannoneer are never maneuvered, while
			// WarehouseSentry always is, before any board state is read.
			if (actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.Technician || actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.MiningEngineer || actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.ConfederateCannoneer)
				return RuleOutcome.DoNotPlay;

			if (actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.WarehouseSentry)
				return RuleOutcome.Play;

			// Infantry standing on a mortar or gold vein square stays where it is.
			if (actualSquarePosition.HasValue && actualSquare.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
			{
				var trap = battlefield.GetSquare(actualSquarePosition.Value);

				if (trap.HasValue && trap.Value.TrapState.HasValue
					&& (trap.Value.TrapState.Value.Type.Equals(IW_TrapTypes.Mortar)
					|| trap.Value.TrapState.Value.Type.Equals(IW_TrapTypes.GoldVein)))
				{
					return RuleOutcome.DoNotPlay;
				}
			}

			// A marcher whose primary part enables turtle behavior accepts the move as soon as any
			// square ahead holds an enemy flag, an enemy mortar, or a gold vein of either team.
			if (actualSquare.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary) && actualSquare.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.EnableTurtleBehaviorForAI)
			{
				foreach (var square in battlefield.GetSquaresAheadOfMarcher(actualSquare))
				{
					if (square.TrapState.HasValue
					&& ((square.TrapState.Value.Type.Equals(IW_TrapTypes.Flag) && !square.TrapState.Value.Team.ValueEquals(actualSquare.MarcherAspect.Team))
					|| square.TrapState.Value.Type.Equals(IW_TrapTypes.Mortar) && !square.TrapState.Value.Team.ValueEquals(actualSquare.MarcherAspect.Team)
					|| square.TrapState.Value.Type.Equals(IW_TrapTypes.GoldVein)))
					{
						return RuleOutcome.Play;
					}
				}
			}

			// trampling a single unit
			if (actualSquarePosition.HasValue)
			{
				var trampleTarget		= battlefield.GetSquare(new Index2(actualSquarePosition.Value.I, destinationRow));
				if (trampleTarget.HasValue && trampleTarget.Value.Item.HasValue && actualSquare.CanTrampleOtherUnit(trampleTarget.Value.Item.Value))
					return RuleOutcome.Play;
			}

			// flag capturing marchers move onto enemy flags
			if (actualSquarePosition.HasValue && actualSquare.MarcherAspect.CanCaptureFlags)
			{
				// A flag-capturing marcher accepts a move onto a square holding a flag of another
				// team.
				var flagPosition = new Index2(actualSquarePosition.Value.I, destinationRow);
				var flagSquare = battlefield.GetSquare(flagPosition);
				if (flagSquare.HasValue && flagSquare.Value.TrapState.HasValue && flagSquare.Value.TrapState.Value.Type.Equals(IW_TrapTypes.Flag) && !flagSquare.Value.TrapState.Value.Team.ValueEquals(actualSquare.MarcherAspect.Team))
					return RuleOutcome.Play;
			}

			// if infantry is trying to capture a mortar, always accept a chance to destroy it
			if (actualSquarePosition.HasValue && actualSquare.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
			{
				// Infantry accepts a move onto a square holding an enemy mortar.
				var flagPosition = new Index2(actualSquarePosition.Value.I, destinationRow);
				var flagSquare = battlefield.GetSquare(flagPosition);
				if (flagSquare.HasValue && flagSquare.Value.TrapState.HasValue && flagSquare.Value.TrapState.Value.Type.Equals(IW_TrapTypes.Mortar) && !flagSquare.Value.TrapState.Value.Team.ValueEquals(actualSquare.MarcherAspect.Team))
					return RuleOutcome.Play;
			}
			// if a miner is trying to move to a gold vein, always accept a chance to destroy it
			if (actualSquarePosition.HasValue && actualSquare.MarcherAspect.CanMineGoldVeins)
			{
				// A marcher that can mine accepts a move onto a gold vein of another team.
				var vein = new Index2(actualSquarePosition.Value.I, destinationRow);
				var vs = battlefield.GetSquare(vein);
				if (vs.HasValue && vs.Value.TrapState.HasValue && vs.Value.TrapState.Value.Type.Equals(IW_TrapTypes.GoldVein) && !vs.Value.TrapState.Value.Team.ValueEquals(actualSquare.MarcherAspect.Team))
					return RuleOutcome.Play;
			}

			// ahead is the first square returned by GetSquaresAheadOfMarcher, or Nothing when it
			// returns none.
			var ahead = Utility.FirstOrNothing(battlefield.GetSquaresAheadOfMarcher(actualSquare));
			// An enemy directly ahead that cannot be trampled, facing a marcher that does not
			// allow equipment, makes the move accepted when the square one facing step forward on
			// the destination row exists and is empty; e.g. at I=2 with a facing offset of +1 the
			// square checked is (3, destinationRow).
			if (ahead.HasValue && actualSquarePosition.HasValue && ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team != actualSquare.MarcherAspect.Team
				&& !actualSquare.CanTrampleOtherUnit(ahead.Value.Item.Value)
				&& !actualSquare.MarcherAspect.MarcherStats.Marcher.AllowsEquipment)
			{
				var shootSquare = battlefield.GetSquare(new Index2(actualSquarePosition.Value.I + actualSquare.MarcherAspect.Team.Facing().ToIndex2().I, destinationRow));
				if (shootSquare.HasValue)
					if(!shootSquare.Value.Item.HasValue)
						return RuleOutcome.Play;
			}

			// the way ahead is blocked: maneuver according to the mission's maneuver rules
			if (ahead.HasValue
				&& ((ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team == actualSquare.MarcherAspect.Team && ahead.Value.Item.Value.MarcherAspect.EffectiveSpeed == 0)
				|| ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team == actualSquare.MarcherAspect.Team && ahead.Value.Item.Value.MarcherAspect.MarcherStats == IW_CardTypes.ConfederateCannoneer && battlefield.Mission.Equals(IW_MissionTypes.DLC1_Mission6)
				|| ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team == actualSquare.MarcherAspect.Team && ahead.Value.Item.Value.MarcherAspect.Control.Equals(StopOrGo.Go) && ahead.Value.Item.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry && battlefield.Mission.Equals(IW_MissionTypes.DLC2_Mission5)
				|| ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team == actualSquare.MarcherAspect.Team && ahead.Value.Item.Value.MarcherAspect.Control.Equals(StopOrGo.Go) && ahead.Value.Item.Value.MarcherAspect.MarcherStats.Equals(IW_CardTypes.VisionaryShell)
				|| ahead.Value.Item.HasValue && ahead.Value.Item.Value.MarcherAspect.Team == actualSquare.MarcherAspect.Team && ahead.Value.Item.Value.MarcherAspect.Control.Equals(StopOrGo.Go) && ahead.Value.Item.Value.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary) && ahead.Value.Item.Value.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.EnableTurtleBehaviorForAI
				|| ahead.Value.TrapState.HasValue &&
					(ahead.Value.TrapState.Value.Type.BlocksBots && actualSquare.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad)
					|| (ahead.Value.TrapState.HasValue && ahead.Value.TrapState.Value.Type.BlocksInfantry && actualSquare.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry))
				)
			{
				// When the way ahead is blocked by a stalled or mission-listed friendly unit, or
				// by a trap that blocks this marcher's suit, each mission maneuver rule whose
				// starting and destination lanes match gets its own Chance roll; the first roll
				// that succeeds accepts the move.
				foreach(var maneuver in battlefield.GameplaySettings.ManeuverRules)
					if (actualSquarePosition.Value.J == maneuver.StartingLane && destinationRow == maneuver.DestinationLane && battlefield.RandomGenerator.Chance(maneuver.Chance))
						return RuleOutcome.Play;
			}

			// Raider and Saboteur sidestep a moving enemy Ironclad directly ahead, but only when
			// the square one facing step forward on the destination row exists and is empty or
			// holds a non-enemy.
			if (actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.Raider || actualSquare.MarcherAspect.MarcherStats == IW_CardTypes.Saboteur)
			{
				if ((ahead.HasValue) && (actualSquarePosition.HasValue) && (ahead.Value.Item.HasValue) && (ahead.Value.Item.Value.MarcherAspect.EffectiveSpeed > 0) && (ahead.Value.Item.Value.IsEnemyOf(actualSquare)) && (ahead.Value.Item.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad))
				{
					var move2SquareTarget = new Index2(actualSquarePosition.Value.I + actualSquare.MarcherAspect.Team.Facing().ToIndex2().I, destinationRow);
					var move2Target = battlefield.GetSquare(move2SquareTarget);
					if((move2Target.HasValue) && (!move2Target.Value.Item.HasValue || !move2Target.Value.Item.Value.IsEnemyOf(actualSquare)))
					{
						return RuleOutcome.Play;
					}
				}
			}

			// No case matched, so the maneuver is refused.
			return RuleOutcome.DoNotPlay;
		}

		/// <summary>
		/// Returns a rule that refuses the play when a unit of another team stands closer than
		/// minimumRange squares ahead of the targeted marcher. Step i runs from 1 to minimumRange -
		/// 1 along the facing, so minimumRange 3 checks the squares 1 and 2 ahead; a minimumRange
		/// of 1 or less checks nothing and plays. A marcher that is not on the grid is refused.
		/// </summary>
		public static IW_SmartPlayer.Rule CreateMinimumRangeRule(int minimumRange)
		{
			return (IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction play) =>
			{
				var actualSquare		= Verify.RequireType<IW_BattlefieldTargetEntity>(play.Targets[0]).Entity;

				var actualSquarePosition = battlefield.GetPositionOfEntity(actualSquare);
				if (!actualSquarePosition.HasValue)
					return RuleOutcome.DoNotPlay;

				for (int i = 1; i < minimumRange; i++)
				{
					var nearer = battlefield.GetSquare(actualSquarePosition.Value + actualSquare.MarcherAspect.Team.Facing().ToIndex2() * i);
					if (nearer.HasValue && nearer.Value.Item.HasValue && nearer.Value.Item.Value.MarcherAspect.Team != player.Team)
						return RuleOutcome.DoNotPlay;
				}

				return RuleOutcome.Play;
			};
		}

		public static IW_SmartPlayer.Rule CreateMinimumRangeRuleForDeployingInfantry(int minimumRange)
		{
			return (IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction play) =>
			{
				// The same range check for deploying infantry: any target that is not a row plays
				// without a check.
				var row = play.Targets[0] as IW_BattlefieldTargetRow;
				if (row == null)
					return RuleOutcome.Play;

				// The check starts at column 0 for the left team and at the last column for any
				// other team, on the targeted row, and walks along that team's facing.
				var deployPosition = new Index2(player.Team == TeamChoice.LeftTeam ? 0 : IW_GameConstants.GridSquareCount.I - 1, row.J);
				var direction = player.Team.Facing().ToIndex2();

				for (int i = 1; i < minimumRange; i++)
				{
					var nearerTile = battlefield.GetSquare(deployPosition + direction * i);
					if (nearerTile.HasValue && nearerTile.Value.Item.HasValue && nearerTile.Value.Item.Value.MarcherAspect.Team != player.Team)
						return RuleOutcome.DoNotPlay;
				}
				return RuleOutcome.Play;
			};
		}

		/// <summary>
		/// Key pairing a suit with a weight class; as a struct it compares by the values of both
		/// fields, so a freshly built key finds the matching table entry.
		/// </summary>
		public struct WalkSoundKey
		{
			public readonly CardSuit IroncladOrInfantry;
			public readonly MarcherWeightClass WeightClass;

			public WalkSoundKey(CardSuit ironcladOrInfantry, MarcherWeightClass weightClass)
			{
				IroncladOrInfantry	= ironcladOrInfantry;
				WeightClass			= weightClass;
			}
		}

		/// <summary>
		/// Walk sound delays in frames for each suit and weight class; WalkSoundDelay divides by
		/// 24, so 6 becomes 0.25. A marcher without custom walk sounds needs one of these five
		/// pairs, because the indexer throws KeyNotFoundException for any other.
		/// </summary>
		public static readonly Dictionary<WalkSoundKey, int> WalkSoundDelays = new Dictionary<WalkSoundKey, int>()
		{
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Auxiliary ),	6 },
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Light ), 	6 },
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Heavy ), 	6 },
			{ new WalkSoundKey( CardSuit.Infantry,	MarcherWeightClass.Light ), 	7 },
			{ new WalkSoundKey( CardSuit.Infantry,	MarcherWeightClass.Heavy ), 	2 },
		};

		/// <summary>
		/// Card art per faction, in constructor order flag, unit backdrop, part backdrop and bottom
		/// area. GetFactionArtSet reads it with the indexer, so any faction a card uses needs an
		/// entry; None maps to empty sprites.
		/// </summary>
		public static readonly Dictionary<CardFaction, FactionArtSet> FactionArt = new Dictionary<CardFaction, FactionArtSet>()
		{
			{ CardFaction.None,				new FactionArtSet( IW_GameConstants._emptySpriteName,	IW_GameConstants._emptySpriteName,		IW_GameConstants._emptySpriteName,			IW_GameConstants._emptySpriteName ) },
			{ CardFaction.EnglandFrance,	new FactionArtSet( "Cards_Full_Flags_England_France",	"Cards_Full_Backdrops_ArmyUnits",		"Cards_Full_Backdrops_ArmyParts", 			"Cards_Full_Bottom_Union" ) },
			{ CardFaction.Japan,			new FactionArtSet( "Cards_Full_Flags_Japan",			"Cards_Full_Backdrops_ExperimentalUnits","Cards_Full_Backdrops_ExperimentalParts","Cards_Full_Bottom_Experimental" ) },
			{ CardFaction.SovietUnion,		new FactionArtSet( "Cards_Full_Flags_SovietUnion", 		"Cards_Full_Backdrops_MercenaryUnits",	"Cards_Full_Backdrops_MercenaryParts","Cards_Full_Bottom_Mercenary" ) },
			{ CardFaction.China,			new FactionArtSet( "Cards_Full_Flags_China",			"Cards_Full_Backdrops_NativeUnits",		"Cards_Full_Backdrops_NativeParts",			"Cards_Full_Bottom_Native" ) },
			{ CardFaction.Germany,			new FactionArtSet( "Cards_Full_Flags_Germany", 			"Cards_Full_Backdrops_DmitryUnits",		"Cards_Full_Backdrops_DmitryParts",			"Cards_Full_Bottom_Dmitry" ) },
			{ CardFaction.America,			new FactionArtSet( "Cards_Full_Flags_America", 			"Cards_Full_Backdrops_FrenchUnits",		"Cards_Full_Backdrops_FrenchParts",			"Cards_Full_Bottom_French" ) },

		};

		/// <summary>
		/// Only EnglandFrance has an alternate set, differing in its bottom area; for any other
		/// faction GetFactionArtSet falls back to FactionArt when building the alternate (right
		/// team) art.
		/// </summary>
		public static readonly Dictionary<CardFaction, FactionArtSet> AlternateFactionArt = new Dictionary<CardFaction, FactionArtSet>()
		{
			{ CardFaction.EnglandFrance,	new FactionArtSet( "Cards_Full_Flags_England_France",	"Cards_Full_Backdrops_ArmyUnits",		"Cards_Full_Backdrops_ArmyParts",			"Cards_Full_Bottom_Confederate" ) },
		};

		/// <summary>
		/// Fixed art sets not tied to one faction; BuildCardScene uses DmitryBossFactionArt in
		/// place of the faction art for Ironclad cards with UseBossLayout.
		/// </summary>
		public static readonly FactionArtSet DiningRoomFactionArt	= new FactionArtSet( "Cards_Full_Flags_Union",			"Cards_Full_Backdrops_DiningRoom",		"Cards_Full_Backdrops_ArmyParts",			"Cards_Full_Bottom_Union" );
		public static readonly FactionArtSet SnowyFieldFactionArt	= new FactionArtSet( IW_GameConstants._emptySpriteName,	"Cards_Full_Backdrops_SnowyField",		"Cards_Full_Backdrops_SnowyField",			"Cards_Full_Bottom_None" );
		public static readonly FactionArtSet DmitryBossFactionArt	= new FactionArtSet( "Cards_Full_Flags_Germany",		"Cards_Full_Backdrops_DmitryBoss",		"Cards_Full_Backdrops_ArmyParts",			"Cards_Full_Bottom_Dmitry" );
		public static readonly FactionArtSet DmitryPlayerFactionArt	= new FactionArtSet( "Cards_Full_Flags_Germany",		"Cards_Full_Backdrops_DmitryUnitsPlayer",	"Cards_Full_Backdrops_DmitryParts",			"Cards_Full_Bottom_Dmitry" );
		public static readonly FactionArtSet DmitryPlayerInfantryFactionArt	= new FactionArtSet( "Cards_Full_Flags_Germany",		"Cards_Full_Backdrops_DmitryUnitsPlayerInfantry",	"Cards_Full_Backdrops_DmitryParts",			"Cards_Full_Bottom_Dmitry" );
		public static readonly FactionArtSet FrenchInfantryFactionArt	= new FactionArtSet( "Cards_Full_Flags_America",		"Cards_Full_Backdrops_FrenchUnitsInfantry",	"Cards_Full_Backdrops_FrenchParts",			"Cards_Full_Bottom_French" );

		// definitions based on weight class
		private static readonly Dictionary<WalkSoundKey, ISoundHandle> WalkSounds = new Dictionary<WalkSoundKey, ISoundHandle>()
		{
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Auxiliary ),	Sounds.Walk.Ironclad.Auxiliary },
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Light ), 	Sounds.Walk.Ironclad.Auxiliary },
			{ new WalkSoundKey( CardSuit.Ironclad,	MarcherWeightClass.Heavy ), 	Sounds.Walk.Ironclad.Auxiliary },
			{ new WalkSoundKey( CardSuit.Infantry,	MarcherWeightClass.Light ), 	Sounds.Walk.Infantry.Light },
			{ new WalkSoundKey( CardSuit.Infantry,	MarcherWeightClass.Heavy ), 	Sounds.Walk.Infantry.Light },
		};

		/// <summary>
		/// Action and Part cards and immobile marchers get the empty sound. Otherwise a random
		/// entry from the marcher's own WalkSounds is returned when it has them, else the shared
		/// sound for its suit and weight class.
		/// </summary>
		public ISoundHandle WalkSound
		{
			get
			{
				if (Suit.Equals(CardSuit.Action) || Suit.Equals(CardSuit.Part) || Marcher.Immobile)
					return SoundHandle.Empty;

				if (HasCustomWalkSound)
					return Marcher.WalkSounds.Value.GetRandom();
				else
					return WalkSounds[new WalkSoundKey(Suit, Marcher.WeightClass)];
			}
		}

		/// <summary>
		/// The delay is a frame index divided by 24; e.g. a FrameOfWalkSound of 12 gives 0.5, and
		/// the Infantry Heavy table entry of 2 gives about 0.083.
		/// </summary>
		public float WalkSoundDelay
		{
			get
			{
				if (HasCustomWalkSound)
					return (float)Marcher.FrameOfWalkSound / 24f;
				else
					return (float)WalkSoundDelays[new WalkSoundKey(Suit, Marcher.WeightClass)] / 24f;
			}
		}

		/// <summary>
		/// Four sprite names. BuildCardScene uses Flag for the widget's faction icon, UnitBackdrop
		/// or PartBackdrop for the card back depending on suit, and BottomArea for the bottom
		/// strip.
		/// </summary>
		public class FactionArtSet
		{
			public string Flag;
			public string UnitBackdrop;
			public string PartBackdrop;
			public string BottomArea;

			public FactionArtSet(string flag, string unitBackdrop, string partBackdrop, string bottomArea)
			{
				Flag		= flag;
				UnitBackdrop	= unitBackdrop;
				PartBackdrop	= partBackdrop;
				BottomArea		= bottomArea;
			}
		}

		/// <summary>
		/// Stats for Infantry and Ironclad units. The defaults give a plain unit that allows
		/// equipment, fades out on death, draws its unit UI and walks in from offscreen.
		/// </summary>
		public class MarcherStats
		{
			public bool AllowsEquipment = true;
			public Maybe<LegendaryIdentity>	Legendary			= Maybe.Nothing;
			public int						Health;
			public int						Speed;
			public int						Victory;
			public IroncladWar_GlobalConfig.ResourceKey						Animation;
			public IroncladWar_GlobalConfig.ResourceKey						AnimationAlternate;
			public IroncladWar_GlobalConfig.ResourceKey						AnimationSwappedStorySprite;
			public float					ChanceForSwappedStorySprite;
			public float					FadeOutDelay;
			public IroncladWar_GlobalConfig.ResourceKey						DeathAnimation;
			public IroncladWar_GlobalConfig.ResourceKey						BurningAnimation;
			public int						FrameOfWalkSound;
			public bool						PlayDeathSoundOnBloodsplode;
			public bool						PlayBloodyExplosionWhenTrampled;
			public Maybe<ISoundHandle[]>	WalkSounds			= Maybe.Nothing;
			public Maybe<ISoundHandle[]>	GenericHitSounds	= Maybe.Nothing;
			public Maybe<ISoundHandle[]>	DeathSounds			= Maybe.Nothing;
			public int						FrameOfDeploySound;
			public IroncladWar_GlobalConfig.ResourceKey						Head				=	IroncladWar_GlobalConfig.ResourceKey.Part_DefaultHead;

			public Impeller.EventList<SortedList<AnimationVariant, AnimationVariant>> HealthStateAnimations;
			public MarcherWeightClass						WeightClass;
			public ISoundHandle[]							UnionDeploySounds	= new[]{ SoundHandle.Empty };
			public ISoundHandle[]							ConfedDeploySounds	= new[]{ SoundHandle.Empty };
			/// <summary>
			/// The getter returns the union list unless it is null, and the confed list in that
			/// case; the setter writes the same array to both.
			/// </summary>
			public ISoundHandle[]							DeploySounds
			{
				get
				{
					return UnionDeploySounds ?? ConfedDeploySounds;
				}
				set
				{
					UnionDeploySounds = value;
					ConfedDeploySounds = value;
				}
			}
			public ISoundHandle								DeploySoundAdditional = SoundHandle.Empty;
			public Maybe<ISoundHandle>						DeploySoundAlternate = Maybe.Nothing;
			public ISoundHandle								DeploySoundAdditionalAlternate = SoundHandle.Empty;
			public bool						Armored;
			public bool						Invulnerable;
			public bool						PreventSecondaryParts;
			public bool						PreventManeuver;
			public int						RaidActionPoints;
			public bool						Immobile;
			public bool						GeneratesAP;
			public bool						Untrampleable;
			public bool						AlwaysBloodsplodesOnDeath;
			public bool						CanTrampleAbsolutelyEverything;
			public bool						FadeOutOnDeath	= true;
			public bool						CoalPowered;
			public bool						MovesBackward;
			public bool						PreventWalkOff;
			public bool						IsEarthmover;
			public bool						PlayExitAnimationOnVictory;
			public bool						LoseMatchUponDeath;
			public bool						UseBossLayout;
			public IW_MissionType[]			MissionsToEnableSwappedStorySprite = new IW_MissionType[0];
			public int 						FrameOfRetreatFlip;
			public DeployAnimation			DeployAnimation			= IroncladWar.DeployAnimation.WalkInFromOffscreen;
			public Maybe<Animation>			ExtraDeployAnimation	= Maybe.Nothing;
			public DeployAnimation			AlternateDeployAnimation= IroncladWar.DeployAnimation.WalkInFromOffscreen;
			public Impeller.Vector2			IdleFrameOffset			= Impeller.Vector2.Zero;
			public InterpFunc				MoveInterpFunc			= InterpFuncs.EaseInOut;
			public int						BountyVP;
			public bool						PreventAuras;
			public bool						UseTreeDamageEffectsShort;
			public bool						UseTreeDamageEffectsTall;
			public int						ExtraAttacks;
			public bool						OnDeployHealFriendlyInfantry;
			public bool						OnScoreGrantDamageBonus;
			public Dictionary<Direction, IW_CardType>	DeployOnDeath		= new Dictionary<Direction, IW_CardType>();
			public Maybe<IW_CardType>		PreEquipment		= Maybe.Nothing;
			public bool						PreventSelection;
			public bool						DrawUnitUI			= true;
			public Maybe<IW_TrapType>		TrapToDropWhenDestroyed = Maybe.Nothing;
		}

		/// <summary>
		/// Attack and modifier stats for a part or a unit's own attack. BuildCardScene shows a
		/// negative Damage under the heal label with its absolute value, e.g. -2 is shown as 2, and
		/// a Damage of 0 on a part gets the no-damage layout.
		/// </summary>
		public class EquipmentStats
		{
			public EquipmentSlot						Slot;
			public int						Damage;
			public AttackPriority			Priority;
			public IW_AttackRange			Range					= new IW_AttackRange("X");
			public IroncladWar_GlobalConfig.ResourceKey						Animation;
			public IroncladWar_GlobalConfig.ResourceKey						AnimationAlternate;
			public int						FrameOfMuzzleFlash		= -1;
			public int						FrameOfAttackSound;
			public bool						QuicklyStackAttackAnimations;
			public bool						SplashDamage;
			public bool						HitsAllTargetsInRange;
			public bool						StaggerMultipleHits;
			public bool						AttacksFriendsNotEnemies;
			public bool						EnablesFlagCapturing;
			public int						ReloadDuration;
			public int						SpeedModifier;
			public int						DamageModifier;
			public int						VictoryModifier;
			public bool						AddsArmor;
			public bool						AddsInvulnerability;
			public int						DamageToSelfPerTurn;
			public int						RedundantSystems;
			public bool						RemovedWhenUnitMoves;
			public bool						SuppressEquipAnimation;
			public bool						CanMineGoldVeins;
			public bool						IsFancy;
			public bool						IsMenacing;
			public int						MaxHealthModifier;
			public bool 					SetsUnitsOnFire		= false;
			public UnityEngine.Sprite		OverrideShadow1;
			public int						MuzzleFlashCount		= 1;
			public ISoundHandle[]			AttackSounds			= new[]{ SoundHandle.Empty };
			public ISoundHandle[]			ReloadSounds			= new[]{ SoundHandle.Empty };
			public Maybe<Animation>			EquipAnimation			= Maybe.Nothing;
			public float					DelayBetweenAttackAndHit= IW_Battlefield.DefaultDelayBetweenAttackAndHit;
			/// <summary>
			/// Nothing means no ammo limit; DescEquipment lists the ammo count only when this holds
			/// a value.
			/// </summary>
			public Maybe<int>				LimitedAmmo				= Maybe.Nothing;
			public bool						TargetsBots				= true;
			public bool						TargetsInfantry			= true;
			public IW_AuraType[]			AurasApplied			= new IW_AuraType[0];
			public Animation				HitAnimation			=	IroncladWar.Animation.UnitHitGenerically;
			public Maybe<Impeller.Sprite>	OverrideShadow			= Maybe.Nothing;
			public int 						ExtraAttacks;
			public bool						TargetsMobileUnitsOnly;
			public bool						EnableTurtleBehaviorForAI;
			public int						RequiredSquaresOnBoardForAI = 1;

			/// <summary>
			/// Frame numbers become delays by dividing by 24, as the walk sound delay does; e.g.
			/// frame 6 gives 0.25, and the default FrameOfMuzzleFlash of -1 gives about -0.042.
			/// </summary>
			public float MuzzleFlashDelay
			{
				get
				{
					return (float) FrameOfMuzzleFlash / 24f;
				}
			}

			public float AttackSoundDelay
			{
				get
				{
					return (float) FrameOfAttackSound / 24f;
				}
			}
		}

		/// <summary>
		/// One step of an upgrade chain. GetUpgradeDescendants follows UpgradedCard links for as
		/// long as each card has an Upgrade, and GetUpgradeText shows RequiredPoints raised to at
		/// least 1.
		/// </summary>
		public class UpgradeStats
		{
			public IW_CardType UpgradedCard;
			public int RequiredPoints;
			public AchievementEventType UpgradeEvent;
		}

		/// <summary>
		/// BuildCardScene gives Classical and Champion their own color and label; every other
		/// value, Ordinary and InternalUse included, keeps the ordinary color and an empty label.
		/// </summary>
		public enum QualityAndType
		{
			InternalUse = 0,
			Ordinary = 1,
			Classical = 2,
			Champion = 3,
		}
    }
}
