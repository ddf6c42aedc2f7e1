/*
 * Declares a fixed set of mission-type values as static readonly fields on one static class, so
 * the rest of the program has named, shared values to refer to. Each field is built once with
 * IW_MissionType's parameterless constructor when the class's static fields are initialized, and
 * no field can be reassigned after that. The fields fall into groups: tutorials, a main run of
 * place-named missions, a NewGamePlus_ set that repeats most of those names, and two DLC sets. No
 * field is given any data here, so whatever a mission type carries comes from IW_MissionType
 * itself.
 */
namespace IroncladWar {
    public static partial class IW_MissionTypes {
        public static readonly IW_MissionType FirstTutorial = new IW_MissionType();
        public static readonly IW_MissionType SecondTutorial = new IW_MissionType();
        public static readonly IW_MissionType ThirdTutorial = new IW_MissionType();
        public static readonly IW_MissionType FourthTutorial = new IW_MissionType();
        /// <summary>
        /// RobotButlers has no access modifier, so it is private and can be reached only from
        /// inside this class, in any of its partial declarations. RoswellNM,
        /// NewGamePlus_SecondTutorial and NewGamePlus_ThirdTutorial are private in the same way.
        /// </summary>
        static readonly IW_MissionType RobotButlers = new IW_MissionType();

        /// <summary>
        /// This group has nineteen fields, from WashingtonDC through Unused3, and all of them
        /// except RoswellNM are public.
        /// </summary>
        public static readonly IW_MissionType WashingtonDC = new IW_MissionType();
        public static readonly IW_MissionType SwampVA = new IW_MissionType();
        public static readonly IW_MissionType CharlestonSC = new IW_MissionType();
        public static readonly IW_MissionType SavannahGA = new IW_MissionType();
        public static readonly IW_MissionType TalladegaAL = new IW_MissionType();
        public static readonly IW_MissionType BatonRougeLA = new IW_MissionType();
        public static readonly IW_MissionType HoustonTX = new IW_MissionType();
        public static readonly IW_MissionType OdessaTX = new IW_MissionType();
        static readonly IW_MissionType RoswellNM = new IW_MissionType();
        public static readonly IW_MissionType SilverCityNM = new IW_MissionType();
        public static readonly IW_MissionType WickenbergAZ = new IW_MissionType();
        public static readonly IW_MissionType LasVegasNV = new IW_MissionType();
        public static readonly IW_MissionType DeathValleyCA = new IW_MissionType();
        public static readonly IW_MissionType SanFranciscoCA = new IW_MissionType();
        public static readonly IW_MissionType PortlandOR = new IW_MissionType();
        public static readonly IW_MissionType SeattleWA = new IW_MissionType();
        public static readonly IW_MissionType Unused1 = new IW_MissionType();
        public static readonly IW_MissionType Unused2 = new IW_MissionType();
        public static readonly IW_MissionType Unused3 = new IW_MissionType();

        /// <summary>
        /// Each NewGamePlus_ field repeats the name of a tutorial or place mission above, but it is
        /// a separate field assigned from its own constructor call rather than from that field.
        /// Code that handles WashingtonDC therefore has to handle NewGamePlus_WashingtonDC on its
        /// own.
        /// </summary>
        public static readonly IW_MissionType NewGamePlus_FirstTutorial = new IW_MissionType();
        static readonly IW_MissionType NewGamePlus_SecondTutorial = new IW_MissionType();
        static readonly IW_MissionType NewGamePlus_ThirdTutorial = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_FourthTutorial = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_WashingtonDC = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_SwampVA = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_CharlestonSC = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_SavannahGA = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_TalladegaAL = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_BatonRougeLA = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_HoustonTX = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_OdessaTX = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_SilverCityNM = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_WickenbergAZ = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_LasVegasNV = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_DeathValleyCA = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_SanFranciscoCA = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_PortlandOR = new IW_MissionType();
        public static readonly IW_MissionType NewGamePlus_SeattleWA = new IW_MissionType();

        /// <summary>
        /// There are two public DLC groups of eight fields each. DLC1 has seven numbered missions
        /// plus DLC1_FortPhantom, and DLC2 has eight numbered missions.
        /// </summary>
        public static readonly IW_MissionType DLC1_Mission1 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission2 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission3 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission4 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission5 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission6 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_Mission7 = new IW_MissionType();
        public static readonly IW_MissionType DLC1_FortPhantom = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission1 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission2 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission3 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission4 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission5 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission6 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission7 = new IW_MissionType();
        public static readonly IW_MissionType DLC2_Mission8 = new IW_MissionType();
    }
}
