/*
 * Defines every card as a static IW_CardType instance and fills them in during Load, which must
 * run before any card is used, since the field initializers create empty instances. Load
 * configures each card through builder helpers that layer on one another: Infantry calls Unit then
 * Weapon, Gun calls Part then Weapon, and Prop calls Unit and then locks movement. Per-card
 * settings come after the helper call so they replace its defaults, and each card is then
 * registered with IW_Archetypes. Action cards take a BattlefieldActionDelegate, built here by Hit,
 * Squad or shared delegates such as DamageBonus and ManeuverAction, plus one target enumerator per
 * target the player picks.
 */
using System.Linq;
using Impeller;
using Key = IroncladWar.IroncladWar_GlobalConfig.ResourceKey;
using Q = IroncladWar.IW_CardType.QualityAndType;

namespace IroncladWar
{
	/// <summary>
	/// The card instances, filled in and registered by Load. Props and boss pieces carry no cost, so
	/// they can be placed by missions but never played from a hand.
	/// </summary>
	public static partial class IW_CardTypes
	{
		// Ironclads
		public static readonly IW_CardType PrototypeChassis = new IW_CardType();
		/// <summary>
		/// Each field is created empty here; names, stats and behaviour come only from Load, and
		/// cards can refer to one another through these fields before Load reaches them.
		/// </summary>
		public static readonly IW_CardType PopupChassis = new IW_CardType();
		public static readonly IW_CardType SurplusChassis = new IW_CardType();
		public static readonly IW_CardType JetpackChassis = new IW_CardType();
		public static readonly IW_CardType LightChassis = new IW_CardType();
		public static readonly IW_CardType ArmorChassis = new IW_CardType();
		public static readonly IW_CardType HeavyChassis = new IW_CardType();
		public static readonly IW_CardType OverpressurizedHulk = new IW_CardType();
		public static readonly IW_CardType EarthmoverHulk = new IW_CardType();
		public static readonly IW_CardType ConcealedChassis = new IW_CardType();
		public static readonly IW_CardType SkirmishChassis = new IW_CardType();
		public static readonly IW_CardType IndustrialChassis = new IW_CardType();
		public static readonly IW_CardType VisionaryShell = new IW_CardType();
		public static readonly IW_CardType EntrenchedShell = new IW_CardType();
		public static readonly IW_CardType VictoryShell = new IW_CardType();
		public static readonly IW_CardType OnslaughtShell = new IW_CardType();
		public static readonly IW_CardType GeneratorShell = new IW_CardType();
		/// <summary>
		/// Dmitry and DmitryForPlayer are separate cards with different quality and health;
		/// EagleWarrior, InfernoCannon and their ForPlayer versions follow the same pattern.
		/// </summary>
		public static readonly IW_CardType Dmitry = new IW_CardType();
		public static readonly IW_CardType DmitryForPlayer = new IW_CardType();
		public static readonly IW_CardType FranksIronclad = new IW_CardType();
		public static readonly IW_CardType WarehouseSentry = new IW_CardType();
		public static readonly IW_CardType RocketAutomaton = new IW_CardType();
		public static readonly IW_CardType LightMarcheur = new IW_CardType();
		public static readonly IW_CardType BarrageMarcheur = new IW_CardType();
		public static readonly IW_CardType RampartMarcheur = new IW_CardType();
		public static readonly IW_CardType Eisenwalker = new IW_CardType();
		public static readonly IW_CardType Jagerwalker = new IW_CardType();
		public static readonly IW_CardType Blitzwalker = new IW_CardType();
		public static readonly IW_CardType Cow = new IW_CardType();
		// Infantry
		public static readonly IW_CardType Zouaves = new IW_CardType();
		public static readonly IW_CardType VeteranRiflemen = new IW_CardType();
		public static readonly IW_CardType InexperiencedRiflemen = new IW_CardType();
		public static readonly IW_CardType Scout = new IW_CardType();
		public static readonly IW_CardType Raider = new IW_CardType();
		public static readonly IW_CardType Saboteur = new IW_CardType();
		public static readonly IW_CardType MiningEngineer = new IW_CardType();
		public static readonly IW_CardType ShotgunMilitia = new IW_CardType();
		public static readonly IW_CardType MusketMilitia = new IW_CardType();
		public static readonly IW_CardType GliderMilitia = new IW_CardType();
		public static readonly IW_CardType Lumberjack = new IW_CardType();
		public static readonly IW_CardType Sharpshooter = new IW_CardType();
		public static readonly IW_CardType Gunslinger = new IW_CardType();
		public static readonly IW_CardType AssaultPioneer = new IW_CardType();
		public static readonly IW_CardType Technician = new IW_CardType();
		/// <summary>
		/// A second Technician card, with the same name and stats as Technician but cost 0 and
		/// internal quality.
		/// </summary>
		public static readonly IW_CardType TechnicianFree = new IW_CardType();
		public static readonly IW_CardType ConfederateCannoneer = new IW_CardType();
		public static readonly IW_CardType EagleWarrior = new IW_CardType();
		public static readonly IW_CardType EagleWarriorForPlayer = new IW_CardType();
		public static readonly IW_CardType BanditZebulon = new IW_CardType();
		public static readonly IW_CardType BanditZebulonReturn = new IW_CardType();
		public static readonly IW_CardType Voltigeur = new IW_CardType();
		public static readonly IW_CardType FrenchOfficer = new IW_CardType();
		public static readonly IW_CardType FrenchZouave = new IW_CardType();
		public static readonly IW_CardType Grenadier = new IW_CardType();
		public static readonly IW_CardType Jager = new IW_CardType();
		public static readonly IW_CardType PrussianConscript = new IW_CardType();
		// Parts
		public static readonly IW_CardType Revolver = new IW_CardType();
		public static readonly IW_CardType RifledMusket = new IW_CardType();
		public static readonly IW_CardType CarbineMusket = new IW_CardType();
		public static readonly IW_CardType ImprovedMusket = new IW_CardType();
		public static readonly IW_CardType LightCannon = new IW_CardType();
		public static readonly IW_CardType OfficersSaber = new IW_CardType();
		public static readonly IW_CardType CavalrySaber = new IW_CardType();
		public static readonly IW_CardType AssaultSaber = new IW_CardType();
		public static readonly IW_CardType MiningDrill = new IW_CardType();
		public static readonly IW_CardType WoodChipper = new IW_CardType();
		public static readonly IW_CardType GrapeshotCannon = new IW_CardType();
		public static readonly IW_CardType GatlingGun = new IW_CardType();
		public static readonly IW_CardType Tomahawk = new IW_CardType();
		public static readonly IW_CardType Spear = new IW_CardType();
		public static readonly IW_CardType InfernoCannon = new IW_CardType();
		public static readonly IW_CardType InfernoCannonForPlayer = new IW_CardType();
		public static readonly IW_CardType RayOfTerrorNew = new IW_CardType();
		public static readonly IW_CardType TheEmancipator = new IW_CardType();
		public static readonly IW_CardType WarehouseSentryCongreveRocket = new IW_CardType();
		public static readonly IW_CardType ArrowBarrageLauncher = new IW_CardType();
		public static readonly IW_CardType Mitrailleuse = new IW_CardType();
		public static readonly IW_CardType Sabre = new IW_CardType();
		public static readonly IW_CardType Epee = new IW_CardType();
		public static readonly IW_CardType Dragon = new IW_CardType();
		public static readonly IW_CardType Plow = new IW_CardType();
		public static readonly IW_CardType Banjo = new IW_CardType();
		public static readonly IW_CardType FAKE_SpanishGuitar = new IW_CardType();
		public static readonly IW_CardType FAKE_Drum = new IW_CardType();
		public static readonly IW_CardType FAKE_Harmonophone = new IW_CardType();
		public static readonly IW_CardType SecondaryFlag = new IW_CardType();
		public static readonly IW_CardType MkIIUpgradeKit = new IW_CardType();
		public static readonly IW_CardType SupplementalArmor = new IW_CardType();
		public static readonly IW_CardType Camouflage = new IW_CardType();
		public static readonly IW_CardType SymbolOfAuthority = new IW_CardType();
		public static readonly IW_CardType MaxsTrumpet = new IW_CardType();
		public static readonly IW_CardType CuirassiersHelmet = new IW_CardType();
		public static readonly IW_CardType TopHat = new IW_CardType();
		public static readonly IW_CardType HuntingCap = new IW_CardType();
		// Actions
		public static readonly IW_CardType Maneuver = new IW_CardType();
		public static readonly IW_CardType Repair = new IW_CardType();
		public static readonly IW_CardType FullSteamAhead = new IW_CardType();
		public static readonly IW_CardType SwiftAssault = new IW_CardType();
		public static readonly IW_CardType TacticalAdvantage = new IW_CardType();
		public static readonly IW_CardType LockedAndLoaded = new IW_CardType();
		public static readonly IW_CardType ArtilleryStrike = new IW_CardType();
		/// <summary>
		/// Same name and effect as ArtilleryStrike, at a cost of 2 instead of 3.
		/// </summary>
		public static readonly IW_CardType ArtilleryStrikeCheaper = new IW_CardType();
		public static readonly IW_CardType Dynamite = new IW_CardType();
		public static readonly IW_CardType VinVitae = new IW_CardType();
		public static readonly IW_CardType ChainOfCommand = new IW_CardType();
		public static readonly IW_CardType Reinforcements = new IW_CardType();
		public static readonly IW_CardType Retreat = new IW_CardType();
		public static readonly IW_CardType GoliathSquad = new IW_CardType();
		/// <summary>
		/// Leads with a Heavy Chassis instead of a Surplus Chassis; see Squad.
		/// </summary>
		public static readonly IW_CardType GoliathSquadWithHeavy = new IW_CardType();
		// Props and boss pieces
		public static readonly IW_CardType PropHeavyWreckage = new IW_CardType();
		public static readonly IW_CardType PropMachinery = new IW_CardType();
		public static readonly IW_CardType JeffersonStatue = new IW_CardType();
		public static readonly IW_CardType AssaultPioneerBarricade = new IW_CardType();
		public static readonly IW_CardType ArmoredBarricade = new IW_CardType();
		public static readonly IW_CardType BerlinBarricade = new IW_CardType();
		public static readonly IW_CardType WorkInProgress = new IW_CardType();
		public static readonly IW_CardType ArrowBarrageEmplacementBase = new IW_CardType();
		public static readonly IW_CardType PlantationBuilding = new IW_CardType();
		/// <summary>
		/// Shares its name with PlantationBuilding but is made invulnerable in Load;
		/// FortPhantomBossInvisibleSegment follows the same pattern.
		/// </summary>
		public static readonly IW_CardType PlantationBuildingInvisibleSegment = new IW_CardType();
		public static readonly IW_CardType PlantationTreeA = new IW_CardType();
		public static readonly IW_CardType PlantationTreeB = new IW_CardType();
		public static readonly IW_CardType PlantationTreeC = new IW_CardType();
		public static readonly IW_CardType ForestTreeA = new IW_CardType();
		public static readonly IW_CardType ForestTreeB = new IW_CardType();
		public static readonly IW_CardType FortPhantomBoss = new IW_CardType();
		public static readonly IW_CardType FortPhantomBossInvisibleSegment = new IW_CardType();

		public static void Load()
		{
			// Local names for the factions used below, each bound to the CardFaction member shown;
			// Neutral is CardFaction.None, the same faction Prop gives every prop.
			const CardFaction Army = CardFaction.EnglandFrance, Experimental = CardFaction.Japan, Mercenary = CardFaction.SovietUnion,
				Native = CardFaction.China, Dmitrys = CardFaction.Germany, French = CardFaction.America, Neutral = CardFaction.None;
			// Weight classes passed to Unit for ironclads; Infantry always passes Light itself.
			const MarcherWeightClass Light = MarcherWeightClass.Light, Heavy = MarcherWeightClass.Heavy, Auxiliary = MarcherWeightClass.Auxiliary;
			// The Unit calls below pass Ironclad as the suit; Infantry supplies CardSuit.Infantry
			// itself, and Prop also uses Ironclad.
			const CardSuit Ironclad = CardSuit.Ironclad;

			// --- Ironclads ---
			Unit(PrototypeChassis, L._("Prototype Chassis"), Ironclad, Army, Q.Ordinary, 3, 4, 1, 1, Light, Key.Ironclad_Prototype);
			// The Unit call above gives cost 3, health 4, speed 1, victory 1 and Light weight; the
			// head key is set afterwards because Unit does not touch it.
			PrototypeChassis.Marcher.Head = Key.Part_PrototypeHead;
			// Each card is registered with IW_Archetypes under Archetype.Card only after its setup
			// is complete.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PrototypeChassis, PrototypeChassis);

			// Cheaper and frailer than the Prototype Chassis: cost 2, health 3.
			Unit(LightChassis, L._("Light Chassis"), Ironclad, Army, Q.Ordinary, 2, 3, 1, 1, Light, Key.Ironclad_Light);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.LightChassis, LightChassis);

			// Cost 5, health 7, speed 1 and victory 2, the only Army ironclad here worth 2
			// victory.
			Unit(HeavyChassis, L._("Heavy Chassis"), Ironclad, Army, Q.Classical, 5, 7, 1, 2, Heavy, Key.Ironclad_Heavy);
			// A second animation key, kept alongside the one Unit stored.
			HeavyChassis.Marcher.AnimationAlternate = Key.Ironclad_ConfederateHeavy;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.HeavyChassis, HeavyChassis);

			Unit(ArmorChassis, L._("Armor Chassis"), Ironclad, Army, Q.Classical, 4, 5, 1, 1, Heavy, Key.Ironclad_Armored);
			// Armored is set after Unit, which leaves it untouched.
			ArmorChassis.Marcher.Armored = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArmorChassis, ArmorChassis);

			// Cost 1, health 2 and Auxiliary weight; Squad also deploys this card in the lanes
			// beside the squad's lead.
			Unit(SurplusChassis, L._("Surplus Chassis"), Ironclad, Army, Q.Classical, 1, 2, 1, 1, Auxiliary, Key.Ironclad_Surplus);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SurplusChassis, SurplusChassis);

			Unit(IndustrialChassis, L._("Industrial Chassis"), Ironclad, Army, Q.Classical, 3, 5, 1, 1, Heavy, Key.Ironclad_Industrial);
			IndustrialChassis.Marcher.Head = Key.Part_IndustrialHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.IndustrialChassis, IndustrialChassis);

			Unit(PopupChassis, L._("Popup Chassis"), Ironclad, Experimental, Q.Classical, 3, 3, 1, 1, Light, Key.Ironclad_PopUp);
			PopupChassis.Marcher.DeployAnimation = DeployAnimation.PopUp;
			// Replaces the DeployableRows enumerator that Unit installed, so placement comes from
			// DeployableSquaresBehindFriendlyIronclads instead; the assignment has to follow the
			// Unit call or Unit would overwrite it.
			PopupChassis.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableSquaresBehindFriendlyIronclads };
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PopupChassis, PopupChassis);

			// Speed 2 at cost 4, with its own deploy animation.
			Unit(JetpackChassis, L._("Jetpack Chassis"), Ironclad, Experimental, Q.Classical, 4, 3, 2, 1, Light, Key.Ironclad_Jetpack);
			JetpackChassis.Marcher.DeployAnimation = DeployAnimation.Jetpack;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.JetpackChassis, JetpackChassis);

			Unit(ConcealedChassis, L._("Concealed Chassis"), Ironclad, Experimental, Q.Classical, 3, 3, 1, 1, Light, Key.Ironclad_Concealed);
			ConcealedChassis.Marcher.DeployAnimation = DeployAnimation.Decloak;
			// The same kind of enumerator replacement as Popup Chassis, using
			// DeployableSquaresInFirstThreeColumns.
			ConcealedChassis.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableSquaresInFirstThreeColumns };
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ConcealedChassis, ConcealedChassis);

			Unit(SkirmishChassis, L._("Skirmish Chassis"), Ironclad, Experimental, Q.Classical, 2, 3, 2, 1, Light, Key.Ironclad_Skirmisher);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SkirmishChassis, SkirmishChassis);

			// Speed 2 on a Heavy hulk.
			Unit(OverpressurizedHulk, L._("Overpressurized Hulk"), Ironclad, Mercenary, Q.Classical, 3, 4, 2, 1, Heavy, Key.Ironclad_Overpressurized);
			OverpressurizedHulk.Marcher.Head = Key.Part_MercenaryHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.OverpressurizedHulk, OverpressurizedHulk);

			Unit(EarthmoverHulk, L._("Earthmover Hulk"), Ironclad, Mercenary, Q.Classical, 5, 6, 1, 1, Heavy, Key.Ironclad_Earthmover);
			EarthmoverHulk.Marcher.Head = Key.Part_MercenaryHead;
			// Marks this hulk as an earthmover; Unit never sets the flag.
			EarthmoverHulk.Marcher.IsEarthmover = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.EarthmoverHulk, EarthmoverHulk);

			// Cost Maybe.Nothing, so it can be placed by a mission but never played from a hand.
			Unit(FranksIronclad, L._("Frank's Ironclad"), Ironclad, Mercenary, Q.InternalUse, Maybe.Nothing, 8, 1, 1, Heavy, Key.Ironclad_Heavy);
			FranksIronclad.Marcher.Head = Key.Part_MercenaryHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FranksIronclad, FranksIronclad);

			// The Dmitrys shells are all internal-use cards.
			Unit(VisionaryShell, L._("Visionary Shell"), Ironclad, Dmitrys, Q.InternalUse, 2, 3, 1, 1, Light, Key.Ironclad_VisionaryShell);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.VisionaryShell, VisionaryShell);

			Unit(OnslaughtShell, L._("Onslaught Shell"), Ironclad, Dmitrys, Q.InternalUse, 3, 5, 1, 1, Heavy, Key.Ironclad_OnslaughtShell);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.OnslaughtShell, OnslaughtShell);

			Unit(VictoryShell, L._("Victory Shell"), Ironclad, Dmitrys, Q.InternalUse, 3, 3, 1, 2, Light, Key.Ironclad_VictoryShell);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.VictoryShell, VictoryShell);

			// Victory 0, paired with GeneratesAP set after Unit.
			Unit(GeneratorShell, L._("Generator Shell"), Ironclad, Dmitrys, Q.InternalUse, 3, 4, 1, 0, Light, Key.Ironclad_GeneratorShell);
			GeneratorShell.Marcher.GeneratesAP = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GeneratorShell, GeneratorShell);

			Unit(EntrenchedShell, L._("Entrenched Shell"), Ironclad, Dmitrys, Q.InternalUse, 3, 6, 0, 0, Heavy, Key.Ironclad_EntrenchedShell);
			// Speed 0 and victory 0 from Unit, plus Immobile.
			EntrenchedShell.Marcher.Immobile = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.EntrenchedShell, EntrenchedShell);

			// Boss version: health 12, internal quality, and the boss layout set below.
			Unit(Dmitry, L._("Dmitry"), Ironclad, Dmitrys, Q.InternalUse, 8, 12, 1, 3, Heavy, Key.Ironclad_Dmitry);
			Dmitry.Marcher.Head = Key.Part_DmitryHead;
			Dmitry.Marcher.UseBossLayout = true;
			// Starts equipped with RayOfTerrorNew, which Load fills in further down; the field
			// already holds its instance, so the reference is set here and that card's stats
			// arrive later in the same call.
			Dmitry.Marcher.PreEquipment = RayOfTerrorNew;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Dmitry, Dmitry);

			// Player version: Champion quality and health 10, no boss layout, its own faction art
			// and a single-card counter.
			Unit(DmitryForPlayer, L._("Dmitry"), Ironclad, Dmitrys, Q.Champion, 8, 10, 1, 3, Heavy, Key.Ironclad_Dmitry);
			DmitryForPlayer.Marcher.Head = Key.Part_DmitryHead;
			DmitryForPlayer.Marcher.PreEquipment = RayOfTerrorNew;
			DmitryForPlayer.FactionArtOverride = IW_CardType.DmitryPlayerFactionArt;
			DmitryForPlayer.ShowSingleCardCounter = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.DmitryForPlayer, DmitryForPlayer);

			// Stands on its rail (speed 0) and changes lanes only by Maneuver.
			Unit(WarehouseSentry, L._("Warehouse Sentry"), Ironclad, Dmitrys, Q.InternalUse, Maybe.Nothing, 12, 0, 0, Heavy, Key.Ironclad_WarehouseSentry);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.WarehouseSentry, WarehouseSentry);

			Unit(RocketAutomaton, L._("Rocket Automaton"), Ironclad, Dmitrys, Q.InternalUse, 2, 1, 1, 1, Auxiliary, Key.Ironclad_RocketAutomaton);
			RocketAutomaton.Marcher.AllowsEquipment = false;
			RocketAutomaton.Marcher.DeployAnimation = DeployAnimation.SpawnedInSquare;
			// The enumerator is built around WarehouseSentry, so this card's deploy squares are
			// tied to the player's units of that card; the automaton also takes no parts.
			RocketAutomaton.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableSquaresInFrontOfOwnedUnitsWithSpecificMarcherType(WarehouseSentry) };
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.RocketAutomaton, RocketAutomaton);

			Unit(LightMarcheur, L._("Light Marcheur"), Ironclad, French, Q.Classical, 2, 3, 1, 1, Light, Key.Ironclad_LightMarcheur);
			LightMarcheur.Marcher.Head = Key.Part_FrenchHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.LightMarcheur, LightMarcheur);

			Unit(BarrageMarcheur, L._("Barrage Marcheur"), Ironclad, French, Q.Classical, 4, 5, 1, 1, Heavy, Key.Ironclad_BarrageMarcheur);
			BarrageMarcheur.Marcher.Head = Key.Part_FrenchHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.BarrageMarcheur, BarrageMarcheur);

			Unit(RampartMarcheur, L._("Rampart Marcheur"), Ironclad, French, Q.Classical, 4, 7, 1, 1, Heavy, Key.Ironclad_RampartMarcheur);
			RampartMarcheur.Marcher.Head = Key.Part_FrenchHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.RampartMarcheur, RampartMarcheur);

			Unit(Eisenwalker, L._("Eisenwalker"), Ironclad, Dmitrys, Q.Classical, 4, 6, 1, 1, Heavy, Key.Ironclad_Eisenwalker);
			Eisenwalker.Marcher.Head = Key.Part_GermanHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Eisenwalker, Eisenwalker);

			Unit(Jagerwalker, L._("Jagerwalker"), Ironclad, Dmitrys, Q.Classical, 3, 4, 1, 1, Light, Key.Ironclad_Jaegerwalker);
			Jagerwalker.Marcher.Head = Key.Part_GermanHead;
			Jagerwalker.Marcher.DeployAnimation = DeployAnimation.Jaegerwalker;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Jagerwalker, Jagerwalker);

			Unit(Blitzwalker, L._("Blitzwalker"), Ironclad, Dmitrys, Q.Classical, 3, 3, 2, 1, Light, Key.Ironclad_Blitzwalker);
			Blitzwalker.Marcher.Head = Key.Part_GermanHead;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Blitzwalker, Blitzwalker);

			// Scores by walking off the far side; it takes no parts.
			Unit(Cow, L._("Cow"), Ironclad, Neutral, Q.InternalUse, Maybe.Nothing, 2, 1, 1, Auxiliary, Key.None);
			// Cost Nothing and Key.None art come from the Unit call above; equipment is then
			// disallowed.
			Cow.Marcher.AllowsEquipment = false;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Cow, Cow);

			// --- Infantry (each carries its own weapon) ---
			Infantry(InexperiencedRiflemen, L._("Inexperienced Riflemen"), Army, Q.Ordinary, 1, 1, 1, 1, Key.Infantry_InexperiencedRiflemen, 1, "XX");
			// Infantry gives cost 1, health 1, speed 1, victory 1, Light weight and the Infantry
			// suit, then a primary weapon of damage 1; Reinforcements deploys this card.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.InexperiencedRiflemen, InexperiencedRiflemen);

			// Cost 2 and health 2 with damage 1.
			Infantry(VeteranRiflemen, L._("Veteran Riflemen"), Army, Q.Classical, 2, 2, 1, 1, Key.Infantry_VeteranRiflemen, 1, "XXX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.VeteranRiflemen, VeteranRiflemen);

			// Speed 2 for a cost of 1.
			Infantry(Scout, L._("Scout"), Army, Q.Ordinary, 1, 1, 2, 1, Key.Infantry_Scout, 1, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Scout, Scout);

			Infantry(Zouaves, L._("Zouaves"), Army, Q.Classical, 2, 2, 1, 1, Key.Infantry_Zouave, 1, "XX");
			// Armored is set after Infantry, as for Armor Chassis.
			Zouaves.Marcher.Armored = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Zouaves, Zouaves);

			Infantry(AssaultPioneer, L._("Assault Pioneer"), Army, Q.Classical, 2, 2, 1, 1, Key.Infantry_AssaultPioneer, 1, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.AssaultPioneer, AssaultPioneer);

			// Repairs the friendly unit ahead of it.
			Infantry(Technician, L._("Technician"), Army, Q.Classical, 2, 2, 1, 0, Key.Infantry_Technician, -1, "X");
			// Healer must follow Infantry: it reads Suit, which Infantry has just set, and so
			// picks IroncladHealedByAction as the hit animation; the damage of -1 passed to
			// Infantry is kept.
			Healer(Technician);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Technician, Technician);

			// Cost 0 means a free play from a hand, unlike Maybe.Nothing, which means no cost at
			// all and no play from a hand.
			Infantry(TechnicianFree, L._("Technician"), Army, Q.InternalUse, 0, 2, 1, 0, Key.Infantry_Technician, -1, "X");
			Healer(TechnicianFree);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.TechnicianFree, TechnicianFree);

			// Speed 0 and victory 0, with Immobile set next.
			Infantry(ConfederateCannoneer, L._("Confederate Cannoneer"), Army, Q.InternalUse, 3, 2, 0, 0, Key.Infantry_Cannoneer, 2, ".XX");
			ConfederateCannoneer.Marcher.Immobile = true;
			// Overrides the reload duration after Weapon, which sets only slot, damage and range.
			ConfederateCannoneer.Equipment.ReloadDuration = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ConfederateCannoneer, ConfederateCannoneer);

			// Cost Nothing; Legendary ties both Zebulon cards to the same identity.
			Infantry(BanditZebulon, L._("Bandit Zebulon"), Army, Q.InternalUse, Maybe.Nothing, 3, 1, 1, Key.Infantry_Zebulon, 2, "XX");
			BanditZebulon.Marcher.Legendary = LegendaryIdentity.Zebulon;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.BanditZebulon, BanditZebulon);

			// The returning Zebulon has health 4 and damage 3, against 3 and 2 for the first.
			Infantry(BanditZebulonReturn, L._("Bandit Zebulon"), Army, Q.InternalUse, Maybe.Nothing, 4, 1, 1, Key.Infantry_Zebulon, 3, "XX");
			BanditZebulonReturn.Marcher.Legendary = LegendaryIdentity.Zebulon;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.BanditZebulonReturn, BanditZebulonReturn);

			Infantry(Raider, L._("Raider"), Mercenary, Q.Classical, 2, 1, 2, 1, Key.Infantry_Raider, 1, "X");
			// Set after Infantry, which has no parameter for it.
			Raider.Marcher.RaidActionPoints = 2;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Raider, Raider);

			// Reuses the Raider art with victory 2, internal quality and no raid action points.
			Infantry(Saboteur, L._("Saboteur"), Mercenary, Q.InternalUse, 2, 1, 2, 2, Key.Infantry_Raider, 1, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Saboteur, Saboteur);

			Infantry(MiningEngineer, L._("Mining Engineer"), Mercenary, Q.Classical, 2, 2, 1, 0, Key.Infantry_MiningEngineer, 1, "X");
			// Shares CanMineGoldVeins and the drill hit animation with the MiningDrill part.
			MiningEngineer.Equipment.CanMineGoldVeins = true;
			MiningEngineer.Equipment.HitAnimation = Animation.UnitHitByDrill;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.MiningEngineer, MiningEngineer);

			Infantry(ShotgunMilitia, L._("Shotgun Militia"), Mercenary, Q.Classical, 1, 1, 1, 1, Key.Infantry_ShotgunMilitia, 2, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ShotgunMilitia, ShotgunMilitia);

			Infantry(MusketMilitia, L._("Musket Militia"), Mercenary, Q.Classical, 1, 1, 1, 1, Key.Infantry_MusketMilitia, 1, "XX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.MusketMilitia, MusketMilitia);

			Infantry(GliderMilitia, L._("Glider Militia"), Mercenary, Q.Classical, 2, 1, 1, 1, Key.Infantry_MusketMilitia, 1, "XX");
			// The glider deploy animation pairs with its own enumerator on the next line, which
			// replaces DeployableRows.
			GliderMilitia.Marcher.DeployAnimation = DeployAnimation.GliderMilitia;
			GliderMilitia.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableSquaresForGliderMercenary };
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GliderMilitia, GliderMilitia);

			Infantry(Lumberjack, L._("Lumberjack"), Mercenary, Q.Classical, 2, 2, 1, 1, Key.Infantry_Lumberjack, 2, "X");
			// Infantry always sets Light weight, so Heavy must be applied after it; moved above
			// the Infantry call it would be overwritten.
			Lumberjack.Marcher.WeightClass = Heavy;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Lumberjack, Lumberjack);

			Infantry(Sharpshooter, L._("Sharpshooter"), Mercenary, Q.Classical, 2, 1, 1, 1, Key.Infantry_Sharpshooter, 2, ".XX");
			// The deploying-infantry form of the minimum range rule, where LightCannon uses the
			// plain form.
			Sharpshooter.Rule = IW_CardType.CreateMinimumRangeRuleForDeployingInfantry(2);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Sharpshooter, Sharpshooter);

			Infantry(Gunslinger, L._("Gunslinger"), Mercenary, Q.Classical, 2, 2, 1, 1, Key.Infantry_Gunslinger, 1, "XX");
			// One extra attack, as on the Gatling Gun.
			Gunslinger.Equipment.ExtraAttacks = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Gunslinger, Gunslinger);

			Infantry(EagleWarrior, L._("Eagle Warrior"), Native, Q.InternalUse, 2, 2, 1, 1, Key.Infantry_EagleWarrior, 2, "X");
			EagleWarrior.Marcher.Armored = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.EagleWarrior, EagleWarrior);

			// Champion version: cost 3 and health 3, against 2 and 2 for the internal Eagle
			// Warrior.
			Infantry(EagleWarriorForPlayer, L._("Eagle Warrior"), Native, Q.Champion, 3, 3, 1, 1, Key.Infantry_EagleWarrior, 2, "X");
			EagleWarriorForPlayer.Marcher.Armored = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.EagleWarriorForPlayer, EagleWarriorForPlayer);

			Infantry(Voltigeur, L._("Voltigeur"), French, Q.Classical, 1, 1, 2, 1, Key.Infantry_Voltigeur, 1, "XX");
			Voltigeur.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableSquaresInFirstThreeColumns };
			// The French infantry share one faction art override, while the French ironclads set a
			// head key instead.
			Voltigeur.FactionArtOverride = IW_CardType.FrenchInfantryFactionArt;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Voltigeur, Voltigeur);

			Infantry(FrenchOfficer, L._("French Officer"), French, Q.Classical, 2, 2, 1, 1, Key.Infantry_SousLieutenant, 2, "X");
			FrenchOfficer.FactionArtOverride = IW_CardType.FrenchInfantryFactionArt;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FrenchOfficer, FrenchOfficer);

			Infantry(FrenchZouave, L._("French Zouave"), French, Q.Classical, 2, 2, 1, 1, Key.Infantry_FrenchZouave, 1, "XX");
			FrenchZouave.Marcher.Armored = true;
			FrenchZouave.FactionArtOverride = IW_CardType.FrenchInfantryFactionArt;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FrenchZouave, FrenchZouave);

			Infantry(Grenadier, L._("Grenadier"), Dmitrys, Q.Classical, 2, 2, 1, 1, Key.Infantry_Grenadier, 2, ".X");
			// Splash damage and a grenade hit animation on the infantry's own weapon.
			Grenadier.Equipment.SplashDamage = true;
			Grenadier.Equipment.HitAnimation = Animation.UnitHitByGrenade;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Grenadier, Grenadier);

			// Scoring grants the other friendly units a damage bonus.
			Infantry(Jager, L._("Jager"), Dmitrys, Q.Classical, 1, 1, 2, 1, Key.Infantry_Jaeger, 1, "XX");
			// OnScoreGrantDamageBonus is a marcher flag set after Infantry.
			Jager.Marcher.OnScoreGrantDamageBonus = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Jager, Jager);

			// Shares the Jager art key.
			Infantry(PrussianConscript, L._("Prussian Conscript"), Dmitrys, Q.Classical, 1, 1, 1, 1, Key.Infantry_Jaeger, 1, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PrussianConscript, PrussianConscript);

			// --- Weapons (primary parts) ---
			Gun(Revolver, L._("Revolver"), Army, Q.Ordinary, 1, Key.Part_Revolver, 1, "X");
			// Gun makes a Part card in the primary slot, aimed at
			// FriendlyIroncladsThatCanEquipParts, then Weapon sets damage 1 and the range; this
			// one costs 1 at Ordinary quality.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Revolver, Revolver);

			Gun(RifledMusket, L._("Rifled Musket"), Army, Q.Ordinary, 2, Key.Part_RifleMusket, 1, "XX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.RifledMusket, RifledMusket);

			Gun(CarbineMusket, L._("Carbine Musket"), Army, Q.Classical, 2, Key.Part_CarbineMusket, 2, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.CarbineMusket, CarbineMusket);

			Gun(ImprovedMusket, L._("Improved Musket"), Army, Q.Classical, 3, Key.Part_ImprovedRifle, 2, "XX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ImprovedMusket, ImprovedMusket);

			Gun(LightCannon, L._("Light Cannon"), Army, Q.Classical, 3, Key.Part_Cannon, 3, ".XX");
			// Reload duration and a minimum range rule of 2, both set after Gun.
			LightCannon.Equipment.ReloadDuration = 1;
			LightCannon.Rule = IW_CardType.CreateMinimumRangeRule(2);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.LightCannon, LightCannon);

			Gun(CavalrySaber, L._("Cavalry Saber"), Army, Q.Classical, 1, Key.Part_CavalrySaber, 2, "X");
			// The sword hit animation is set after Gun; Officer's Saber, Assault Saber and Sabre
			// do the same.
			CavalrySaber.Equipment.HitAnimation = Animation.UnitHitBySword;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.CavalrySaber, CavalrySaber);

			Gun(OfficersSaber, L._("Officer's Saber"), Army, Q.Classical, 2, Key.Part_OfficerSaber, 3, "X");
			OfficersSaber.Equipment.HitAnimation = Animation.UnitHitBySword;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.OfficersSaber, OfficersSaber);

			// No art key, damage 1.
			Gun(Plow, L._("Plow"), Army, Q.Classical, 1, Key.None, 1, "X");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Plow, Plow);

			// Instruments play friendly units back into shape instead of hurting the enemy.
			Gun(Banjo, L._("Banjo"), Army, Q.Classical, 2, Key.None, -1, "X");
			// Healer after Gun reads Suit Part, not Infantry, so instruments get UnitBuffedByMusic
			// as their hit animation; damage -1 is passed as for Technician.
			Healer(Banjo);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Banjo, Banjo);

			// Neutral, internal and cost Nothing, so the three FAKE_ instruments cannot be played
			// from a hand.
			Gun(FAKE_SpanishGuitar, L._("Spanish Guitar"), Neutral, Q.InternalUse, Maybe.Nothing, Key.None, -1, "X");
			Healer(FAKE_SpanishGuitar);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FAKE_SpanishGuitar, FAKE_SpanishGuitar);

			Gun(FAKE_Harmonophone, L._("Harmonophone"), Neutral, Q.InternalUse, Maybe.Nothing, Key.None, -1, "X");
			Healer(FAKE_Harmonophone);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FAKE_Harmonophone, FAKE_Harmonophone);

			Gun(FAKE_Drum, L._("Drum"), Neutral, Q.InternalUse, Maybe.Nothing, Key.None, -1, "X");
			Healer(FAKE_Drum);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FAKE_Drum, FAKE_Drum);

			Gun(MiningDrill, L._("Mining Drill"), Mercenary, Q.Classical, 2, Key.Part_Drill, 2, "X");
			MiningDrill.Equipment.CanMineGoldVeins = true;
			MiningDrill.Equipment.HitAnimation = Animation.UnitHitByDrill;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.MiningDrill, MiningDrill);

			Gun(WoodChipper, L._("Wood Chipper"), Mercenary, Q.Classical, 3, Key.Part_Woodchipper, 3, "X");
			WoodChipper.Equipment.HitAnimation = Animation.UnitHitBySawdust;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.WoodChipper, WoodChipper);

			Gun(GrapeshotCannon, L._("Grapeshot Cannon"), Mercenary, Q.Classical, 3, Key.Part_GrapeshotCannon, 2, "X/X/X");
			// Hits every target in range rather than one.
			GrapeshotCannon.Equipment.HitsAllTargetsInRange = true;
			GrapeshotCannon.Equipment.HitAnimation = Animation.UnitHitByGrapeshot;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GrapeshotCannon, GrapeshotCannon);

			Gun(GatlingGun, L._("Gatling Gun"), Mercenary, Q.Classical, 4, Key.Part_GatlingGun, 1, "XXX");
			// Damage 1 with one extra attack.
			GatlingGun.Equipment.ExtraAttacks = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GatlingGun, GatlingGun);

			Gun(Tomahawk, L._("Tomahawk"), Native, Q.Classical, 1, Key.Part_TomahawkMelee, 2, "X");
			Tomahawk.Equipment.HitAnimation = Animation.UnitHitByTomahawk;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Tomahawk, Tomahawk);

			Gun(Spear, L._("Spear"), Native, Q.Classical, 1, Key.Part_Spear, 1, "XX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Spear, Spear);

			Gun(ArrowBarrageLauncher, L._("Arrow Barrage Launcher"), Native, Q.InternalUse, Maybe.Nothing, Key.Part_ArrowBarrage, 1, "XX/XX/XX");
			// The Arrow Barrage Emplacement prop carries this launcher as PreEquipment; the
			// launcher itself has cost Nothing.
			ArrowBarrageLauncher.Equipment.HitsAllTargetsInRange = true;
			ArrowBarrageLauncher.Equipment.HitAnimation = Animation.UnitHitByArrow;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArrowBarrageLauncher, ArrowBarrageLauncher);

			Gun(AssaultSaber, L._("Assault Saber"), Dmitrys, Q.Classical, 2, Key.Part_AssaultSaber, 3, "X");
			AssaultSaber.Equipment.HitAnimation = Animation.UnitHitBySword;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.AssaultSaber, AssaultSaber);

			Gun(TheEmancipator, L._("The Emancipator"), Dmitrys, Q.InternalUse, 3, Key.Part_Emancipator, 2, "XX");
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.TheEmancipator, TheEmancipator);

			Gun(InfernoCannon, L._("Inferno Cannon"), Dmitrys, Q.InternalUse, 4, Key.Part_InfernoCannon, 3, "XX");
			// Inferno sets fire, a reload duration of 1 and the fire hit animation; the player
			// version below gets the same, plus its faction art.
			Inferno(InfernoCannon);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.InfernoCannon, InfernoCannon);

			Gun(InfernoCannonForPlayer, L._("Inferno Cannon"), Dmitrys, Q.Champion, 4, Key.Part_InfernoCannon, 3, "XX");
			Inferno(InfernoCannonForPlayer);
			InfernoCannonForPlayer.FactionArtOverride = IW_CardType.DmitryPlayerFactionArt;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.InfernoCannonForPlayer, InfernoCannonForPlayer);

			Gun(RayOfTerrorNew, L._("Ray of Terror"), Dmitrys, Q.InternalUse, Maybe.Nothing, Key.Part_RayOfTerror, 2, "XXX");
			// Cost Nothing: it reaches the field as PreEquipment of both Dmitry cards rather than
			// from a hand.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.RayOfTerrorNew, RayOfTerrorNew);

			Gun(WarehouseSentryCongreveRocket, L._("Congreve Rocket"), Dmitrys, Q.InternalUse, 2, Key.Part_WarehouseSentryCongreveRocket, 2, "XXXX");
			// An internal weapon of cost 2 with a rocket hit animation.
			WarehouseSentryCongreveRocket.Equipment.HitAnimation = Animation.UnitHitByRocket;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.WarehouseSentryCongreveRocket, WarehouseSentryCongreveRocket);

			Gun(Mitrailleuse, L._("Mitrailleuse"), French, Q.Classical, 4, Key.Part_Mitrailleuse, 1, "XXX");
			// Hits all targets in range, like the Grapeshot Cannon.
			Mitrailleuse.Equipment.HitsAllTargetsInRange = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Mitrailleuse, Mitrailleuse);

			Gun(Sabre, L._("Sabre"), French, Q.Classical, 1, Key.Part_Sabre, 2, "X");
			Sabre.Equipment.HitAnimation = Animation.UnitHitBySword;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Sabre, Sabre);

			Gun(Epee, L._("Epee"), French, Q.Classical, 2, Key.Part_Epee, 3, "X");
			Epee.Equipment.HitAnimation = Animation.UnitHitByEpee;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Epee, Epee);

			Gun(Dragon, L._("Dragon"), French, Q.Classical, 3, Key.Part_Dragon, 2, "XX");
			Dragon.Equipment.HitAnimation = Animation.UnitHitByFire;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Dragon, Dragon);

			// --- Head parts (secondary slot) ---
			Part(SecondaryFlag, L._("Secondary Flag"), Army, Q.Classical, 1, EquipmentSlot.Secondary, Key.Part_UnionFlag);
			// Part puts head parts in the Secondary slot with no damage or range; each one then
			// sets the modifier or flag it grants.
			SecondaryFlag.Equipment.EnablesFlagCapturing = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SecondaryFlag, SecondaryFlag);

			Part(MkIIUpgradeKit, L._("MkII Upgrade Kit"), Army, Q.Classical, 2, EquipmentSlot.Secondary, Key.Part_MarkIIUpgradeKit);
			// Adds 1 damage, the same modifier as the Hunting Cap.
			MkIIUpgradeKit.Equipment.DamageModifier = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.MkIIUpgradeKit, MkIIUpgradeKit);

			Part(SupplementalArmor, L._("Supplemental Armor"), Army, Q.Classical, 2, EquipmentSlot.Secondary, Key.Part_SupplementalArmor);
			// Adds 3 to maximum health.
			SupplementalArmor.Equipment.MaxHealthModifier = 3;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SupplementalArmor, SupplementalArmor);

			Part(TopHat, L._("Top Hat"), Army, Q.Classical, 1, EquipmentSlot.Secondary, Key.None);
			// No art key; an equip animation is set instead, together with IsFancy and a victory
			// bonus of 1.
			TopHat.Equipment.IsFancy = true;
			TopHat.Equipment.VictoryModifier = 1;
			TopHat.Equipment.EquipAnimation = Animation.UnitEquipsTopHat;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.TopHat, TopHat);

			Part(HuntingCap, L._("Hunting Cap"), Army, Q.Classical, 1, EquipmentSlot.Secondary, Key.None);
			HuntingCap.Equipment.DamageModifier = 1;
			HuntingCap.Equipment.EquipAnimation = Animation.UnitEquipsHuntingCap;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.HuntingCap, HuntingCap);

			Part(Camouflage, L._("Camouflage"), Experimental, Q.Classical, 1, EquipmentSlot.Secondary, Key.Part_Camouflage);
			// AddsArmor, also set by the Cuirassier's Helmet.
			Camouflage.Equipment.AddsArmor = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Camouflage, Camouflage);

			Part(SymbolOfAuthority, L._("Symbol of Authority"), Dmitrys, Q.Classical, 2, EquipmentSlot.Secondary, Key.Part_SymbolOfAuthority);
			SymbolOfAuthority.Equipment.VictoryModifier = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SymbolOfAuthority, SymbolOfAuthority);

			Part(MaxsTrumpet, L._("Max's Trumpet"), French, Q.Classical, 2, EquipmentSlot.Secondary, Key.Part_Trumpet);
			// Adds 1 to speed.
			MaxsTrumpet.Equipment.SpeedModifier = 1;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.MaxsTrumpet, MaxsTrumpet);

			Part(CuirassiersHelmet, L._("Cuirassier's Helmet"), French, Q.Classical, 1, EquipmentSlot.Secondary, Key.Part_CuirassierHead);
			CuirassiersHelmet.Equipment.AddsArmor = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.CuirassiersHelmet, CuirassiersHelmet);

			// --- Actions ---
			Tactic(Maneuver, L._("Maneuver"), Neutral, Q.Ordinary, 1, ManeuverAction, IW_TargetEnumerators.FriendlyUnitsThatCanManeuver, IW_TargetEnumerators.LanesAdjacentToPriorUnit);
			// Maneuver passes two enumerators, so the player picks a friendly unit and then a
			// lane, matching the two targets ManeuverAction reads; the rule is set after Tactic.
			Maneuver.Rule = IW_CardType.ManeuverRule;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Maneuver, Maneuver);

			Tactic(Repair, L._("Repair"), Neutral, Q.Ordinary, 1, Hit(-3, Animation.IroncladHealedByAction), IW_TargetEnumerators.FriendlyIroncladsInjured);
			// Hit with -3 queues a healing attack of 3 on a unit from FriendlyIroncladsInjured.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Repair, Repair);

			Tactic(FullSteamAhead, L._("Full Steam Ahead"), Army, Q.Classical, 1, Advance, IW_TargetEnumerators.FriendlyIroncladsThatCanMove);
			// Full Steam Ahead and Swift Assault share Advance; they differ in faction and in the
			// enumerator that picks the unit.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FullSteamAhead, FullSteamAhead);

			Tactic(SwiftAssault, L._("Swift Assault"), French, Q.Classical, 1, Advance, IW_TargetEnumerators.FriendlyInfantry);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.SwiftAssault, SwiftAssault);

			Tactic(TacticalAdvantage, L._("Tactical Advantage"), Army, Q.Classical, 1, DamageBonus, IW_TargetEnumerators.FriendlyUnits);
			// Tactical Advantage and Locked and Loaded share DamageBonus; the latter costs 2 and
			// also draws a card after playing.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.TacticalAdvantage, TacticalAdvantage);

			Tactic(LockedAndLoaded, L._("Locked and Loaded"), Mercenary, Q.Classical, 2, DamageBonus, IW_TargetEnumerators.FriendlyUnits);
			LockedAndLoaded.DrawACardAfterPlaying = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.LockedAndLoaded, LockedAndLoaded);

			Tactic(ArtilleryStrike, L._("Artillery Strike"), Army, Q.Classical, 3, Hit(3, Animation.UnitHitByArtillery), IW_TargetEnumerators.EnemyUnits);
			// Both artillery strikes queue 3 damage on an enemy unit; the internal one costs 2.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArtilleryStrike, ArtilleryStrike);

			Tactic(ArtilleryStrikeCheaper, L._("Artillery Strike"), Army, Q.InternalUse, 2, Hit(3, Animation.UnitHitByArtillery), IW_TargetEnumerators.EnemyUnits);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArtilleryStrikeCheaper, ArtilleryStrikeCheaper);

			Tactic(Dynamite, L._("Dynamite"), Army, Q.Classical, 2, Hit(2, Animation.UnitHitByExplosion), IW_TargetEnumerators.EnemyUnits);
			// Queues 2 damage for a cost of 2.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Dynamite, Dynamite);

			Tactic(VinVitae, L._("Vin Vitae"), Army, Q.Classical, 1, Hit(-2, Animation.UnitAffectedByVinVitae), IW_TargetEnumerators.FriendlyUnits);
			// Hit with -2 queues a heal of 2 on a unit from FriendlyUnits.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.VinVitae, VinVitae);

			Tactic(ChainOfCommand, L._("Chain of Command"), Dmitrys, Q.Classical, 1, (battlefield, player, targets) => true, IW_TargetEnumerators.AllRows);
			// The action does nothing and returns true for any row, so the card's only effect is
			// the draw after playing.
			ChainOfCommand.DrawACardAfterPlaying = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ChainOfCommand, ChainOfCommand);

			Tactic(Reinforcements, L._("Reinforcements"), Army, Q.Classical, 2, IW_CardType.CreateDeployAction(InexperiencedRiflemen, false), IW_TargetEnumerators.DeployableRows);
			// CreateDeployAction deploys an Inexperienced Riflemen in the chosen deployable row.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Reinforcements, Reinforcements);

			// Takes a friendly unit off the field and back into the hand.
			Tactic(Retreat, L._("Retreat"), French, Q.Classical, 0, IW_CardType.CreateSingleTargetAction((battlefield, player, target, location) => {
				// The unit leaves the grid with the escape animation, then a card of its marcher
				// type is drawn into the hand as an ephemeral card; Retreat itself costs 0.
				battlefield.RemoveMarcherFromGrid(target, Animation.UnitEscapes);
				battlefield.DrawEphemeralCardIntoHand(player, target.MarcherAspect.MarcherStats);
				return true;
			}), IW_TargetEnumerators.FriendlyUnits);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.Retreat, Retreat);

			Tactic(GoliathSquad, L._("Goliath Squad"), Army, Q.InternalUse, 3, Squad(SurplusChassis), IW_TargetEnumerators.DeployableRows);
			// Cost 3 for a squad led by a Surplus Chassis, so every unit placed is a Surplus
			// Chassis; the heavy version costs 6.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GoliathSquad, GoliathSquad);

			Tactic(GoliathSquadWithHeavy, L._("Goliath Squad"), Army, Q.InternalUse, 6, Squad(HeavyChassis), IW_TargetEnumerators.DeployableRows);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.GoliathSquadWithHeavy, GoliathSquadWithHeavy);

			// --- Props and boss pieces ---
			Prop(PropHeavyWreckage, L._("Heavy Wreckage"), Key.Ironclad_WreckageHeavy, 4);
			// Prop gives health 4, no cost, speed 0, victory 0, Heavy weight and the Ironclad
			// suit, and makes the prop immobile and closed to parts.
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PropHeavyWreckage, PropHeavyWreckage);

			Prop(PropMachinery, L._("Machinery"), Key.Ironclad_RepairMachine, 4);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PropMachinery, PropMachinery);

			Prop(JeffersonStatue, L._("Jefferson Statue"), Key.None, 5);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.JeffersonStatue, JeffersonStatue);

			Prop(AssaultPioneerBarricade, L._("Assault Pioneer Barricade"), Key.Ironclad_Barricade, 3);
			// The spawned-in-square deploy animation, as for the Rocket Automaton.
			AssaultPioneerBarricade.Marcher.DeployAnimation = DeployAnimation.SpawnedInSquare;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.AssaultPioneerBarricade, AssaultPioneerBarricade);

			Prop(ArmoredBarricade, L._("Armored Barricade"), Key.Ironclad_ArmoredBarricade, 5);
			ArmoredBarricade.Marcher.Armored = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArmoredBarricade, ArmoredBarricade);

			Prop(BerlinBarricade, L._("Berlin Barricade"), Key.Ironclad_BerlinBarricade, 5);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.BerlinBarricade, BerlinBarricade);

			Prop(WorkInProgress, L._("Work in Progress"), Key.Ironclad_RevisedPrototype, 5);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.WorkInProgress, WorkInProgress);

			Prop(ArrowBarrageEmplacementBase, L._("Arrow Barrage Emplacement"), Key.None, 6);
			// Prop forces CardFaction.None, so the faction is set after it.
			ArrowBarrageEmplacementBase.Faction = Native;
			// Carries the Arrow Barrage Launcher as PreEquipment; AllowsEquipment stays false from
			// Prop.
			ArrowBarrageEmplacementBase.Marcher.PreEquipment = ArrowBarrageLauncher;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ArrowBarrageEmplacementBase, ArrowBarrageEmplacementBase);

			Prop(PlantationBuilding, L._("Plantation Building"), Key.Ironclad_PlantationHouse, 10);
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PlantationBuilding, PlantationBuilding);

			Prop(PlantationBuildingInvisibleSegment, L._("Plantation Building"), Key.Ironclad_PlantationHouseInvisible, 10);
			// Same name and health as the visible building, but invulnerable.
			PlantationBuildingInvisibleSegment.Marcher.Invulnerable = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PlantationBuildingInvisibleSegment, PlantationBuildingInvisibleSegment);

			Prop(PlantationTreeA, L._("Plantation Tree"), Key.Ironclad_PlantationTreeA, 3);
			// Tall tree damage effects; PlantationTreeC and ForestTreeB use the short ones.
			PlantationTreeA.Marcher.UseTreeDamageEffectsTall = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PlantationTreeA, PlantationTreeA);

			Prop(PlantationTreeB, L._("Plantation Tree"), Key.Ironclad_PlantationTreeB, 3);
			PlantationTreeB.Marcher.UseTreeDamageEffectsTall = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PlantationTreeB, PlantationTreeB);

			Prop(PlantationTreeC, L._("Plantation Tree"), Key.Ironclad_PlantationTreeC, 3);
			PlantationTreeC.Marcher.UseTreeDamageEffectsShort = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.PlantationTreeC, PlantationTreeC);

			Prop(ForestTreeA, L._("Forest Tree"), Key.Ironclad_ForestTreeA, 3);
			ForestTreeA.Marcher.UseTreeDamageEffectsTall = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ForestTreeA, ForestTreeA);

			Prop(ForestTreeB, L._("Forest Tree"), Key.Ironclad_ForestTreeB, 3);
			ForestTreeB.Marcher.UseTreeDamageEffectsShort = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.ForestTreeB, ForestTreeB);

			Prop(FortPhantomBoss, L._("Fort Phantom"), Key.None, 20);
			// Health 20 from Prop, with the faction and boss layout set after it.
			FortPhantomBoss.Faction = Dmitrys;
			FortPhantomBoss.Marcher.UseBossLayout = true;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FortPhantomBoss, FortPhantomBoss);

			Prop(FortPhantomBossInvisibleSegment, L._("Fort Phantom"), Key.None, 20);
			FortPhantomBossInvisibleSegment.Marcher.Invulnerable = true;
			// Invulnerable, and drawn without the unit interface.
			FortPhantomBossInvisibleSegment.Marcher.DrawUnitUI = false;
			IW_Archetypes.RegisterFlavor(Archetype.Card, ID.FortPhantomBossInvisibleSegment, FortPhantomBossInvisibleSegment);
		}

		/// <summary>
		/// Sets the fields every unit card shares and installs DeployableRows as its only target
		/// enumerator; callers replace it afterwards when a card needs other placement.
		/// </summary>
		static void Unit(IW_CardType card, string name, CardSuit suit, CardFaction faction, Q quality, Maybe<int> cost, int health, int speed, int victory, MarcherWeightClass weight, Key art)
		{
			card.Name = name;
			card.Suit = suit;
			card.Faction = faction;
			card.qualityAndType = quality;
			card.Cost = cost;
			card.Marcher.Health = health;
			card.Marcher.Speed = speed;
			card.Marcher.Victory = victory;
			card.Marcher.WeightClass = weight;
			card.Marcher.Animation = art;
			card.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.DeployableRows };
		}

		/// <summary>
		/// Every infantry card is Light and of the Infantry suit whatever the caller passes, and
		/// carries its own primary weapon from Weapon.
		/// </summary>
		static void Infantry(IW_CardType card, string name, CardFaction faction, Q quality, Maybe<int> cost, int health, int speed, int victory, Key art, int damage, string range)
		{
			Unit(card, name, CardSuit.Infantry, faction, quality, cost, health, speed, victory, MarcherWeightClass.Light, art);
			Weapon(card, damage, range);
		}

		/// <summary>
		/// A prop is a Heavy, Ironclad-suit unit with no faction, no cost, speed 0 and victory 0,
		/// then marked immobile and closed to equipment.
		/// </summary>
		static void Prop(IW_CardType card, string name, Key art, int health)
		{
			Unit(card, name, CardSuit.Ironclad, CardFaction.None, Q.InternalUse, Maybe.Nothing, health, 0, 0, MarcherWeightClass.Heavy, art);
			card.Marcher.Immobile = true;
			card.Marcher.AllowsEquipment = false;
		}

		/// <summary>
		/// Every part card targets FriendlyIroncladsThatCanEquipParts; the slot argument decides
		/// Primary or Secondary.
		/// </summary>
		static void Part(IW_CardType card, string name, CardFaction faction, Q quality, Maybe<int> cost, EquipmentSlot slot, Key art)
		{
			card.Name = name;
			card.Suit = CardSuit.Part;
			card.Faction = faction;
			card.qualityAndType = quality;
			card.Cost = cost;
			card.Equipment.Slot = slot;
			card.Equipment.Animation = art;
			card.TargetEnumerators = new TargetEnumerationDelegate[] { IW_TargetEnumerators.FriendlyIroncladsThatCanEquipParts };
		}

		/// <summary>
		/// A weapon part: Part in the Primary slot, then Weapon for damage and range.
		/// </summary>
		static void Gun(IW_CardType card, string name, CardFaction faction, Q quality, Maybe<int> cost, Key art, int damage, string range)
		{
			Part(card, name, faction, quality, cost, EquipmentSlot.Primary, art);
			Weapon(card, damage, range);
		}

		static void Weapon(IW_CardType card, int damage, string range)
		{
			// Setting Primary here also gives infantry cards a primary weapon; for Gun it repeats
			// what Part already set.
			card.Equipment.Slot = EquipmentSlot.Primary;
			card.Equipment.Damage = damage;
			// The range string is handed as it stands to IW_AttackRange.
			card.Equipment.Range = new IW_AttackRange(range);
		}

		static void Healer(IW_CardType card)
		{
			card.Equipment.AttacksFriendsNotEnemies = true;
			card.Equipment.Priority = AttackPriority.Healing;
			// Chooses by Suit, so it must run after the Infantry or Gun call that set it: infantry
			// healers get IroncladHealedByAction, all others UnitBuffedByMusic.
			card.Equipment.HitAnimation = card.Suit == CardSuit.Infantry ? Animation.IroncladHealedByAction : Animation.UnitBuffedByMusic;
		}

		static void Inferno(IW_CardType card)
		{
			// Adds fire, a reload of 1 and the fire hit animation to a weapon that is already
			// built.
			card.Equipment.SetsUnitsOnFire = true;
			card.Equipment.ReloadDuration = 1;
			card.Equipment.HitAnimation = Animation.UnitHitByFire;
		}

		/// <summary>
		/// Sets up an action card; the targets array holds one enumerator per target the player
		/// chooses, in order.
		/// </summary>
		static void Tactic(IW_CardType card, string name, CardFaction faction, Q quality, Maybe<int> cost, BattlefieldActionDelegate action, params TargetEnumerationDelegate[] targets)
		{
			card.Name = name;
			card.Suit = CardSuit.Action;
			card.Faction = faction;
			card.qualityAndType = quality;
			card.Cost = cost;
			card.PerformAction = action;
			card.TargetEnumerators = targets;
		}

		// Hits (or, with negative damage, heals) the targeted unit.
		static BattlefieldActionDelegate Hit(int damage, Animation animation)
		{
			// The attack is queued on the battlefield rather than applied here, so the action
			// reports success as soon as it is queued; the inflicting team is the player's.
			return IW_CardType.CreateSingleTargetAction((battlefield, player, target, location) => {
				battlefield.QueueBattlefieldEvent(new IW_AttackEvent { Target = location, Damage = damage, HitAnimation = animation, InflictingTeam = player.Team });
				return true;
			});
		}

		static readonly BattlefieldActionDelegate DamageBonus = IW_CardType.CreateSingleTargetAction((battlefield, player, target, location) => {
			// Activates the JagerDamageBonus aura on the target and flags the unit as changed so
			// it is described again, then plays the buff animation and sound.
			target.MarcherAspect.ActivateAura(IW_AuraTypes.JagerDamageBonus);
			battlefield.FlagUnitAsChanged(target);
			battlefield.PlayAnimation(target, Animation.UnitBuffed);
			battlefield.PlaySound(Sound.TacticalAdvantage);
			return true;
		});

		// Moves the unit one square forward at once.
		static readonly BattlefieldActionDelegate Advance = IW_CardType.CreateSingleTargetAction((battlefield, player, target, location) =>
			battlefield.MoveMarcher(target, target.MarcherAspect.Team.Facing().ToIndex2(), true, MoveFlags.None));

		// Targets: the unit, then the adjacent lane it moves into.
		static readonly BattlefieldActionDelegate ManeuverAction = (battlefield, player, targets) => {
			// RequireType on each target holds the order Maneuver's enumerators give: an entity
			// first, then a row.
			var unit = Verify.RequireType<IW_BattlefieldTargetEntity>(targets[0]).Entity;
			var lane = Verify.RequireType<IW_BattlefieldTargetRow>(targets[1]).J;
			var location = battlefield.GetPositionOfEntity(unit);
			// A unit with no grid position cannot maneuver, and the card fails.
			if (!location.HasValue)
				return false;

			// A reference comparison with the WarehouseSentry card instance records that a sentry
			// moved this turn.
			if (unit.MarcherAspect.MarcherStats == WarehouseSentry)
				battlefield.ManeuveredWarehouseSentryThisTurn = true;

			// The offset is the lane difference: a unit in lane 2 sent to lane 3 moves by (0, 1),
			// and sent to lane 1 by (0, -1).
			return battlefield.MoveMarcher(unit, new Index2(0, lane - location.Value.J), false, MoveFlags.None);
		};

		// Deploys the lead unit in the chosen lane and a Surplus Chassis in each free neighbouring spawn lane.
		static BattlefieldActionDelegate Squad(IW_CardType lead)
		{
			return (battlefield, player, targets) => {
				// The lead is deployed first; if that fails, no escorts are placed and the action
				// fails.
				if (!IW_CardType.CreateDeployAction(lead, false)(battlefield, player, targets))
					return false;

				// targets[0] is the chosen row, the same one the lead was deployed into.
				var lane = Verify.RequireType<IW_BattlefieldTargetRow>(targets[0]).J;
				foreach (var j in new[] { lane - 1, lane + 1 }) {
					// Escorts go in the player's spawn column, SpawnArea.X, in the neighbouring
					// lane.
					var location = new Index2(player.SpawnArea.X, j);
					// A lane outside SpawnArea.Y or already occupied is skipped, so choosing lane
					// 2 tries lanes 1 and 3 and places an escort only in each one that is in range
					// and empty.
					if (player.SpawnArea.Y.Contains(j) && battlefield.IsGridLocationEmpty(location))
						battlefield.DeployMarcher(location, battlefield.CreateMarcher(SurplusChassis, player, false), false, true, false);
				}
				// The action succeeds once the lead is deployed, whether zero, one or two escorts
				// were placed.
				return true;
			};
		}
	}
}
