/*
 * Holds the shared campaign instances and fills them in Load, registering each under
 * Archetype.Campaign with its ID. Until Load runs, every instance keeps its defaults: null name,
 * no package, no prerequisite and an empty mission list. The order of each Missions array defines
 * the next and previous navigation in IW_CampaignType. That order also sets the mission index that
 * the card quantity widget reads from Main. Demo is private and is neither filled nor registered
 * here.
 */
using Impeller;

namespace IroncladWar
{
    public static class IW_CampaignTypes
    {
        public static readonly IW_CampaignType Main = new IW_CampaignType();
        public static readonly IW_CampaignType DLC1 = new IW_CampaignType();
        public static readonly IW_CampaignType NewGamePlus = new IW_CampaignType();
        public static readonly IW_CampaignType UnusedMissions = new IW_CampaignType();
        public static readonly IW_CampaignType DLC2 = new IW_CampaignType();

        private static readonly IW_CampaignType Demo = new IW_CampaignType();

        /// <summary>
        /// Invalid comes first, so a default ID value of 0 maps to Invalid.
        /// </summary>
        public enum ID
        {
            Invalid,
            Demo,
            Main,
            DLC1,
            NewGamePlus,
            UnusedMissions,
            DLC2,
        }

        public static void Load()
        {
            Main.Name = L._("Main Campaign");
            Main.DlcPackage = Maybe.Nothing;
			// Main also carries the DLC2 and DLC1 missions after SeattleWA, in the listed order
			// rather than by number. So the next mission after SeattleWA is DLC2_Mission2, and
			// DLC1_FortPhantom is last.
			Main.Missions = new [] {
					IW_MissionTypes.SecondTutorial,
					IW_MissionTypes.ThirdTutorial,
					IW_MissionTypes.WashingtonDC,
					IW_MissionTypes.SwampVA,
					IW_MissionTypes.CharlestonSC,
					IW_MissionTypes.SavannahGA,
					IW_MissionTypes.TalladegaAL,
					IW_MissionTypes.HoustonTX,
					IW_MissionTypes.WickenbergAZ,
					IW_MissionTypes.OdessaTX,
					IW_MissionTypes.BatonRougeLA,
					IW_MissionTypes.LasVegasNV,
					IW_MissionTypes.DeathValleyCA,
					IW_MissionTypes.SanFranciscoCA,
					IW_MissionTypes.PortlandOR,
					IW_MissionTypes.SeattleWA,
					IW_MissionTypes.DLC2_Mission2,
					IW_MissionTypes.DLC2_Mission7,
					IW_MissionTypes.DLC2_Mission3,
					IW_MissionTypes.DLC2_Mission4,
					IW_MissionTypes.DLC2_Mission1,
					IW_MissionTypes.DLC2_Mission6,
					IW_MissionTypes.DLC2_Mission5,
					IW_MissionTypes.DLC2_Mission8,
					IW_MissionTypes.DLC1_Mission1,
					IW_MissionTypes.DLC1_Mission2,
					IW_MissionTypes.DLC1_Mission3,
					IW_MissionTypes.DLC1_Mission6,
					IW_MissionTypes.DLC1_Mission5,
					IW_MissionTypes.DLC1_Mission7,
					IW_MissionTypes.DLC1_Mission4,
					IW_MissionTypes.DLC1_FortPhantom
			};
			// Registration uses the instance itself, so later field changes stay visible through
			// the registry.
			IW_Archetypes.RegisterFlavor(Archetype.Campaign, ID.Main, Main);

            DLC1.Name = L._("The Rise of Dmitry");
            // The string is assigned straight into a Maybe<string> field.
            DLC1.DlcPackage = "com.dradetor.ironcladtactics.dlc1";
            // DLC1 lists no missions of its own and unlocks only after DLC1_FortPhantom, the last
            // entry of Main.
            DLC1.PrerequisiteMission = IW_MissionTypes.DLC1_FortPhantom;
			DLC1.Missions = new IW_MissionType[0];
			IW_Archetypes.RegisterFlavor(Archetype.Campaign, ID.DLC1, DLC1);

			NewGamePlus.Name = L._("New Game Plus");
			// Lower than the default of 1.0, giving this campaign's icon a duller color.
			NewGamePlus.IconColorSaturation = 0.6f;
			NewGamePlus.DlcPackage = Maybe.Nothing;
			// Shares DLC1's prerequisite, so New Game Plus opens together with DLC1.
			NewGamePlus.PrerequisiteMission = IW_MissionTypes.DLC1_FortPhantom;
            NewGamePlus.Missions = new [] {
					IW_MissionTypes.NewGamePlus_FirstTutorial,
					IW_MissionTypes.NewGamePlus_FourthTutorial,
					IW_MissionTypes.NewGamePlus_WashingtonDC,
					IW_MissionTypes.NewGamePlus_SwampVA,
					IW_MissionTypes.NewGamePlus_CharlestonSC,
					IW_MissionTypes.NewGamePlus_SavannahGA,
					IW_MissionTypes.NewGamePlus_TalladegaAL,
					IW_MissionTypes.NewGamePlus_BatonRougeLA,
					IW_MissionTypes.NewGamePlus_HoustonTX,
					IW_MissionTypes.NewGamePlus_OdessaTX,
					IW_MissionTypes.NewGamePlus_SilverCityNM,
					IW_MissionTypes.NewGamePlus_WickenbergAZ,
					IW_MissionTypes.NewGamePlus_LasVegasNV,
					IW_MissionTypes.NewGamePlus_DeathValleyCA,
					IW_MissionTypes.NewGamePlus_SanFranciscoCA,
					IW_MissionTypes.NewGamePlus_PortlandOR,
					IW_MissionTypes.NewGamePlus_SeattleWA
			};
			IW_Archetypes.RegisterFlavor(Archetype.Campaign, ID.NewGamePlus, NewGamePlus);

			// This campaign never gets a Name, so it stays null.
			UnusedMissions.DlcPackage = Maybe.Nothing;
			UnusedMissions.Missions = new[] {
					IW_MissionTypes.Unused1,
					IW_MissionTypes.Unused2,
					IW_MissionTypes.Unused3,
			};
			IW_Archetypes.RegisterFlavor(Archetype.Campaign, ID.UnusedMissions, UnusedMissions);

			DLC2.Name = L._("Blood And Ironclads");
			DLC2.DlcPackage = "com.dradetor.ironcladtactics.dlc2";
			// DLC2 has an empty mission list and no prerequisite, so it is unlocked from the
			// start.
			DLC2.Missions = new IW_MissionType[0];
			IW_Archetypes.RegisterFlavor(Archetype.Campaign, ID.DLC2, DLC2);
        }
    }
}
