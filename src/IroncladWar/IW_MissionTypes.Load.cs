/*
 * Fills mission objects, derives their decks and gifts, then registers them. The shared fields of
 * each mission are set by Fill, which also appends the mission to one ordered list. While that
 * list holds exactly the main campaign, index-based passes read each mission's neighbours' unlocks
 * to build recommended decks and gift cards. Per-mission tutorial decks, starting units, traps and
 * hook delegates are then set directly. New Game Plus copies are appended after that, and the
 * whole list is registered last, so the order of these steps must be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using AI = IroncladWar.IW_ArtificialPlayerConfigurations;
using Bg = IroncladWar.IroncladWar_GlobalConfig.ResourceKey;
using C = IroncladWar.IW_CardTypes;

namespace IroncladWar
{
	public static partial class IW_MissionTypes
	{
		/// <summary>
		/// Fills every mission a campaign lists and registers it under its ID; the others stay
		/// empty. Runs after IW_CardTypes.Load. ContainingCampaign is looked up later from the
		/// campaigns IW_CampaignTypes.Load registers.
		/// </summary>
		public static void Load()
		{
			// The list keeps call order, and the index loops below treat positions 0 to 31 as the
			// main campaign in play order.
			var filled = new List<KeyValuePair<ID, IW_MissionType>>();

			// Main campaign, in its order: each recommended deck is the basic deck plus the card
			// the mission before unlocks, so it can be used once that mission is beaten.
			Fill(filled, ID.SecondTutorial, SecondTutorial, "Second Tutorial", "Tutorial", Bg.Background_SecondTutorial, AI.Idle, U(C.PrototypeChassis), U(C.Maneuver, 2), U(C.Repair, 2));
			// Of several unlocks, the next mission's recommended deck uses only the last (Rifled
			// Musket), while the gift pass uses only the first (Light Chassis).
			Fill(filled, ID.ThirdTutorial, ThirdTutorial, "Third Tutorial", "Tutorial", Bg.Background_ThirdTutorial, AI.Idle, U(C.LightChassis), U(C.Revolver), U(C.RifledMusket));
			Fill(filled, ID.WashingtonDC, WashingtonDC, "Washington", "District of Columbia", Bg.Background_WashingtonDC, AI.WashingtonDC, U(C.Scout));
			Fill(filled, ID.SwampVA, SwampVA, "Swamp", "Virginia", Bg.Background_GreatDismalSwampVA, AI.SwampVA, U(C.InexperiencedRiflemen));
			Fill(filled, ID.CharlestonSC, CharlestonSC, "Charleston", "South Carolina", Bg.Background_CharlestonSC, AI.CharlestonSC, U(C.CarbineMusket));
			Fill(filled, ID.SavannahGA, SavannahGA, "Savannah", "Georgia", Bg.Background_SavannahGA, AI.SavannahGA, U(C.ArmorChassis));
			Fill(filled, ID.TalladegaAL, TalladegaAL, "Talladega", "Alabama", Bg.Background_TalladegaForestAL, AI.TalladegaAL, U(C.JetpackChassis));
			Fill(filled, ID.HoustonTX, HoustonTX, "Houston", "Texas", Bg.Background_HoustonTX, AI.HoustonTX, U(C.TacticalAdvantage));
			Fill(filled, ID.WickenbergAZ, WickenbergAZ, "Wickenberg", "Arizona", Bg.Background_WickenbergAZ, AI.WickenbergAZ, U(C.ArtilleryStrike));
			Fill(filled, ID.OdessaTX, OdessaTX, "Odessa", "Texas", Bg.Background_OdessaTX, AI.OdessaTX, U(C.IndustrialChassis));
			Fill(filled, ID.BatonRougeLA, BatonRougeLA, "Baton Rouge", "Louisiana", Bg.Background_BatonRougeLA, AI.BatonRougeLA, U(C.CuirassiersHelmet));
			Fill(filled, ID.LasVegasNV, LasVegasNV, "Las Vegas", "Nevada", Bg.Background_LasVegasNV, AI.LasVegasNV, U(C.WoodChipper));
			Fill(filled, ID.DeathValleyCA, DeathValleyCA, "Death Valley", "California", Bg.Background_DeathValleyCA, AI.DeathValleyCA, U(C.SkirmishChassis));
			Fill(filled, ID.SanFranciscoCA, SanFranciscoCA, "San Francisco", "California", Bg.Background_SanFranciscoCA, AI.SanFranciscoCA, U(C.InfernoCannonForPlayer));
			Fill(filled, ID.PortlandOR, PortlandOR, "Portland", "Oregon", Bg.Background_PortlandOR, AI.PortlandOR, U(C.CavalrySaber));
			Fill(filled, ID.SeattleWA, SeattleWA, "Seattle", "Washington", Bg.Background_SeattleWA, AI.SeattleWA, U(C.Dragon));
			Fill(filled, ID.DLC2_Mission2, DLC2_Mission2, "Mission 2", "Island 2", Bg.Background_DLC2_Mission2, AI.DLC2_Mission2, U(C.HeavyChassis));
			Fill(filled, ID.DLC2_Mission7, DLC2_Mission7, "Mission 7", "Island 2", Bg.Background_DLC2_Mission7, AI.DLC2_Mission7, U(C.MkIIUpgradeKit));
			Fill(filled, ID.DLC2_Mission3, DLC2_Mission3, "Mission 3", "Island 2", Bg.Background_DLC2_Mission3, AI.DLC2_Mission3, U(C.MaxsTrumpet));
			Fill(filled, ID.DLC2_Mission4, DLC2_Mission4, "Mission 4", "Island 2", Bg.Background_DLC2_Mission4_1, AI.DLC2_Mission4, U(C.GatlingGun));
			Fill(filled, ID.DLC2_Mission1, DLC2_Mission1, "Mission 1", "Island 2", Bg.Background_DLC2_Mission1, AI.DLC2_Mission1, U(C.Mitrailleuse));
			Fill(filled, ID.DLC2_Mission6, DLC2_Mission6, "Mission 6", "Island 2", Bg.Background_DLC2_Mission6, AI.DLC2_Mission6, U(C.SymbolOfAuthority));
			Fill(filled, ID.DLC2_Mission5, DLC2_Mission5, "Mission 5", "Island 2", Bg.Background_DLC2_Mission5, AI.DLC2_Mission5, U(C.OfficersSaber));
			Fill(filled, ID.DLC2_Mission8, DLC2_Mission8, "Mission 8", "Island 2", Bg.Background_DLC2_Mission8_1, AI.DLC2_Mission8, U(C.AssaultSaber));
			Fill(filled, ID.DLC1_Mission1, DLC1_Mission1, "Mission 1", "Island 1", Bg.Background_DLC1_Mission1, AI.DLC1_Mission1, U(C.Sabre));
			Fill(filled, ID.DLC1_Mission2, DLC1_Mission2, "Mission 2", "Island 1", Bg.Background_DLC1_Mission2, AI.DLC1_Mission2, U(C.SecondaryFlag));
			Fill(filled, ID.DLC1_Mission3, DLC1_Mission3, "Mission 3", "Island 1", Bg.Background_DLC1_Mission3, AI.DLC1_Mission3, U(C.Retreat));
			Fill(filled, ID.DLC1_Mission6, DLC1_Mission6, "Mission 6", "Island 1", Bg.Background_DLC1_Mission6, AI.DLC1_Mission6, U(C.VeteranRiflemen));
			// Mission 5 has no background of its own.
			Fill(filled, ID.DLC1_Mission5, DLC1_Mission5, "Mission 5", "Island 1", Bg.Background_DLC1_Mission6, AI.DLC1_Mission5, U(C.Sharpshooter));
			Fill(filled, ID.DLC1_Mission7, DLC1_Mission7, "Mission 7", "Island 1", Bg.Background_DLC1_Mission7, AI.DLC1_Mission7, U(C.ShotgunMilitia));
			Fill(filled, ID.DLC1_Mission4, DLC1_Mission4, "Mission 4", "Island 1", Bg.Background_DLC1_Mission4, AI.DLC1_Mission4, U(C.SupplementalArmor));
			Fill(filled, ID.DLC1_FortPhantom, DLC1_FortPhantom, "Fort Phantom", "Island 1", Bg.Background_DLC1_FortPhantom_1, AI.DLC1_FortPhantom, U(C.MusketMilitia));
			// Starting at 2 leaves both tutorials without a derived deck. This must run before any
			// New Game Plus Fill, because those missions have empty unlocks and
			// before[before.Length - 1] would throw on them.
			for (int i = 2; i < filled.Count; i++)
			{
				// This is the previous mission in the list, so reordering the Fill calls above
				// changes every derived deck.
				IW_CardAndNum[] before = filled[i - 1].Value.CardUnlockConfig;
				// For Washington (i = 2), before is the Third Tutorial's unlocks, so the deck is
				// the six basic entries plus 4 Rifled Musket. For Swamp (i = 3), the last entry is
				// 4 Scout.
				filled[i].Value.RecommendDeck1 = new[] { U(C.PrototypeChassis), U(C.LightChassis), U(C.Revolver), U(C.Maneuver, 2), U(C.Repair, 2), U(before[before.Length - 1].Card) };
			}

			// The guide's two battles: fixed decks, in the order its steps pick cards from the hand.
			SecondTutorial.Description = L._("Deploy an ironclad, maneuver it and repair it.");
			// The whole hand is dealt at once (the last drawn first): the guide points at slot 0's chassis, slot 1's
			// maneuver and slot 4's repair; the one card drawn later never pushes the repair out of the hand.
			SecondTutorial.Tutorial = new IW_MissionType.TutorialSettings { PlayerDeck = new[] { C.Repair, C.PrototypeChassis, C.PrototypeChassis, C.Maneuver, C.PrototypeChassis, C.PrototypeChassis }, StartingHandSize = 5 };
			// Riflemen stand in the lane the guide maneuvers into: their shots are what the repair mends, and the ironclad tramples them.
			SecondTutorial.CampaignSettings.StartingUnits[new Index2(6, 3)] = new IW_MissionType.StartingUnit(TeamChoice.RightTeam, StopOrGo.Stop, C.VeteranRiflemen, Maybe.Nothing);
			// The guide leads one ironclad across; its point wins.
			SecondTutorial.CampaignSettings.NormalVictoryPointGoal = 1;
			ThirdTutorial.Description = L._("Arm an ironclad, stop it out of the enemy's range and send it on.");
			// No StartingHandSize is given here, unlike the second tutorial, so this deck is dealt
			// with whatever default TutorialSettings holds.
			ThirdTutorial.Tutorial = new IW_MissionType.TutorialSettings { PlayerDeck = new[] { C.LightChassis, C.CarbineMusket, C.LightChassis, C.CarbineMusket, C.Repair, C.LightChassis, C.Maneuver, C.CarbineMusket } };
			// Two wreckage props, stopped, on the right team, with Maybe.Nothing in the slot where
			// the armed ironclad below gets its Revolver.
			ThirdTutorial.CampaignSettings.StartingUnits[new Index2(4, 1)] = new IW_MissionType.StartingUnit(TeamChoice.RightTeam, StopOrGo.Stop, C.PropHeavyWreckage, Maybe.Nothing);
			ThirdTutorial.CampaignSettings.StartingUnits[new Index2(7, 1)] = new IW_MissionType.StartingUnit(TeamChoice.RightTeam, StopOrGo.Stop, C.PropHeavyWreckage, Maybe.Nothing);
			// Only the Third Tutorial gets a mission-start hook, and its handler is defined
			// elsewhere.
			ThirdTutorial.CampaignSettings.OnMissionStart = IW_MissionTypesDelegates.ThirdTutorial_CampaignSettings_OnMissionStart;
			// The armed ironclad whose range the guide shows: it walks into the stopped ironclad's fire.
			ThirdTutorial.CampaignSettings.StartingUnits[new Index2(8, 2)] = new IW_MissionType.StartingUnit(TeamChoice.RightTeam, StopOrGo.Go, C.LightChassis, C.Revolver);
			// As in the second tutorial, a single point ends the battle.
			ThirdTutorial.CampaignSettings.NormalVictoryPointGoal = 1;
			// The guide has the chassis deployed and armed while the battle stands still.
			ThirdTutorial.CampaignSettings.StartingAP = 4;
			// Tutorial.Value is read here, so this loop must stay after both TutorialSettings
			// assignments above.
			foreach (IW_MissionType tutorial in new[] { SecondTutorial, ThirdTutorial })
			{
				// Both tutorials share one failure check and one hint, set after their decks so
				// the settings objects already exist.
				tutorial.Tutorial.Value.DetectFailure = IW_MissionType.DetectFailure_NoVictoryInHandOrOnField;
				tutorial.Tutorial.Value.HintToShowUponFailure = L._("Keep an ironclad going until it crosses the battlefield.");
			}
			// The flag and the mortars the guide describes, where its scout and riflemen stop.
			SwampVA.CampaignSettings.StartingTraps[new Index2(2, 1)] = IW_TrapTypes.Flag;
			// Charleston gets two mortar traps, one at (2,1) and one at (4,2).
			CharlestonSC.CampaignSettings.StartingTraps[new Index2(2, 1)] = IW_TrapTypes.Mortar;
			CharlestonSC.CampaignSettings.StartingTraps[new Index2(4, 2)] = IW_TrapTypes.Mortar;
			// The opponent's rockets, automatons and maneuvers all need its Warehouse Sentry on the field.
			foreach (IW_MissionType savannah in new[] { SavannahGA, NewGamePlus_SavannahGA })
			{
				// New Game Plus Savannah is not filled yet, but Fill never touches
				// CampaignSettings, so this unit survives its later Fill.
				savannah.CampaignSettings.StartingUnits[new Index2(8, 1)] = new IW_MissionType.StartingUnit(TeamChoice.RightTeam, StopOrGo.Stop, C.WarehouseSentry, Maybe.Nothing);
			}
			// The newcomer gift after each guided mission: two of the card the next one unlocks.
			for (int i = 0; i < 5; i++)
			{
				// Position i gets two of the first unlock at i + 1. For example, Second Tutorial
				// (0) gets 2 Light Chassis, and Charleston (4) gets 2 Armor Chassis from Savannah.
				filled[i].Value.GiftCard = U(filled[i + 1].Value.CardUnlockConfig[0].Card, 2);
			}
			// After them, a lost Main mission offers two of the card it unlocks, for coins.
			foreach (IW_MissionType mission in filled.Skip(5).Select(entry => entry.Value))
			{
				mission.HaveRMBGift = true;
				// Each of these missions has at least one unlock, so index 0 is present. For
				// example, Savannah offers 2 Armor Chassis.
				mission.GiftCard = U(mission.CardUnlockConfig[0].Card, 2);
			}

			// These hooks attach per-mission behaviour after the shared fields are set. Their
			// handlers live in IW_MissionTypesDelegates and are not described here.
			SwampVA.GetNextBackgroundEffect = IW_MissionTypesDelegates.SwampVA_GetNextBackgroundEffect;
			HoustonTX.CampaignSettings.OnMissionEnd = IW_MissionTypesDelegates.HoustonTX_CampaignSettings_OnMissionEnd;
			SanFranciscoCA.CampaignSettings.OnReactPhaseStart = IW_MissionTypesDelegates.SanFranciscoCA_CampaignSettings_OnReactPhaseStart;
			SanFranciscoCA.CampaignSettings.OnClientTurnPhaseAdvance = IW_MissionTypesDelegates.SanFranciscoCA_CampaignSettings_OnClientTurnPhaseAdvance;
			SanFranciscoCA.CampaignSettings.OnMissionEnd = IW_MissionTypesDelegates.SanFranciscoCA_CampaignSettings_OnMissionEnd;
			SeattleWA.GetNextBackgroundEffect = IW_MissionTypesDelegates.SeattleWA_GetNextBackgroundEffect;
			// The explicit construction fixes the handler's signature: battlefield widget,
			// mini-queries, population.
			SeattleWA.CampaignSettings.DmitryDefeatEffects = new Action<BattlefieldWidget, IW_IBattlefieldMiniQueries, IW_Population>(IW_MissionTypesDelegates.SeattleWA_DmitryDefeatEffects);
			SeattleWA.SkirmishSettings.OnReactPhaseStart = IW_MissionTypesDelegates.SeattleWA_SkirmishSettings_OnReactPhaseStart;
			DLC2_Mission3.CampaignSettings.OnReactPhaseStart = IW_MissionTypesDelegates.DLC2_Mission3_CampaignSettings_OnReactPhaseStart;
			DLC2_Mission4.CampaignSettings.OnReactPhaseStart = IW_MissionTypesDelegates.DLC2_Mission4_CampaignSettings_OnReactPhaseStart;

			// New Game Plus: the same places against their harder opponents.
			Fill(filled, ID.NewGamePlus_FirstTutorial, NewGamePlus_FirstTutorial, "First Tutorial (New Game+)", "Tutorial", Bg.Background_SecondTutorial, AI.Idle);
			// The hook is set after Fill, but Fill would not overwrite it either way.
			NewGamePlus_FirstTutorial.CampaignSettings.OnReactPhaseStart = IW_MissionTypesDelegates.NewGamePlus_FirstTutorial_CampaignSettings_OnReactPhaseStart;
			Fill(filled, ID.NewGamePlus_FourthTutorial, NewGamePlus_FourthTutorial, "Fourth Tutorial (New Game+)", "Tutorial", Bg.Background_FourthTutorial, AI.NewGamePlus_FourthTutorial);
			// The copy overload reads the original's name, location and background, so it must run
			// after the original's Fill.
			Fill(filled, ID.NewGamePlus_WashingtonDC, NewGamePlus_WashingtonDC, WashingtonDC, AI.NewGamePlus_WashingtonDC);
			Fill(filled, ID.NewGamePlus_SwampVA, NewGamePlus_SwampVA, SwampVA, AI.NewGamePlus_SwampVA);
			Fill(filled, ID.NewGamePlus_CharlestonSC, NewGamePlus_CharlestonSC, CharlestonSC, AI.NewGamePlus_CharlestonSC);
			Fill(filled, ID.NewGamePlus_SavannahGA, NewGamePlus_SavannahGA, SavannahGA, AI.NewGamePlus_SavannahGA);
			Fill(filled, ID.NewGamePlus_TalladegaAL, NewGamePlus_TalladegaAL, TalladegaAL, AI.NewGamePlus_TalladegaAL);
			Fill(filled, ID.NewGamePlus_BatonRougeLA, NewGamePlus_BatonRougeLA, BatonRougeLA, AI.NewGamePlus_BatonRougeLA);
			Fill(filled, ID.NewGamePlus_HoustonTX, NewGamePlus_HoustonTX, HoustonTX, AI.NewGamePlus_HoustonTX);
			Fill(filled, ID.NewGamePlus_OdessaTX, NewGamePlus_OdessaTX, OdessaTX, AI.NewGamePlus_OdessaTX);
			// Silver City has no background of its own.
			Fill(filled, ID.NewGamePlus_SilverCityNM, NewGamePlus_SilverCityNM, "Silver City (New Game+)", "New Mexico", Bg.Background_WickenbergAZ, AI.NewGamePlus_SilverCityNM);
			Fill(filled, ID.NewGamePlus_WickenbergAZ, NewGamePlus_WickenbergAZ, WickenbergAZ, AI.NewGamePlus_WickenbergAZ);
			Fill(filled, ID.NewGamePlus_LasVegasNV, NewGamePlus_LasVegasNV, LasVegasNV, AI.NewGamePlus_LasVegasNV);
			Fill(filled, ID.NewGamePlus_DeathValleyCA, NewGamePlus_DeathValleyCA, DeathValleyCA, AI.NewGamePlus_DeathValleyCA);
			Fill(filled, ID.NewGamePlus_SanFranciscoCA, NewGamePlus_SanFranciscoCA, SanFranciscoCA, AI.NewGamePlus_SanFranciscoCA);
			Fill(filled, ID.NewGamePlus_PortlandOR, NewGamePlus_PortlandOR, PortlandOR, AI.NewGamePlus_PortlandOR);
			Fill(filled, ID.NewGamePlus_SeattleWA, NewGamePlus_SeattleWA, SeattleWA, AI.NewGamePlus_SeattleWA);

			// These entries are filled with the idle opponent, Washington's background and no
			// unlocks, so they still get a name and description before registration.
			Fill(filled, ID.Unused1, Unused1, "Unused 1", "Unused", Bg.Background_WashingtonDC, AI.Idle);
			Fill(filled, ID.Unused2, Unused2, "Unused 2", "Unused", Bg.Background_WashingtonDC, AI.Idle);
			Fill(filled, ID.Unused3, Unused3, "Unused 3", "Unused", Bg.Background_WashingtonDC, AI.Idle);

			// Registered only once every field is set.
			foreach (var idAndMission in filled)
			{
				// Registration follows list order under the Mission archetype, keyed by the ID
				// given to Fill.
				IW_Archetypes.RegisterFlavor(Archetype.Mission, idAndMission.Key, idAndMission.Value);
			}
		}

		/// <summary>
		/// A count defaults to 4 when omitted. U(C.Scout) gives 4 Scout, while U(C.Maneuver, 2)
		/// gives 2 Maneuver.
		/// </summary>
		static IW_CardAndNum U(IW_CardType card, int count = 4)
		{
			return new IW_CardAndNum(card, count);
		}

		static void Fill(List<KeyValuePair<ID, IW_MissionType>> filled, ID id, IW_MissionType mission, string name, string location, Bg background, IW_ArtificialPlayerConfiguration opponent, params IW_CardAndNum[] unlocks)
		{
			// Name must be set before Description, because the formatted description reads
			// mission.Name.
			mission.Name = L._(name);
			mission.Location = L._(location);
			// Only the idle opponent gets the generic text. Any other opponent's PlayerName is put
			// into the win sentence together with the mission name.
			mission.Description = opponent == AI.Idle ? L._("Bring your units across the battlefield.") : string.Format(L._("Win against {0} at {1}."), opponent.PlayerName, mission.Name);
			mission.backgroundSprite = background;
			mission.ArtificialPlayerConfiguration = opponent;
			// When no unlocks are passed, params supplies an empty array, not null.
			mission.CardUnlockConfig = unlocks;
			// Appending in call order is what the index loops in Load depend on.
			filled.Add(new KeyValuePair<ID, IW_MissionType>(id, mission));
		}

		static void Fill(List<KeyValuePair<ID, IW_MissionType>> filled, ID id, IW_MissionType mission, IW_MissionType original, IW_ArtificialPlayerConfiguration opponent)
		{
			// Washington's copy becomes "Washington (New Game+)", with the same location and
			// background and no unlocks.
			Fill(filled, id, mission, original.Name + " (New Game+)", original.Location, original.backgroundSprite, opponent);
		}
	}
}
