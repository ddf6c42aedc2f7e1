/*
 * Each turn, the artificial player decides which of its own marchers should move or halt and, when
 * allowed, plays one card picked at random from a filtered set of plays. Think first runs
 * StartAndStopMarchers and then FindAllSmartPlays. FindAllSmartPlays builds every legal
 * card-and-target combination through FindAllPossiblePlays and the recursive
 * AddValidPlaysForTarget, then keeps only the combinations that pass a per-suit list of Rule
 * delegates, checked in order by EvaluateRules. The only state held between calls is
 * lastLaneIroncladDeployedTo, which Think writes after an Ironclad row deployment and the
 * same-lane rule reads. ReactPhaseStart clears the battlefield flag that FindAllSmartPlays checks
 * before allowing Maneuver plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// Implements the AI player interface. The class keeps a single piece of state, the last
	/// Ironclad lane, so every call otherwise works only from the battlefield and player queries
	/// passed in.
	/// </summary>
	public sealed class IW_SmartPlayer :
		IW_IArtificialPlayer
	{
		//===============================//
		// Public Types                  //
		//===============================//

		public delegate RuleOutcome Rule(
			IBattlefieldQueries battlefield,
			IW_IPlayerQueries player,
			IW_PendingBattlefieldAction proposedAction);

		//===============================//
		// Public Methods                //
		//===============================//

		public IW_SmartPlayer()
		{
			//Nothing to construct
		}

		/// <summary>
		/// Clears the per-turn Maneuver flag so that the WarehouseSentry filter in
		/// FindAllSmartPlays starts each phase unblocked. Nothing else is reset here, so
		/// lastLaneIroncladDeployedTo carries over from one phase to the next.
		/// </summary>
		public void ReactPhaseStart(
			IBattlefieldQueries battlefield,
			IW_IPlayerQueries player)
		{
			battlefield.ManeuveredWarehouseSentryThisTurn = false;
		}
		
		/// <summary>
		/// Plays at most one card per call. Marcher orders are issued before the hand check, so
		/// units are still started and stopped when the hand is empty or card play is not allowed.
		/// </summary>
		public void Think(
			bool allowedToPlayCards,
			IW_IPlayerCommands availableActions,
			IBattlefieldQueries battlefield,
			IW_IPlayerQueries player)
		{
			// Uses the battlefield's generator rather than a local one, so the choice below is
			// drawn from the shared game randomness.
			RandomGenerator rng = battlefield.RandomGenerator;
			
			// Runs before the early return so movement decisions happen on every call.
			StartAndStopMarchers(availableActions, battlefield, player);
			
			ReadOnlyList<IW_CardInstance> cards_in_hand = player.GetCardsInHand();
			if (cards_in_hand.Count == 0 || !allowedToPlayCards)
			{
				return;
			}
			
			List<IW_PendingBattlefieldAction> allowed_plays = FindAllSmartPlays(battlefield, player);
			if (allowed_plays.Count > 0)
			{
				// Every surviving play has the same chance of being picked. If no play passes the
				// rules, nothing is played this call.
				IW_PendingBattlefieldAction play = rng.Choice(allowed_plays);
				availableActions.PlayCard(play.PendingCard, play.Targets);
				
				// The lane is recorded only when the team's spawn area spans more than one row and
				// the play is an Ironclad aimed at a row. With a single spawn row the field stays
				// unchanged, so the same-lane rule never blocks anything.
				if (battlefield.GameplaySettings.TeamSpawnAreas[player.Team].Y.Length > 1 &&
					play.PendingCard.Type.Suit == CardSuit.Ironclad &&
					play.Targets.Length > 0 &&
					play.Targets.First() is IW_BattlefieldTargetRow)
				{
					// Stores the row index J, which Rule_Deploy_DontDeployToTheSameLaneTwiceInARow
					// compares against on later turns.
					lastLaneIroncladDeployedTo = (play.Targets.First() as IW_BattlefieldTargetRow).J;
				}
			}
		}

		/// <summary>
		/// Picks Stop or Go for each of the player's marchers by running a fixed series of checks
		/// that overwrite one shared value. Later checks therefore win over earlier ones: an
		/// adjacent artillery marker stops a unit, standing on one makes it go again, and the
		/// checks for mission, action points and boss type override everything. Puzzle mode issues
		/// no orders at all.
		/// </summary>
		private void StartAndStopMarchers(IW_IPlayerCommands availableActions, IBattlefieldQueries battlefield, IW_IPlayerQueries player)
		{
			if (battlefield.GameMode == GameMode.Puzzle)
			{
				return;
			}
			// Collects the marchers by owner ID and materializes them, so the command calls below
			// do not run against a live query over battlefield.Things.
			IW_MarcherAndLocation[] my_marchers = battlefield.Things.Where(x => x.Marcher.OwnerPlayerID == player.PlayerID).ToArray();
			foreach (var thing in my_marchers)
			{
				// Go is the default. Any marcher that triggers none of the checks below keeps
				// advancing.
				StopOrGo stopOrGo = StopOrGo.Go;
				
				// Marchers with a primary weapon and positive effective damage stop when an enemy
				// is within range.
				if (thing.Marcher.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary) && thing.Marcher.MarcherAspect.EffectiveDamage > 0)
				{
					// Leaves out the offset (1, 0), so an enemy reachable only at that offset does
					// not cause a stop.
					var attackableEnemyOffsets = thing.Marcher.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.Range.Offsets.Where(offset => offset != new Index2(1, 0));
					var attackableEnemies = battlefield.GetMarchersInArbitraryRangeOfMarcher(thing.Marcher, attackableEnemyOffsets).Where(x => x.Marcher.IsEnemyOf(thing.Marcher));
					if (thing.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad)
					{
						// Ironclads ignore enemy Infantry in their own lane (same J). The check
						// near the end then sends them forward onto such Infantry.
						attackableEnemies = attackableEnemies.Where(x => x.Marcher.MarcherAspect.MarcherStats.Suit != CardSuit.Infantry || x.Location.J != thing.Location.J);
					}
					// A single reachable enemy is enough to stop.
					if (attackableEnemies.Count() > 0)
					{
						stopOrGo = StopOrGo.Stop;
					}
				}
				
				// Turtle behaviour compares how many of the weapon's target squares lie on the
				// board now with how many would after one more step forward. If, for a left-team
				// marcher at I=5 with offsets (1,0), (2,0) and (3,0), squares 6 to 8 exist but 9
				// does not, the counts are 3 and 2, so the marcher stops.
				if (thing.Marcher.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary))
				{
					if (thing.Marcher.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.EnableTurtleBehaviorForAI)
					{
						var myWeapon = thing.Marcher.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment;
						// Left-team offsets point toward higher I, and right-team offsets are
						// mirrored by flipping the sign of I. J is never mirrored.
						int offsetReflectionX = thing.Marcher.MarcherAspect.Team == TeamChoice.LeftTeam ? 1 : -1;
						int numSquaresThatSMOsWeaponCanReach = myWeapon.Range.Offsets
							.Select(x => thing.Location + new Index2(offsetReflectionX * x.I, x.J))
							.Where(location => battlefield.GetSquare(location).HasValue).Count();
						int numSquaresThatSMOsWeaponCanReachIfYouAddOneSquareToIt = myWeapon.Range.Offsets
							.Select(x => thing.Location + new Index2(offsetReflectionX * x.I, x.J) + new Index2(offsetReflectionX, 0))
							.Where(location => battlefield.GetSquare(location).HasValue).Count();
						if (numSquaresThatSMOsWeaponCanReachIfYouAddOneSquareToIt < numSquaresThatSMOsWeaponCanReach)
						{
							stopOrGo = StopOrGo.Stop;
						}
					}
				}
				
				// Infantry standing on a Mortar trap stops there.
				if (thing.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
				{
					Maybe<IW_BattlefieldSquare> thingSquare = battlefield.GetSquare(thing.Location);
					if (thingSquare.HasValue)
					{
						if (thingSquare.Value.TrapState.HasValue)
						{
							if (thingSquare.Value.TrapState.Value.Type == IW_TrapTypes.Mortar)
							{
								stopOrGo = StopOrGo.Stop;
							}
						}
					}
				}
				
				// Infantry and any marcher able to mine gold veins stop on a GoldVein trap.
				if (thing.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry || thing.Marcher.MarcherAspect.CanMineGoldVeins)
				{
					Maybe<IW_BattlefieldSquare> thingSquare = battlefield.GetSquare(thing.Location);
					if (thingSquare.HasValue)
					{
						if (thingSquare.Value.TrapState.HasValue)
						{
							if (thingSquare.Value.TrapState.Value.Type == IW_TrapTypes.GoldVein)
							{
								stopOrGo = StopOrGo.Stop;
							}
						}
					}
				}
				
				// A marcher whose secondary slot holds Camouflage stops if any enemy with
				// effective damage exactly 1 has it inside that enemy's primary range.
				if (thing.Marcher.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Secondary))
				{
					if (thing.Marcher.MarcherAspect.Equipment[EquipmentSlot.Secondary].Card == IW_CardTypes.Camouflage)
					{
						foreach (var enemy in battlefield.Things.Select(x => x.Marcher).Where(x => x.IsEnemyOf(thing.Marcher) && x.MarcherAspect.EffectiveDamage == 1))
						{
							var enemiesInRangeOfThisEnemy = battlefield.GetMarchersInArbitraryRangeOfMarcher(enemy, enemy.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.Range.Offsets);
							if (enemiesInRangeOfThisEnemy.Any(x => x.Marcher == thing.Marcher))
							{
								stopOrGo = StopOrGo.Stop;
							}
						}
					}
				}
				
				if (thing.Marcher.MarcherAspect.MarcherStats == IW_CardTypes.FranksIronclad)
				{
					const int indexBeforeSpawn = 8;
					if (thing.Location.I < indexBeforeSpawn)
					{
						Maybe<IW_BattlefieldSquare> imSquare = battlefield.GetSquare(thing.Location + Index2.UnitI);
						if (imSquare.HasValue)
						{
							if (!imSquare.Value.Item.HasValue)
							{
								stopOrGo = StopOrGo.Stop;
							}
						}
					}
				}
				
				// A right-team VisionaryShell stops once it reaches column 2 or lower.
				if (thing.Marcher.MarcherAspect.MarcherStats == IW_CardTypes.VisionaryShell && thing.Marcher.MarcherAspect.Team == TeamChoice.RightTeam && thing.Location.I <= 2)
				{
					stopOrGo = StopOrGo.Stop;
				}
				
				// Overrides every earlier stop. A left-team marcher in column 0 or a right-team
				// marcher in column 8 always starts moving, unless a later check changes it again.
				if ((thing.Marcher.MarcherAspect.Team == TeamChoice.LeftTeam && thing.Location.I == 0) || (thing.Marcher.MarcherAspect.Team == TeamChoice.RightTeam && thing.Location.I == 8))
				{
					stopOrGo = StopOrGo.Go;
				}
				
				// The square ahead is found with the team's facing. An artillery marker there
				// halts the marcher.
				Maybe<IW_BattlefieldSquare> adjSquare = battlefield.GetSquare(thing.Location + thing.Marcher.MarcherAspect.Team.Facing().ToIndex2());
				if (adjSquare.HasValue)
				{
					if (adjSquare.Value.TrapState.HasValue)
					{
						if (adjSquare.Value.TrapState.Value.Type == IW_TrapTypes.ArtilleryMarker)
						{
							stopOrGo = StopOrGo.Stop;
						}
					}
				}
				
				// A marcher already standing on an artillery marker is sent on, overriding the
				// halt just above.
				Maybe<IW_BattlefieldSquare> onSqaure = battlefield.GetSquare(thing.Location);
				if (onSqaure.HasValue)
				{
					if (onSqaure.Value.TrapState.HasValue)
					{
						if (onSqaure.Value.TrapState.Value.Type == IW_TrapTypes.ArtilleryMarker)
						{
							stopOrGo = StopOrGo.Go;
						}
					}
				}
				
				// Marchers that cannot capture flags move off flags that belong to no team.
				if (!thing.Marcher.MarcherAspect.CanCaptureFlags)
				{
					Maybe<IW_BattlefieldSquare> oSquare = battlefield.GetSquare(thing.Location);
					if (oSquare.HasValue)
					{
						if (oSquare.Value.TrapState.HasValue)
						{
							if (oSquare.Value.TrapState.Value.Type == IW_TrapTypes.Flag)
							{
								if (!oSquare.Value.TrapState.Value.Team.HasValue)
								{
									stopOrGo = StopOrGo.Go;
								}
							}
						}
					}
				}
				
				// Infantry moves toward the first square ahead when that square holds a flag not
				// owned by its own team, including flags owned by no team.
				if (thing.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
				{
					Maybe<IW_BattlefieldSquare> s2 = battlefield.GetSquaresAheadOfMarcher(thing.Marcher).FirstOrNothing();
					if (s2.HasValue)
					{
						if (s2.Value.TrapState.HasValue)
						{
							if (s2.Value.TrapState.Value.Type == IW_TrapTypes.Flag)
							{
								if (!s2.Value.TrapState.Value.Team.ValueEquals(thing.Marcher.MarcherAspect.Team))
								{
									stopOrGo = StopOrGo.Go;
								}
							}
						}
					}
				}
				
				// Ironclads advance onto enemy Infantry directly ahead. This matches the exclusion
				// in the range check above.
				if (thing.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad)
				{
					Maybe<IW_BattlefieldSquare> s2 = battlefield.GetSquaresAheadOfMarcher(thing.Marcher).FirstOrNothing();
					if (s2.HasValue && s2.Value.Item.HasValue)
					{
						if (s2.Value.Item.Value.MarcherAspect.Team != thing.Marcher.MarcherAspect.Team && s2.Value.Item.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
						{
							stopOrGo = StopOrGo.Go;
						}
					}
				}
				
				// On this mission every marcher always moves.
				if (battlefield.Mission == IW_MissionTypes.HoustonTX)
				{
					stopOrGo = StopOrGo.Go;
				}
				
				// With 15 or more action points, every marcher moves regardless of the earlier
				// checks.
				if (player.AvailableActionPoints >= 15)
				{
					stopOrGo = StopOrGo.Go;
				}
				
				// Both boss types always move. This is the last override, so no other check can
				// stop them.
				if ((thing.Marcher.MarcherAspect.MarcherStats == IW_CardTypes.FortPhantomBoss) || (thing.Marcher.MarcherAspect.MarcherStats == IW_CardTypes.FortPhantomBossInvisibleSegment))
				{
					stopOrGo = StopOrGo.Go;
				}
				
				// An order is sent for every owned marcher on each call, even if it is already in
				// that state.
				availableActions.StartOrStopMarcher(thing.Marcher, stopOrGo);
			}
		}
		
		
		
		/// <summary>
		/// Row index of the last Ironclad row deployment made by Think. It is Nothing until the
		/// first such play, and nothing in this class resets it afterwards.
		/// </summary>
		private Maybe<int> lastLaneIroncladDeployedTo = Maybe.Nothing;
		
		/// <summary>
		/// Filters the legal plays down to those the AI wants. Action cards are judged only by the
		/// card's own Rule. Infantry, Ironclad and Part cards must pass a suit-specific list of
		/// generic rules followed by the card's own Rule. Cards of any other suit are never added.
		/// </summary>
		private List<IW_PendingBattlefieldAction> FindAllSmartPlays(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState)
		{
			List<IW_PendingBattlefieldAction> smart_plays = new List<IW_PendingBattlefieldAction>();
			List<IW_PendingBattlefieldAction> valid_plays = FindAllPossiblePlays(battlefieldState, playerState);
			foreach (IW_PendingBattlefieldAction proposed_action in valid_plays)
			{

				// While the battlefield flag is set, Maneuver plays aimed at a WarehouseSentry are
				// skipped. The first target is read as an entity target.
				if (battlefieldState.ManeuveredWarehouseSentryThisTurn && proposed_action.PendingCard.Type == IW_CardTypes.Maneuver && IW_CardTypes.WarehouseSentry == ((proposed_action.Targets[0] as IW_BattlefieldTargetEntity).Entity.MarcherAspect.MarcherStats))
					continue;

				switch (proposed_action.PendingCard.Type.Suit)
				{
					case CardSuit.Action:
						if (proposed_action.PendingCard.Type.Rule(battlefieldState, playerState, proposed_action) == RuleOutcome.Play)
						{
							smart_plays.Add(proposed_action);
						}
						break;
						
					case CardSuit.Infantry:
						// The card's own Rule comes last. Because EvaluateRules stops at the first
						// rejection, the card rule runs only if all generic infantry rules passed.
						var infantry_rules = new IW_SmartPlayer.Rule[]
						{
							Rule_Deploy_PreferLanesWithUncapturedPoints,
							Rule_Deploy_DontDeployImmobileUnitsToCapturePointLanes,
							Rule_Deploy_PreferLanesWithUnitAdvantage,
							Rule_Deploy_DontDeployInvalidLegendaryUnits,
							Rule_Deploy_PutInfantryBehindFranksIronclads,
							proposed_action.PendingCard.Type.Rule
						};
						if (EvaluateRules(battlefieldState, playerState, proposed_action, infantry_rules) == RuleOutcome.Play)
						{
							smart_plays.Add(proposed_action);
						}
						break;
						
					case CardSuit.Ironclad:
						// Only the same-lane rule is an instance method, because it reads
						// lastLaneIroncladDeployedTo. The other rules are static.
						var ironclad_rules = new IW_SmartPlayer.Rule[]
						{
							Rule_Deploy_DontDeployToTheSameLaneTwiceInARow,
							Rule_Deploy_DontDeployInvalidLegendaryUnits,
							proposed_action.PendingCard.Type.Rule
						};
						if (EvaluateRules(battlefieldState, playerState, proposed_action, ironclad_rules) == RuleOutcome.Play)
						{
							smart_plays.Add(proposed_action);
						}
						break;
						
					case CardSuit.Part:
						// Part rules read the first target as an entity and check its slot, its
						// range coverage and its column.
						var part_rules = new IW_SmartPlayer.Rule[]
						{
							Rule_Part_DontSwitchWeapons,
							Rule_Part_RangeMustBeOnBattlefield,
							Rule_Part_DontEquipPartsInLastColumn,
							proposed_action.PendingCard.Type.Rule
						};
						if (EvaluateRules(battlefieldState, playerState, proposed_action, part_rules) == RuleOutcome.Play)
						{
							smart_plays.Add(proposed_action);
						}
						break;
				}
			}
			return smart_plays;
		}
				
		/// <summary>
		/// Combines rules as a short-circuit AND: the first DoNotPlay ends evaluation, so later
		/// rules are not called. An empty array yields Play.
		/// </summary>
		private RuleOutcome EvaluateRules(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction, IW_SmartPlayer.Rule[] rules)
		{
			for (int i = 0; i < rules.Length; ++i)
			{
				IW_SmartPlayer.Rule rule = rules[i];
				if (rule(battlefieldState, playerState, proposedAction) == RuleOutcome.DoNotPlay)
				{
					return RuleOutcome.DoNotPlay;
				}
			}
			return RuleOutcome.Play;
		}

		/// <summary>
		/// Returns all valid plays available to the player. Validity is defined in terms of the game rules;
		/// this does not take AI strategy into account whatsoever.
		/// </summary>
		private static List<IW_PendingBattlefieldAction> FindAllPossiblePlays(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState)
		{
			// Cards with no cost are skipped, as are cards costing more than the available action
			// points.
			List<IW_PendingBattlefieldAction> allowed_plays = new List<IW_PendingBattlefieldAction>();
			ReadOnlyList<IW_CardInstance> hand = playerState.GetCardsInHand();
			foreach (IW_CardInstance card in hand)
			{
				if (card.Type.Cost.HasValue && card.Type.Cost.Value <= playerState.AvailableActionPoints)
				{
					// One slot per target enumerator. The recursion below fills the slots in order
					// from index 0.
					IW_IBattlefieldTarget[] targets = new IW_IBattlefieldTarget[card.Type.TargetEnumerators.Length];
					AddValidPlaysForTarget(targets, card, 0, battlefieldState, playerState, allowed_plays);
				}
			}
			return allowed_plays;
		}

		/// <summary>
		/// This works by binding the first target for a card and then recursing to the next target until all targets are bound.
		/// Once all targets are bound, we have a valid play.
		/// </summary>
		private static void AddValidPlaysForTarget(
			IW_IBattlefieldTarget[] targets,
			IW_CardInstance card,
			int targetEntry,
			IBattlefieldQueries battlefield,
			IW_IPlayerQueries player,
			List<IW_PendingBattlefieldAction> plays)
		{
			// Each enumerator receives only the targets already bound (Take(targetEntry)), so
			// later targets can depend on earlier choices. An enumerator that yields nothing ends
			// that branch with no play.
			IEnumerable<IW_IBattlefieldTarget> validTargets =
				card.Type.TargetEnumerators[targetEntry](card.Type, battlefield, player, targets.Take(targetEntry));
			foreach (IW_IBattlefieldTarget target in validTargets)
			{
				targets[targetEntry] = target;
				// When the last slot is filled, the play gets its own copy of the array, because
				// this loop keeps overwriting the same slot for the next target.
				if (targetEntry == card.Type.TargetEnumerators.Length - 1)
				{
					plays.Add(new IW_PendingBattlefieldAction(card, player.PlayerID, (IW_IBattlefieldTarget[])targets.Clone()));
				}
				else
				{
					// The deeper call gets a copy, so its writes to later slots cannot disturb
					// this level. For example, a card with two enumerators yielding 2 and then 3
					// targets gives 6 plays.
					AddValidPlaysForTarget((IW_IBattlefieldTarget[])targets.Clone(), card, targetEntry + 1, battlefield, player, plays);
				}
			}
		}

		/// <summary>
		/// In DLC2 missions 1, 2 and 6 this rule always allows. Once a lane has been recorded, an
		/// Ironclad row deployment to that same J is rejected. Before any Ironclad has been
		/// recorded, the BatonRougeLA missions allow Ironclad row deployments only to row 1.
		/// </summary>
		private RuleOutcome Rule_Deploy_DontDeployToTheSameLaneTwiceInARow(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			if (battlefieldState.Mission == IW_MissionTypes.DLC2_Mission1
				|| battlefieldState.Mission == IW_MissionTypes.DLC2_Mission2
				|| battlefieldState.Mission == IW_MissionTypes.DLC2_Mission6)
			{
				return RuleOutcome.Play;
			}

			if (lastLaneIroncladDeployedTo.HasValue)
			{
				if (proposedAction.PendingCard.Type.Suit == CardSuit.Ironclad &&
					proposedAction.Targets.Length > 0 &&
					proposedAction.Targets.First() is IW_BattlefieldTargetRow &&
					(proposedAction.Targets.First() as IW_BattlefieldTargetRow).J == lastLaneIroncladDeployedTo.Value)
				{
					return RuleOutcome.DoNotPlay;
				}
			}
			else
			{
				if (battlefieldState.Mission == IW_MissionTypes.BatonRougeLA ||
					battlefieldState.Mission == IW_MissionTypes.NewGamePlus_BatonRougeLA)
				{
					if (proposedAction.PendingCard.Type.Suit == CardSuit.Ironclad &&
						proposedAction.Targets.Length > 0 &&
						proposedAction.Targets.First() is IW_BattlefieldTargetRow &&
						(proposedAction.Targets.First() as IW_BattlefieldTargetRow).J != 1)
					{
						return RuleOutcome.DoNotPlay;
					}
				}
			}

			return RuleOutcome.Play;
		}

		/// <summary>
		/// Rejects immobile Infantry or Ironclad deployments to any lane holding a Flag, Mortar or
		/// GoldVein marker, whichever team owns it.
		/// </summary>
		private static RuleOutcome Rule_Deploy_DontDeployImmobileUnitsToCapturePointLanes(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			// Only worried about deploying Infantry or Ironclad units here.
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Infantry &&
				proposedAction.PendingCard.Type.Suit != CardSuit.Ironclad)
			{
				return RuleOutcome.Play;
			}

			// Not worried about Marchers that can move. This is to protect Devastators, Artillery, etc.
			if (!proposedAction.PendingCard.Type.Marcher.Immobile)
			{
				return RuleOutcome.Play;
			}

			// No location (shouldn't be able to happen but who knows), just return
			Maybe<Index2> maybeDeployLocation = IW_CardType.GetDeployLocation(proposedAction.PendingCard.Type, battlefieldState, playerState, proposedAction.Targets);
			if (!maybeDeployLocation.HasValue)
			{
				return RuleOutcome.Play;
			}

			// Query every square that has a trap on it and that trap is actually a marker
			Index2[] markerLocations = battlefieldState.Squares
				.Where(x => x.Square.TrapState.HasValue)
				.Where(x => x.Square.TrapState.Value.Type == IW_TrapTypes.Flag || x.Square.TrapState.Value.Type == IW_TrapTypes.Mortar || x.Square.TrapState.Value.Type == IW_TrapTypes.GoldVein)
				.Where(x => x.Location.J == maybeDeployLocation.Value.J)
				.Select(x => x.Location)
				.ToArray();

			// Only deploy here if there are no markers
			if (markerLocations.Length == 0)
			{
				return RuleOutcome.Play;
			}

			return RuleOutcome.DoNotPlay;
		}

		/// <summary>
		/// Finds the Flag, Mortar and GoldVein markers not owned by the player's team and allows
		/// deployment only to lanes that have one in the column nearest that team's side. For
		/// example, a left team facing unowned markers at (3,0) and (5,2) picks column 3, so only
		/// lane 0 passes.
		/// </summary>
		private static RuleOutcome Rule_Deploy_PreferLanesWithUncapturedPoints(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			// Only worried about deploying Infantry or Ironclad units here.
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Infantry &&
				proposedAction.PendingCard.Type.Suit != CardSuit.Ironclad)
			{
				return RuleOutcome.Play;
			}

			// No location (shouldn't be able to happen but who knows), just return
			Maybe<Index2> maybeDeployLocation = IW_CardType.GetDeployLocation(proposedAction.PendingCard.Type, battlefieldState, playerState, proposedAction.Targets);
			if (!maybeDeployLocation.HasValue)
			{
				return RuleOutcome.Play;
			}

			// These card types skip the lane preference and may deploy anywhere.
			if (proposedAction.PendingCard.Type == IW_CardTypes.Gunslinger
				|| proposedAction.PendingCard.Type == IW_CardTypes.Technician
				|| proposedAction.PendingCard.Type == IW_CardTypes.TechnicianFree
				|| proposedAction.PendingCard.Type == IW_CardTypes.Voltigeur)
			{
				return RuleOutcome.Play;
			}

			// Query every square that has a trap on it and that trap is actually a capture point
			Index2[] uncapturedFlagLocations = battlefieldState.Squares
				.Where(x => x.Square.TrapState.HasValue)
				.Where(x => x.Square.TrapState.Value.Type == IW_TrapTypes.Flag || x.Square.TrapState.Value.Type == IW_TrapTypes.Mortar || x.Square.TrapState.Value.Type == IW_TrapTypes.GoldVein)
				.Where(x => !x.Square.TrapState.Value.Team.ValueEquals(playerState.Team))
				.Select(x => x.Location)
				.ToArray();

			// Only deploy here if there are flags to capture
			if (uncapturedFlagLocations.Length == 0)
			{
				return RuleOutcome.Play;
			}

			// The left team takes the lowest column and the right team the highest, picking the
			// marker closest to the team's own side.
			int deployColumn;
			if (playerState.Team == TeamChoice.LeftTeam)
			{
				deployColumn = uncapturedFlagLocations.Select(x => x.I).Min();
			}
			else
			{
				deployColumn = uncapturedFlagLocations.Select(x => x.I).Max();
			}

			// The match needs both the chosen column and the deploy lane. A lane whose markers lie
			// only in other columns is rejected.
			if (uncapturedFlagLocations.Contains(new Index2(deployColumn, maybeDeployLocation.Value.J)))
			{
				return RuleOutcome.Play;
			}

			return RuleOutcome.DoNotPlay;
		}

		/// <summary>
		/// Rejects a legendary card when an entity with the same Legendary value is already on the
		/// board. Only right-team entities are counted.
		/// </summary>
		private static RuleOutcome Rule_Deploy_DontDeployInvalidLegendaryUnits(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			if (!proposedAction.PendingCard.Type.Marcher.Legendary.HasValue)
			{
				return RuleOutcome.Play;
			}

			// Scans every square holding an item and compares each entity's Legendary value with
			// the card's.
			int count = battlefieldState.Squares
								.Where(square => square.Square.Item.HasValue)
								.Select(square => square.Square.Item.Value)
								.Where
								(
									entity => entity.MarcherAspect.MarcherStats.Marcher.Legendary.ValueEquals(proposedAction.PendingCard.Type.Marcher.Legendary.Value) &&
									entity.MarcherAspect.Team == TeamChoice.RightTeam
								)
								.Count();
			if (count > 0)
			{
				return RuleOutcome.DoNotPlay;
			}

			return RuleOutcome.Play;
		}

		/// <summary>
		/// Applies only to the two militia cards in DLC1_Mission2. They may deploy only to a row
		/// whose column-7 square holds a FranksIronclad. The first target must be a row target.
		/// </summary>
		private static RuleOutcome Rule_Deploy_PutInfantryBehindFranksIronclads(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			if (battlefieldState.Mission != IW_MissionTypes.DLC1_Mission2)
			{
				return RuleOutcome.Play;
			}

			if (proposedAction.PendingCard.Type != IW_CardTypes.MusketMilitia && proposedAction.PendingCard.Type != IW_CardTypes.ShotgunMilitia)
			{
				return RuleOutcome.Play;
			}

			int laneIndex = Verify.RequireType<IW_BattlefieldTargetRow>(proposedAction.Targets[0]).J;
			Maybe<IW_BattlefieldSquare> square = battlefieldState.GetSquare(new Index2(7, laneIndex));
			if (square.HasValue && square.Value.Item.HasValue && square.Value.Item.Value.MarcherAspect.MarcherStats == IW_CardTypes.FranksIronclad)
			{
				return RuleOutcome.Play;
			}

			return RuleOutcome.DoNotPlay;
		}

		/// <summary>
		/// Rejects deployments to lanes where the advantage is below THRESHOLD. With 1 friendly and
		/// 3 enemy units the result is -2, so the deployment is rejected. With 1 against 2 the
		/// result is -1, so it is allowed.
		/// </summary>
		private static RuleOutcome Rule_Deploy_PreferLanesWithUnitAdvantage(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, IW_PendingBattlefieldAction proposedAction)
		{
			// Only worried about deploying Infantry or Ironclad units here.
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Infantry &&
				proposedAction.PendingCard.Type.Suit != CardSuit.Ironclad)
			{
				return RuleOutcome.Play;
			}

			// No location (shouldn't be able to happen but who knows), just return
			Maybe<Index2> maybeDeployLocation = IW_CardType.GetDeployLocation(proposedAction.PendingCard.Type, battlefieldState, playerState, proposedAction.Targets);
			if (!maybeDeployLocation.HasValue)
			{
				return RuleOutcome.Play;
			}

			// Arbitrary, but if I go too negative then the AI has a harder and harder time with winning defensive lanes
			// after enemies play legendaries (and generally are better when they have more units)
			const int THRESHOLD = -1;
			if (CalculateRelativeAdvantage(battlefieldState, playerState, maybeDeployLocation.Value.J) < THRESHOLD)
			{
				return RuleOutcome.DoNotPlay;
			}

			return RuleOutcome.Play;
		}

		/// <summary>
		/// Rejects a part when the target already has anything in that part's slot, whatever is
		/// equipped there.
		/// </summary>
		static RuleOutcome Rule_Part_DontSwitchWeapons(IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction proposedAction)
		{
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Part)
			{
				return RuleOutcome.Play;
			}

			IW_Entity targetEntity = Verify.RequireType<IW_BattlefieldTargetEntity>(proposedAction.Targets[0]).Entity;
			EquipmentSlot partSlot = proposedAction.PendingCard.Type.Equipment.Slot;
			if (targetEntity.MarcherAspect.Equipment.ContainsKey(partSlot))
			{
				//Pretty hacky, but the way to really get this right is to replicate validate outcome for what the marcher actually has
				//if we're adding parts, then this should be effectively a diff
				return RuleOutcome.DoNotPlay;
			}

			return RuleOutcome.Play;
		}

		/// <summary>
		/// Applies to primary-slot parts only. A target with no board position is rejected.
		/// Otherwise the part's offsets are mirrored by team as in StartAndStopMarchers, and the
		/// number of on-board squares they reach must be at least RequiredSquaresOnBoardForAI.
		/// </summary>
		static RuleOutcome Rule_Part_RangeMustBeOnBattlefield(IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction proposedAction)
		{
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Part || proposedAction.PendingCard.Type.Equipment.Slot != EquipmentSlot.Primary)
			{
				return RuleOutcome.Play;
			}

			IW_Entity targetEntity = Verify.RequireType<IW_BattlefieldTargetEntity>(proposedAction.Targets[0]).Entity;
			Maybe<Index2> marcherLocation = battlefield.GetPositionOfEntity(targetEntity);
			if (!marcherLocation.HasValue)
			{
				return RuleOutcome.DoNotPlay;
			}

			IW_CardType.EquipmentStats part = proposedAction.PendingCard.Type.Equipment;
			int offsetReflectionX = targetEntity.MarcherAspect.Team == TeamChoice.LeftTeam ? 1 : -1;

			int numSquaresThatSMOsWeaponCanReach = part.Range.Offsets
				.Select(x => marcherLocation.Value + new Index2(offsetReflectionX * x.I, x.J))
				.Where(location => battlefield.GetSquare(location).HasValue).Count();
			if (numSquaresThatSMOsWeaponCanReach >= proposedAction.PendingCard.Type.Equipment.RequiredSquaresOnBoardForAI)
			{
				return RuleOutcome.Play;
			}
			else
			{
				return RuleOutcome.DoNotPlay;
			}
		}

		/// <summary>
		/// Rejects parts for a unit not on the board, or for one standing in column 8 (left team)
		/// or column 0 (right team).
		/// </summary>
		static RuleOutcome Rule_Part_DontEquipPartsInLastColumn(IBattlefieldQueries battlefield, IW_IPlayerQueries player, IW_PendingBattlefieldAction proposedAction)
		{
			if (proposedAction.PendingCard.Type.Suit != CardSuit.Part)
			{
				return RuleOutcome.Play;
			}

			IW_Entity targetEntity = Verify.RequireType<IW_BattlefieldTargetEntity>(proposedAction.Targets[0]).Entity;
			Maybe<Index2> marcherLocation = battlefield.GetPositionOfEntity(targetEntity);
			if (!marcherLocation.HasValue)
			{
				return RuleOutcome.DoNotPlay;
			}

			if ((targetEntity.MarcherAspect.Team == TeamChoice.LeftTeam && marcherLocation.Value.I == 8) ||
				(targetEntity.MarcherAspect.Team == TeamChoice.RightTeam && marcherLocation.Value.I == 0))
			{
				return RuleOutcome.DoNotPlay;
			}

			return RuleOutcome.Play;
		}

		/// <summary>
		/// Counts marchers in the given lane whose stats allow equipment: +1 for each on the
		/// player's team and -1 for each on any other. An empty lane gives 0. It is public and
		/// static, so it depends only on its arguments.
		/// </summary>
		public static int CalculateRelativeAdvantage(IBattlefieldQueries battlefieldState, IW_IPlayerQueries playerState, int laneIndex)
		{
			IEnumerable<IW_Entity> entitiesInLane = battlefieldState.Things
				.Where(x => x.Location.J == laneIndex)
				.Select(x => x.Marcher)
				.Where(x => x.MarcherAspect.MarcherStats.Marcher.AllowsEquipment);

			int multiplier = 0;
			foreach (IW_Entity entity in entitiesInLane)
			{
				if (entity.MarcherAspect.Team != playerState.Team)
				{
					multiplier--;
				}
				else
				{
					multiplier++;
				}
			}

			return multiplier;
		}
	}
}
