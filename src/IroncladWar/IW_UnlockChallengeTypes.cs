/*
 * Defines the unlock challenges as an ID enum, a pool of static predicates and one shared
 * IW_UnlockChallengeType instance per challenge. Each predicate tests a single achievement event
 * against the Team or PlayerID of its second argument. Load is the single entry point: it gives
 * each instance a name and one kind of condition (failure predicates, required predicates or a
 * deck checker), then registers it under its ID as an UnlockChallenge flavor. The predicates and
 * instances are built by static field initializers, so they already exist when Load runs. Until
 * Load has run, the instances carry none of its settings. A challenge that needs several
 * occurrences lists the same predicate once per occurrence.
 */
using System;
using UnityEngine;
using System.Linq;
using Impeller;


namespace IroncladWar
{
    /// <summary>
    /// Every member is static, so each challenge object is one shared instance for the whole
    /// program, and any change to its properties is seen by every reader.
    /// </summary>
    public static class IW_UnlockChallengeTypes
    {
        /// <summary>
        /// Keys passed to RegisterFlavor in Load. Invalid is declared first, so it has value 0,
        /// which is also what a default ID holds. Values follow declaration order, so inserting a
        /// member shifts the numeric value of every later one.
        /// </summary>
        public enum ID
        {
            Invalid,
            WinInUnder50Turns,
            EquipNoParts,
            ProtectTheStatue,
            FlawlessVictory,
            NoEnemyFlagCaptures,
            Trample5Enemies,
            DestroyAHeavyChassis,
            VictoryThroughMortars,
            IroncladsDealNoDamage,
            DestroyNoRepairMachines,
            IroncladCapturesFlag,
            LoseNoIronclads,
            Kill5Technicians,
            CaptureAFlag,
            LoseNoInfantry,
            ExperimentalOnlyDeck,
            VictoryThroughCows,
            MineGold8Times,
            UseOnlyMeleeWeapons,
            DeckWithMercenaries,
            DestroyNoWalls,
            NativeOnlyDeck,
            UseSandDunes5Times,
            Deploy5FancyBots,
            MercernaryOnlyDeck,
            UseNoArmyCards,
            Destroy4IroncladsInSameTurn,
            HoldAllOfTheFlags,
            DontDestroyEntrenched,
            DestroyBothEntrenched,
            ReachStage2,
            ReachStage4,
            ReachStage6,
            DontLetSaboteursThrough,
            ProtectTheWorkInProgress,
            DmitryOnlyDeck,
            DestroyTheArrowLauncher,
            WinUsingVP,
            HoldAllOfTheMortars,
            TrampleBothCannoneers,
            WinBeforeReinforcements,
            LoseNoWalls,
            Destroy2IroncladsInSameTurn,
            DontLetJaegersThrough,
            DestroyNoBarricades,
            DestroyNoForestTrees,
            UseNoMortars,
            Trample8Conscripts
        }

        #region Failure Events

        /// <summary>
        /// Failure predicates, attached in Load as FailureEvents; each returns true for an event
        /// that breaks its challenge. Every one tests e.Type first and checks HasValue before
        /// reading e.Source, e.Team or e.Target, so events of another type, or without that part,
        /// short-circuit to false instead of throwing on Value. Where a predicate has no team test,
        /// an event from either side fails the challenge.
        /// </summary>
        static AchievementEventChecker
            mk_achievProtectTheStatue = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.JeffersonStatue,
            mk_achievFlawlessVictory = (e, lp) =>
                e.Type == AchievementEventType.TeamScoresVictoryPoint &&
                e.Team.HasValue &&
                e.Team.Value != lp.Team,
            mk_achievNoEnemyFlagCaptures = (e, lp) =>
                e.Type == AchievementEventType.UnitCapturesFlag &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team,
            mk_achievIroncladsDealNoDamage = (e, lp) =>
                e.Type == AchievementEventType.UnitAttacksOtherUnit &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad &&
	            e.Source.Value.MarcherAspect.Team == lp.Team &&
		            e.Target.HasValue &&
		                e.Target.Value.MarcherAspect.Team != lp.Team,
            mk_achievDestroyNoRepairMachines = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.PropMachinery,
            mk_achievLoseNoIronclads = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad &&
                e.Source.Value.MarcherAspect.Team == lp.Team,
            mk_achievLoseNoInfantry = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry &&
                e.Source.Value.MarcherAspect.Team == lp.Team,
            mk_achievDontDestroyEntrenched = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.EntrenchedShell,
            mk_achievDontLetSaboteursThrough = (e, lp) =>
                e.Type == AchievementEventType.UnitScoresVictoryPointsByWalkingOff &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.Saboteur,
            mk_achievProtectTheWorkInProgress = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.WorkInProgress,
            mk_achievWinBeforeReinforcements = (e, lp) =>
                e.Type == AchievementEventType.ReinforcementsArrived,
mk_achievLoseNoWalls = (e, lp) =>
        e.Type == AchievementEventType.UnitKilled &&
        e.Source.HasValue &&
        e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.ArmoredBarricade &&
        e.Source.Value.MarcherAspect.Team == lp.Team,
    mk_achievDontLetJaegersThrough = (e, lp) =>
        e.Type == AchievementEventType.UnitScoresVictoryPointsByWalkingOff &&
        e.Source.HasValue &&
        e.Source.Value.MarcherAspect.Team != lp.Team &&
        e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.Jager,
    mk_achievDestroyNoBarricades = (e, lp) =>
        e.Type == AchievementEventType.UnitKilled &&
        e.Source.HasValue &&
        e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.BerlinBarricade,
    mk_achievDestroyNoForestTrees = (e, lp) =>
        e.Type == AchievementEventType.UnitKilled &&
        e.Source.HasValue &&
        (e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.ForestTreeA
         || e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.ForestTreeB),
    mk_achievUseNoMortars = (e, lp) =>
        e.Type == AchievementEventType.TeamScoresVictoryPointsByFiringMortar,
    mk_achievDestroyNoWalls = (e, lp) =>
        e.Type == AchievementEventType.UnitKilled &&
        e.Source.HasValue &&
        e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.ArmoredBarricade;

        #endregion


        #region Required Events

        /// <summary>
        /// Required predicates, attached in Load as RequiredEvents; each returns true for an event
        /// that counts toward its challenge. The bare comparisons e.Team == lp.Team use lifted
        /// nullable equality, which never reads Value, so a null e.Team cannot throw and is unequal
        /// whenever the other side has a value. A few predicates inspect e.Target rather than
        /// e.Source, and mk_achievMineGold8Times matches on the player rather than the team.
        /// </summary>
        static AchievementEventChecker
            mk_achievTrample5Enemies = (e, lp) =>
                e.Type == AchievementEventType.UnitKillsOtherUnitWithTrample &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team == lp.Team,
            mk_achievDestroyAHeavyChassis = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.HeavyChassis,
            mk_achievVictoryThroughMortars = (e, lp) =>
                e.Type == AchievementEventType.TeamScoresVictoryPointsByFiringMortar &&
                e.Team.HasValue &&
                e.Team.Value == lp.Team,
            mk_achievIroncladCapturesFlag = (e, lp) =>
                e.Type == AchievementEventType.UnitCapturesFlag &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad &&
	            e.Source.Value.MarcherAspect.Team == lp.Team,
            mk_achievKill5Technicians = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.Technician,
            mk_achievCaptureAFlag = (e, lp) =>
                e.Type == AchievementEventType.UnitCapturesFlag &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team == lp.Team,
            mk_achievVictoryThroughCows = (e, lp) =>
                e.Type == AchievementEventType.UnitScoresVictoryPointsByWalkingOff &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team == lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.Cow,
            mk_achievMineGold8Times = (e, lp) =>
                e.Type == AchievementEventType.UnitMinesForGold &&
                e.Source.HasValue &&
                e.Source.Value.OwnerPlayerID == lp.PlayerID,
            mk_achievDeckWithMercenaries = (e, lp) =>
                e.Type == AchievementEventType.UnitDeployed &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team == lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats.Faction == CardFaction.SovietUnion,
            mk_achievDeploy5FancyBots = (e, lp) =>
                e.Type == AchievementEventType.UnitScoresVictoryPointsByWalkingOff &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team == lp.Team &&
                e.Source.Value.MarcherAspect.Equipment.Values.Any(state => state.Card.Equipment.IsFancy),
            mk_achievDestroy4IroncladsInSameTurn = (e, lp) =>
                e.Type == AchievementEventType.TeamDestroysFourIroncladsInSameTurn &&
                e.Team == lp.Team,
            mk_achievHoldAllOfTheFlags = (e, lp) =>
                e.Type == AchievementEventType.TeamHoldsAllFlags && e.Team == lp.Team,
            mk_achievDestroyBothEntrenched = (e, lp) =>
                e.Type == AchievementEventType.TeamDestroysTwoEntrenchedInSameTurn && e.Team == lp.Team,
            mk_achievReachStage2 = (e, lp) =>
                e.Type == AchievementEventType.ReachStage2,
            mk_achievReachStage4 = (e, lp) =>
                e.Type == AchievementEventType.ReachStage4,
            mk_achievReachStage6 = (e, lp) =>
                e.Type == AchievementEventType.ReachStage6,
            mk_achievDestroyTheArrowLauncher = (e, lp) =>
                e.Type == AchievementEventType.UnitKilled &&
                e.Source.HasValue &&
                e.Source.Value.MarcherAspect.Team != lp.Team &&
                e.Source.Value.MarcherAspect.MarcherStats == IW_CardTypes.ArrowBarrageEmplacementBase,
            mk_achievWinUsingVP = (e, lp) =>
                e.Type == AchievementEventType.TeamScoresVictoryPoint &&
                e.Team.HasValue &&
                e.Team.Value == lp.Team,
            mk_achievHoldAllOfTheMortars = (e, lp) =>
                e.Type == AchievementEventType.TeamHoldsAllMortars && e.Team == lp.Team,
            mk_achievTrampleBothCannoneers = (e, lp) =>
                e.Type == AchievementEventType.UnitKillsOtherUnitWithTrample &&
                e.Target.HasValue &&
                e.Target.Value.MarcherAspect.Team != lp.Team &&
                e.Target.Value.MarcherAspect.MarcherStats == IW_CardTypes.ConfederateCannoneer,
            mk_achievDestroy2IroncladsInSameTurn = (e, lp) =>
                e.Type == AchievementEventType.TeamDestroysTwoIroncladsInSameTurn &&
                e.Team == lp.Team,
            mk_achievTrample8Conscripts = (e, lp) =>
                e.Type == AchievementEventType.UnitKillsOtherUnitWithTrample &&
                e.Target.HasValue &&
                e.Target.Value.MarcherAspect.Team != lp.Team &&
                e.Target.Value.MarcherAspect.MarcherStats == IW_CardTypes.PrussianConscript;

        #endregion


        #region Challenge Types

        /// <summary>
        /// Each block sets Name first, then exactly one kind of condition: FailureEvents,
        /// RequiredEvents or DeckChecker. The three stage blocks also set MilestoneText. Every
        /// block ends with RegisterFlavor, so the object handed over is already configured. Calling
        /// Load a second time repeats every RegisterFlavor call with the same IDs and the same
        /// instances.
        /// </summary>
        public static void Load()
        {
            #region ProtectTheStatue
            // The predicate fires on a UnitKilled event whose Source is a JeffersonStatue. It has
            // no team test, so a statue on either side fails the challenge.
            ProtectTheStatue.Name = L._("Defend the Jefferson statue");
            ProtectTheStatue.FailureEvents = new[] { mk_achievProtectTheStatue };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ProtectTheStatue, ProtectTheStatue);
            #endregion

            #region FlawlessVictory
            // Fails on a TeamScoresVictoryPoint event whose Team is set and differs from the own
            // team. An event with no Team never fails it.
            FlawlessVictory.Name = L._("Don't let your enemy gain any VP");
            FlawlessVictory.FailureEvents = new[] { mk_achievFlawlessVictory };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.FlawlessVictory, FlawlessVictory);
            #endregion

            #region NoEnemyFlagCaptures
            // Fails on a UnitCapturesFlag event whose Source is on another team. Own-team captures
            // are ignored here; the CaptureAFlag predicate counts exactly those.
            NoEnemyFlagCaptures.Name = L._("Don't let your enemy capture any flags");
            NoEnemyFlagCaptures.FailureEvents = new[] { mk_achievNoEnemyFlagCaptures };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.NoEnemyFlagCaptures, NoEnemyFlagCaptures);
            #endregion

            #region Trample5Enemies
            // Five copies of one predicate, one entry per trample that the Name asks for. The
            // predicate checks only that the trampling Source is on the own team. The trampled
            // Target is never inspected, so neither its team nor its type is tested.
            Trample5Enemies.Name = L._("Trample five enemy infantry");
            Trample5Enemies.RequiredEvents = new[]
            {
                mk_achievTrample5Enemies,
                mk_achievTrample5Enemies,
                mk_achievTrample5Enemies,
                mk_achievTrample5Enemies,
                mk_achievTrample5Enemies,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Trample5Enemies, Trample5Enemies);
            #endregion

            #region DestroyAHeavyChassis
            // Counts a UnitKilled event whose Source is a HeavyChassis on another team, so losing
            // an own HeavyChassis does not count.
            DestroyAHeavyChassis.Name = L._("Destroy a Heavy Chassis");
            DestroyAHeavyChassis.RequiredEvents = new[] { mk_achievDestroyAHeavyChassis };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyAHeavyChassis, DestroyAHeavyChassis);
            #endregion

            #region VictoryThroughMortars
            // Eight entries, matching the eight VP in the Name. Each matches one
            // TeamScoresVictoryPointsByFiringMortar event credited to the own team. Enemy mortar
            // VP match nothing here, whereas UseNoMortars fails on this same event type from
            // either side.
            VictoryThroughMortars.Name = L._("Gain eight VP using mortars");
            VictoryThroughMortars.RequiredEvents = new[]
            {
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
                mk_achievVictoryThroughMortars,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.VictoryThroughMortars, VictoryThroughMortars);
            #endregion

            #region IroncladsDealNoDamage
            // Fails only when an own-team unit of the Ironclad suit attacks a unit on another
            // team. Attacks on own-team targets, and attack events without a Target, leave the
            // challenge intact.
            IroncladsDealNoDamage.Name = L._("Don't attack with ironclad weapons");
            IroncladsDealNoDamage.FailureEvents = new[] { mk_achievIroncladsDealNoDamage };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.IroncladsDealNoDamage, IroncladsDealNoDamage);
            #endregion

            #region DestroyNoRepairMachines
            // Fails on any UnitKilled event whose Source is PropMachinery, with no team test.
            DestroyNoRepairMachines.Name = L._("Don't destroy any Repair Machines");
            DestroyNoRepairMachines.FailureEvents = new[] { mk_achievDestroyNoRepairMachines };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyNoRepairMachines, DestroyNoRepairMachines);
            #endregion

            #region IroncladCapturesFlag
            // Needs one UnitCapturesFlag event whose Source is an own-team unit of the Ironclad
            // suit. CaptureAFlag below accepts a unit of any suit.
            IroncladCapturesFlag.Name = L._("Capture a flag with an ironclad");
            IroncladCapturesFlag.RequiredEvents = new[] { mk_achievIroncladCapturesFlag };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.IroncladCapturesFlag, IroncladCapturesFlag);
            #endregion

            #region LoseNoIronclads
            // Fails when the Source of a UnitKilled event is an Ironclad-suit unit on the own
            // team. Enemy ironclads dying do not affect it.
            LoseNoIronclads.Name = L._("Don't lose any ironclads");
            LoseNoIronclads.FailureEvents = new[] { mk_achievLoseNoIronclads };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.LoseNoIronclads, LoseNoIronclads);
            #endregion

            #region Kill5Technicians
            // Five identical entries. Each matches a UnitKilled event whose Source is a Technician
            // on another team, so own-team Technician deaths never count.
            Kill5Technicians.Name = L._("Kill five enemy Technicians");
            Kill5Technicians.RequiredEvents = new[]
            {
                mk_achievKill5Technicians,
                mk_achievKill5Technicians,
                mk_achievKill5Technicians,
                mk_achievKill5Technicians,
                mk_achievKill5Technicians,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Kill5Technicians, Kill5Technicians);
            #endregion

            #region CaptureAFlag
            // One UnitCapturesFlag event from any own-team unit completes it.
            CaptureAFlag.Name = L._("Capture a flag");
            CaptureAFlag.RequiredEvents = new[] { mk_achievCaptureAFlag };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.CaptureAFlag, CaptureAFlag);
            #endregion

            #region LoseNoInfantry
            // Same shape as LoseNoIronclads, but it tests the Infantry suit.
            LoseNoInfantry.Name = L._("Don't lose any infantry");
            LoseNoInfantry.FailureEvents = new[] { mk_achievLoseNoInfantry };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.LoseNoInfantry, LoseNoInfantry);
            #endregion

            #region ExperimentalOnlyDeck
            // The deck passes when every card's Faction is None or Japan, so faction-less cards
            // never disqualify it. Enumerable.All returns true on an empty sequence, so an empty
            // deck also passes. Maybe.Just makes the DeckChecker field hold a present value.
            ExperimentalOnlyDeck.Name = L._("Play with an Experimental-only deck");
            ExperimentalOnlyDeck.DeckChecker = Impeller.Maybe.Just<DeckChecker>(deck =>
                    deck.All(card => card.Faction == CardFaction.None || card.Faction == CardFaction.Japan));
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ExperimentalOnlyDeck, ExperimentalOnlyDeck);
            #endregion

            #region VictoryThroughCows
            // Needs a single UnitScoresVictoryPointsByWalkingOff event whose Source is an own-team
            // Cow.
            VictoryThroughCows.Name = L._("Gain one VP using a Cow");
            VictoryThroughCows.RequiredEvents = new[] { mk_achievVictoryThroughCows };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.VictoryThroughCows, VictoryThroughCows);
            #endregion

            #region MineGold8Times
            // Eight entries, each a UnitMinesForGold event whose Source's OwnerPlayerID equals the
            // PlayerID of the second argument. Because it matches by player and not by team, a
            // teammate's mining never counts.
            MineGold8Times.Name = L._("Gain eight AP using gold veins");
            MineGold8Times.RequiredEvents = new[]
            {
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
                mk_achievMineGold8Times,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.MineGold8Times, MineGold8Times);
            #endregion

            #region DeckWithMercenaries
            // Two entries, so two UnitDeployed events are needed. Each must come from an own-team
            // unit whose stats have Faction SovietUnion. The check runs on deployments, not on
            // deck contents, so a deck holding such cards that are never deployed does not
            // complete it.
            DeckWithMercenaries.Name = L._("Deploy two Mercenary units");
            DeckWithMercenaries.RequiredEvents = new[] { mk_achievDeckWithMercenaries, mk_achievDeckWithMercenaries };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DeckWithMercenaries, DeckWithMercenaries);
            #endregion

            #region DestroyNoWalls
            // Fails when any ArmoredBarricade is the Source of a UnitKilled event, whichever team
            // owns it. LoseNoWalls tests the same card type but fails only for the own team's
            // barricades.
            DestroyNoWalls.Name = L._("Leave all Defensive Walls standing");
            DestroyNoWalls.FailureEvents = new[] { mk_achievDestroyNoWalls };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyNoWalls, DestroyNoWalls);
            #endregion

            #region NativeOnlyDeck
            // Same shape as the other faction-only checks: a card of Faction None or China passes,
            // any other faction fails the deck, and an empty deck passes.
            NativeOnlyDeck.Name = L._("Play with a Native-only Deck");
            NativeOnlyDeck.DeckChecker = Impeller.Maybe.Just<DeckChecker>(deck =>
                    deck.All(card => card.Faction == CardFaction.None || card.Faction == CardFaction.China));
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.NativeOnlyDeck, NativeOnlyDeck);
            #endregion

            #region Deploy5FancyBots
            // Two entries, each a UnitScoresVictoryPointsByWalkingOff event from an own-team unit
            // that has at least one equipped card whose Equipment.IsFancy is set. For a unit with
            // empty Equipment, Any returns false, so that unit never counts.
            Deploy5FancyBots.Name = L._("Score VP with Fancy ironclads twice");
            Deploy5FancyBots.RequiredEvents = new[] { mk_achievDeploy5FancyBots, mk_achievDeploy5FancyBots };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Deploy5FancyBots, Deploy5FancyBots);
            #endregion

            #region MercernaryOnlyDeck
            // Accepts cards of Faction None or SovietUnion. This is the same faction the
            // DeckWithMercenaries predicate tests on deployment.
            MercernaryOnlyDeck.Name = L._("Play with a Mercenary-only deck");
            MercernaryOnlyDeck.DeckChecker = Impeller.Maybe.Just<DeckChecker>(deck =>
                    deck.All(card => card.Faction == CardFaction.None || card.Faction == CardFaction.SovietUnion));
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.MercernaryOnlyDeck, MercernaryOnlyDeck);
            #endregion

            #region UseNoArmyCards
            // Unlike the faction-only checks, this one excludes rather than allows. The deck
            // passes unless some card's Faction is EnglandFrance, so None and every other faction
            // are accepted, and an empty deck passes.
            UseNoArmyCards.Name = L._("Play with a non-Army deck");
            UseNoArmyCards.DeckChecker = Impeller.Maybe.Just<DeckChecker>(deck =>
                    deck.All(card => card.Faction != CardFaction.EnglandFrance));
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.UseNoArmyCards, UseNoArmyCards);
            #endregion

            #region Destroy4IroncladsInSameTurn
            // A single entry. The predicate counts nothing itself: it relies on the event type
            // alone and matches it to the own team through lifted equality.
            Destroy4IroncladsInSameTurn.Name = L._("Destroy four ironclads in one turn");
            Destroy4IroncladsInSameTurn.RequiredEvents = new[] { mk_achievDestroy4IroncladsInSameTurn };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Destroy4IroncladsInSameTurn, Destroy4IroncladsInSameTurn);
            #endregion

            #region HoldAllOfTheFlags
            // One TeamHoldsAllFlags event for the own team completes it. An event whose Team is
            // null cannot match.
            HoldAllOfTheFlags.Name = L._("Hold all of the flags for one turn");
            HoldAllOfTheFlags.RequiredEvents = new[] { mk_achievHoldAllOfTheFlags };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.HoldAllOfTheFlags, HoldAllOfTheFlags);
            #endregion

            #region DontDestroyEntrenched
            // Fails only when an EntrenchedShell on another team is the Source of a UnitKilled
            // event. Own-team shells are ignored.
            DontDestroyEntrenched.Name = L._("Don't destroy any Entrenched Shells");
            DontDestroyEntrenched.FailureEvents = new[] { mk_achievDontDestroyEntrenched };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DontDestroyEntrenched, DontDestroyEntrenched);
            #endregion

            #region DestroyBothEntrenched
            // One TeamDestroysTwoEntrenchedInSameTurn event for the own team completes it. As with
            // Destroy4IroncladsInSameTurn, the predicate does no counting of its own.
            DestroyBothEntrenched.Name = L._("Kill both Entrenched in one turn");
            DestroyBothEntrenched.RequiredEvents = new[] { mk_achievDestroyBothEntrenched };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyBothEntrenched, DestroyBothEntrenched);
            #endregion

            #region ReachStage2
            // The stage predicates test only e.Type, with no team or player check, so any
            // ReachStage2 event completes this one. MilestoneText is set only in the three stage
            // blocks.
            ReachStage2.Name = L._("Reach the second stage");
            ReachStage2.MilestoneText = L._("You have reached the second stage!");
            ReachStage2.RequiredEvents = new[] { mk_achievReachStage2 };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ReachStage2, ReachStage2);
            #endregion

            #region ReachStage4
            // Same pattern as ReachStage2, keyed on ReachStage4 events.
            ReachStage4.Name = L._("Reach the fourth stage");
            ReachStage4.MilestoneText = L._("You have reached the fourth stage!");
            ReachStage4.RequiredEvents = new[] { mk_achievReachStage4 };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ReachStage4, ReachStage4);
            #endregion

            #region ReachStage6
            // Same pattern again, keyed on ReachStage6 events.
            ReachStage6.Name = L._("Reach the final stage");
            ReachStage6.MilestoneText = L._("You have reached the final stage!");
            ReachStage6.RequiredEvents = new[] { mk_achievReachStage6 };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ReachStage6, ReachStage6);
            #endregion

            #region DontLetSaboteursThrough
            // Fails when a Saboteur on another team raises UnitScoresVictoryPointsByWalkingOff.
            // Own-team Saboteurs walking off are ignored.
            DontLetSaboteursThrough.Name = L._("Don't let any Saboteurs through");
            DontLetSaboteursThrough.FailureEvents = new[] { mk_achievDontLetSaboteursThrough };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DontLetSaboteursThrough, DontLetSaboteursThrough);
            #endregion

            #region ProtectTheWorkInProgress
            // Fails on a UnitKilled event whose Source is WorkInProgress, with no team test. The
            // escaped quotes in the Name string become literal quote marks in the displayed text.
            ProtectTheWorkInProgress.Name = L._("Defend the \"Work in Progress\"");
            ProtectTheWorkInProgress.FailureEvents = new[] { mk_achievProtectTheWorkInProgress };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.ProtectTheWorkInProgress, ProtectTheWorkInProgress);
            #endregion

            #region DmitryOnlyDeck
            // Accepts cards of Faction None or Germany. Any other faction fails the deck.
            DmitryOnlyDeck.Name = L._("Play with a Dmitry-only deck");
            DmitryOnlyDeck.DeckChecker = Impeller.Maybe.Just<DeckChecker>(deck =>
                    deck.All(card => card.Faction == CardFaction.None || card.Faction == CardFaction.Germany));
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DmitryOnlyDeck, DmitryOnlyDeck);
            #endregion

            #region DestroyTheArrowLauncher
            // Counts a UnitKilled event whose Source is an ArrowBarrageEmplacementBase on another
            // team.
            DestroyTheArrowLauncher.Name = L._("Destroy the Arrow Barrage Launcher");
            DestroyTheArrowLauncher.RequiredEvents = new[] { mk_achievDestroyTheArrowLauncher };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyTheArrowLauncher, DestroyTheArrowLauncher);
            #endregion

            #region WinUsingVP
            // Eight entries of one predicate, each a TeamScoresVictoryPoint event credited to the
            // own team. FlawlessVictory fails on the same event type when any other team is
            // credited.
            WinUsingVP.Name = L._("Win by gaining eight VP");
            WinUsingVP.RequiredEvents = new[]
            {
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
                mk_achievWinUsingVP,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.WinUsingVP, WinUsingVP);
            #endregion

            #region HoldAllOfTheMortars
            // One TeamHoldsAllMortars event for the own team completes it.
            HoldAllOfTheMortars.Name = L._("Hold all of the mortars for one turn");
            HoldAllOfTheMortars.RequiredEvents = new[] { mk_achievHoldAllOfTheMortars };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.HoldAllOfTheMortars, HoldAllOfTheMortars);
            #endregion

            #region TrampleBothCannoneers
            // Two entries; each matches a trample kill whose Target is a ConfederateCannoneer on
            // another team. The trampling Source is never inspected, so the tramper's team is not
            // tested.
            TrampleBothCannoneers.Name = L._("Trample both cannoneers");
            TrampleBothCannoneers.RequiredEvents = new[] { mk_achievTrampleBothCannoneers, mk_achievTrampleBothCannoneers };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.TrampleBothCannoneers, TrampleBothCannoneers);
            #endregion

            #region WinBeforeReinforcements
            // Fails on the first ReinforcementsArrived event. The predicate reads nothing but
            // e.Type, so reinforcements for either side end it.
            WinBeforeReinforcements.Name = L._("Win before reinforcements arrive");
            WinBeforeReinforcements.FailureEvents = new[] { mk_achievWinBeforeReinforcements };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.WinBeforeReinforcements, WinBeforeReinforcements);
            #endregion

            #region LoseNoWalls
            // Fails only when an own-team ArmoredBarricade is the Source of a UnitKilled event.
            LoseNoWalls.Name = L._("Don't lose any Defensive Walls");
            LoseNoWalls.FailureEvents = new[] { mk_achievLoseNoWalls };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.LoseNoWalls, LoseNoWalls);
            #endregion

            #region Destroy2IroncladsInSameTurn
            // One TeamDestroysTwoIroncladsInSameTurn event for the own team completes it. It is
            // the smaller sibling of Destroy4IroncladsInSameTurn and is built the same way.
            Destroy2IroncladsInSameTurn.Name = L._("Destroy two ironclads in one turn");
            Destroy2IroncladsInSameTurn.RequiredEvents = new[] { mk_achievDestroy2IroncladsInSameTurn };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Destroy2IroncladsInSameTurn, Destroy2IroncladsInSameTurn);
            #endregion

            #region DontLetJaegersThrough
            // Fails when a Jager on another team raises UnitScoresVictoryPointsByWalkingOff. The
            // Name contains a non-ASCII letter, so the file's encoding must be kept when editing.
            DontLetJaegersThrough.Name = L._("Don't let any Jägers through");
            DontLetJaegersThrough.FailureEvents = new[] { mk_achievDontLetJaegersThrough };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DontLetJaegersThrough, DontLetJaegersThrough);
            #endregion

            #region DestroyNoBarricades
            // Fails on any UnitKilled event whose Source is a BerlinBarricade, whichever team owns
            // it.
            DestroyNoBarricades.Name = L._("Leave all Barricades standing");
            DestroyNoBarricades.FailureEvents = new[] { mk_achievDestroyNoBarricades };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyNoBarricades, DestroyNoBarricades);
            #endregion

            #region DestroyNoForestTrees
            // Fails when a ForestTreeA or ForestTreeB on any team is killed. The parentheses in
            // the predicate keep the || inside the && chain, so only UnitKilled events that have a
            // Source can match.
            DestroyNoForestTrees.Name = L._("Leave all Trees standing");
            DestroyNoForestTrees.FailureEvents = new[] { mk_achievDestroyNoForestTrees };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.DestroyNoForestTrees, DestroyNoForestTrees);
            #endregion

            #region UseNoMortars
            // Fails on any TeamScoresVictoryPointsByFiringMortar event without reading e.Team, so
            // a mortar scoring for either side ends it.
            UseNoMortars.Name = L._("Don't let any mortars be fired");
            UseNoMortars.FailureEvents = new[] { mk_achievUseNoMortars };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.UseNoMortars, UseNoMortars);
            #endregion

            #region Trample8Conscripts
            // Eight entries. Each matches a trample kill of a PrussianConscript on another team,
            // and, as in TrampleBothCannoneers, the trampler is not checked.
            Trample8Conscripts.Name = L._("Trample eight conscripts");
            Trample8Conscripts.RequiredEvents = new[]
            {
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
                mk_achievTrample8Conscripts,
            };
            IW_Archetypes.RegisterFlavor(Archetype.UnlockChallenge, ID.Trample8Conscripts, Trample8Conscripts);
            #endregion
        }

        static readonly IW_UnlockChallengeType
            WinInUnder50Turns = new IW_UnlockChallengeType(),
            EquipNoParts = new IW_UnlockChallengeType();
        /// <summary>
        /// Readonly fixes only the reference; Load still sets properties on these same objects. The
        /// fields follow the order of the ID enum, and every public one here is configured and
        /// registered by the Load block of the same name.
        /// </summary>
        public static readonly IW_UnlockChallengeType
            ProtectTheStatue = new IW_UnlockChallengeType(),
            FlawlessVictory = new IW_UnlockChallengeType(),
            NoEnemyFlagCaptures = new IW_UnlockChallengeType(),
            Trample5Enemies = new IW_UnlockChallengeType(),
            DestroyAHeavyChassis = new IW_UnlockChallengeType(),
            VictoryThroughMortars = new IW_UnlockChallengeType(),
            IroncladsDealNoDamage = new IW_UnlockChallengeType(),
            DestroyNoRepairMachines = new IW_UnlockChallengeType(),
            IroncladCapturesFlag = new IW_UnlockChallengeType(),
            LoseNoIronclads = new IW_UnlockChallengeType(),
            Kill5Technicians = new IW_UnlockChallengeType(),
            CaptureAFlag = new IW_UnlockChallengeType(),
            LoseNoInfantry = new IW_UnlockChallengeType(),
            ExperimentalOnlyDeck = new IW_UnlockChallengeType(),
            VictoryThroughCows = new IW_UnlockChallengeType(),
            MineGold8Times = new IW_UnlockChallengeType();
        static readonly IW_UnlockChallengeType
            UseOnlyMeleeWeapons = new IW_UnlockChallengeType();
        /// <summary>
        /// Continues the ID order. Each of these is configured in Load like the fields above.
        /// </summary>
        public static readonly IW_UnlockChallengeType
            DeckWithMercenaries = new IW_UnlockChallengeType(),
            DestroyNoWalls = new IW_UnlockChallengeType(),
            NativeOnlyDeck = new IW_UnlockChallengeType();
        static readonly IW_UnlockChallengeType
            UseSandDunes5Times = new IW_UnlockChallengeType();
        /// <summary>
        /// The rest of the ID order. Each field here has a matching Load block that sets its
        /// condition and registers it.
        /// </summary>
        public static readonly IW_UnlockChallengeType
            Deploy5FancyBots = new IW_UnlockChallengeType(),
            MercernaryOnlyDeck = new IW_UnlockChallengeType(),
            UseNoArmyCards = new IW_UnlockChallengeType(),
            Destroy4IroncladsInSameTurn = new IW_UnlockChallengeType(),
            HoldAllOfTheFlags = new IW_UnlockChallengeType(),
            DontDestroyEntrenched = new IW_UnlockChallengeType(),
            DestroyBothEntrenched = new IW_UnlockChallengeType(),
            ReachStage2 = new IW_UnlockChallengeType(),
            ReachStage4 = new IW_UnlockChallengeType(),
            ReachStage6 = new IW_UnlockChallengeType(),
            DontLetSaboteursThrough = new IW_UnlockChallengeType(),
            ProtectTheWorkInProgress = new IW_UnlockChallengeType(),
            DmitryOnlyDeck = new IW_UnlockChallengeType(),
            DestroyTheArrowLauncher = new IW_UnlockChallengeType(),
            WinUsingVP = new IW_UnlockChallengeType(),
            HoldAllOfTheMortars = new IW_UnlockChallengeType(),
            TrampleBothCannoneers = new IW_UnlockChallengeType(),
            WinBeforeReinforcements = new IW_UnlockChallengeType(),
            LoseNoWalls = new IW_UnlockChallengeType(),
            Destroy2IroncladsInSameTurn = new IW_UnlockChallengeType(),
            DontLetJaegersThrough = new IW_UnlockChallengeType(),
            DestroyNoBarricades = new IW_UnlockChallengeType(),
            DestroyNoForestTrees = new IW_UnlockChallengeType(),
            UseNoMortars = new IW_UnlockChallengeType(),
            Trample8Conscripts = new IW_UnlockChallengeType();

        #endregion
    }
}
