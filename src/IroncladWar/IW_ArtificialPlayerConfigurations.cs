/*
 * Builds a fixed catalogue of computer-opponent settings as static readonly fields, each an
 * IW_ArtificialPlayerConfiguration filled in by an object initializer. An entry sets a player name
 * through L._, a Deck built from (count, card type) pairs with MakeArrayWithRepeats, and, when
 * needed, a BonusAPT number, a FactionUI theme, a NemesisName and a NemesisPreview list built the
 * same way as the deck. No field reads another, so the runtime can set them all up once, in text
 * order, during type initialization, and reordering them changes nothing. Every caller gets the
 * same shared instances, so readonly only stops a field from being pointed at a new object;
 * changing a returned configuration or its arrays would affect every later user of that field.
 */
using System;
using UnityEngine;
using Impeller;

namespace IroncladWar
{
    /// <summary>
    /// Hard-coded listing of artificial player configurations.
    /// </summary>
    public static class IW_ArtificialPlayerConfigurations
    {
        /// <summary>
        /// Sets Create, which no other entry in this class does; the lambda makes a new
        /// IW_IdlePlayer on each call instead of sharing one. Deck is a zero-length array rather
        /// than null, so code that loops over or counts the deck sees 0 cards. No BonusAPT or
        /// FactionUI is given, so both keep whatever default the configuration type supplies.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration Idle = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("Tutorial")
            , Deck = new IW_CardType[0]
            , Create = () => new IW_IdlePlayer()
            };


        /// <summary>
        /// This has the lowest BonusAPT in the class, -2.0f; every other entry uses -1.5f or
        /// higher, or leaves the value unset. The deck counts add up to 15 (2 + 3 + 3 + 5 + 2). No
        /// FactionUI is set, and most of the Confederate Army entries below leave it unset too.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration WashingtonDC = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -2.0f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(3, IW_CardTypes.VisionaryShell)
                , Tuple.Create(3, IW_CardTypes.TheEmancipator)
                , Tuple.Create(5, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(2, IW_CardTypes.Repair)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Starts from the WashingtonDC layout but raises BonusAPT from -2.0f to -1.5f. It has one
        /// more VisionaryShell, one fewer TheEmancipator, and adds one HeavyChassis and one Scout,
        /// so the counts total 17 (2 + 4 + 2 + 5 + 1 + 2 + 1) instead of 15.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration SwampVA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.5f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.VisionaryShell)
                , Tuple.Create(2, IW_CardTypes.TheEmancipator)
                , Tuple.Create(5, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(1, IW_CardTypes.HeavyChassis)
                , Tuple.Create(2, IW_CardTypes.Repair)
                , Tuple.Create(1, IW_CardTypes.Scout)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Keeps SwampVA's BonusAPT of -1.5f. TheEmancipator is replaced by two Revolver, and one
        /// each of InexperiencedRiflemen, HeavyChassis and LightCannon are added, so the counts
        /// total 18 (2 + 4 + 2 + 5 + 2 + 1 + 1 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration CharlestonSC = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.5f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.VisionaryShell)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(5, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(2, IW_CardTypes.Repair)
                , Tuple.Create(1, IW_CardTypes.InexperiencedRiflemen)
                , Tuple.Create(1, IW_CardTypes.HeavyChassis)
                , Tuple.Create(1, IW_CardTypes.LightCannon)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Of the unprefixed entries, this is the first to set FactionUI to InterfaceTheme.Dmitry
        /// and the first to fill in both nemesis fields. Deck counts total 16 (6 + 4 + 6).
        /// NemesisPreview is built with the same MakeArrayWithRepeats call as the deck, from 1
        /// WarehouseSentry and 2 RocketAutomaton (total 3). WarehouseSentry itself is absent from
        /// Deck, so what the preview shows need not be a subset of the deck.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration SavannahGA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.0f
            , PlayerName = L._("Warehouse Sentry")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(6, IW_CardTypes.WarehouseSentryCongreveRocket)
                , Tuple.Create(4, IW_CardTypes.RocketAutomaton)
                , Tuple.Create(6, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            , NemesisName = L._("The Warehouse Sentry")
            , NemesisPreview = new[]
                { Tuple.Create(1, IW_CardTypes.WarehouseSentry)
                , Tuple.Create(2, IW_CardTypes.RocketAutomaton)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the same -1.5f BonusAPT and player name as SwampVA and CharlestonSC, but has no
        /// shell cards at all. It leans on three SecondaryFlag and two ArtilleryStrike instead. The
        /// counts total 16 (2 + 2 + 2 + 3 + 3 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration TalladegaAL = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.5f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.Repair)
                , Tuple.Create(3, IW_CardTypes.InexperiencedRiflemen)
                , Tuple.Create(3, IW_CardTypes.SecondaryFlag)
                , Tuple.Create(2, IW_CardTypes.ArtilleryStrike)
                , Tuple.Create(2, IW_CardTypes.HeavyChassis)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// One of only a few unprefixed entries with a positive BonusAPT (0.500f). The deck is
        /// small, 7 cards by count (1 + 2 + 4). NemesisPreview, with a total of 5 (1 SecondaryFlag
        /// + 4 SurplusChassis), shares no card type with Deck.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration HoustonTX = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.500f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.RifledMusket)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(4, IW_CardTypes.GoliathSquad)
                }.MakeArrayWithRepeats()
            , NemesisName = L._("The Auxiliary Defense")
            , NemesisPreview = new[]
                { Tuple.Create(1, IW_CardTypes.SecondaryFlag)
                , Tuple.Create(4, IW_CardTypes.SurplusChassis)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the Dmitry FactionUI theme with a -1.5f BonusAPT. The deck is built mostly from
        /// hulk cards, EarthmoverHulk and OverpressurizedHulk, three of each. Counts total 12 (1 +
        /// 3 + 2 + 3 + 3). No nemesis fields are set.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration WickenbergAZ = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.5f
            , PlayerName = L._("Jed Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.Repair)
                , Tuple.Create(3, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.ShotgunMilitia)
                , Tuple.Create(3, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(3, IW_CardTypes.OverpressurizedHulk)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is written as the integer literal -1. It converts implicitly to the member's
        /// floating type, so it behaves the same as -1.0f would. Deck counts total 14 (3 + 1 + 1 +
        /// 3 + 2 + 1 + 3). The NemesisPreview total is 7 (3 + 3 + 1); its MiningDrill is not in
        /// Deck.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration OdessaTX = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1
            , PlayerName = L._("Frank Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.LockedAndLoaded)
                , Tuple.Create(1, IW_CardTypes.ShotgunMilitia)
                , Tuple.Create(1, IW_CardTypes.Sharpshooter)
                , Tuple.Create(3, IW_CardTypes.LightChassis)
                , Tuple.Create(2, IW_CardTypes.OverpressurizedHulk)
                , Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(3, IW_CardTypes.Gunslinger)
                }.MakeArrayWithRepeats()
            , NemesisName = L._("The Gunslinger Shootout")
            , NemesisPreview = new[]
                { Tuple.Create(3, IW_CardTypes.LightChassis)
                , Tuple.Create(3, IW_CardTypes.Gunslinger)
                , Tuple.Create(1, IW_CardTypes.MiningDrill)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// No BonusAPT is assigned, so it keeps the configuration type's default. With ten distinct
        /// card types, the counts total 21 (2 + 1 + 4 + 2 + 2 + 2 + 2 + 2 + 1 + 3), which makes
        /// this the largest of the unprefixed decks apart from SanFranciscoCA.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration SilverCityNM = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("Frank Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(1, IW_CardTypes.WoodChipper)
                , Tuple.Create(4, IW_CardTypes.OverpressurizedHulk)
                , Tuple.Create(2, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(2, IW_CardTypes.Sharpshooter)
                , Tuple.Create(2, IW_CardTypes.MiningEngineer)
                , Tuple.Create(2, IW_CardTypes.MiningDrill)
                , Tuple.Create(2, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(1, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(3, IW_CardTypes.MusketMilitia)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is -0.5f and the player name is the same as the WashingtonDC group. There are
        /// only four card types, at counts 4, 4, 3 and 4, for a total of 15. Unlike most
        /// Confederate Army entries, it includes no Maneuver.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration BatonRougeLA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -0.5f
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(4, IW_CardTypes.VisionaryShell)
                , Tuple.Create(4, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(3, IW_CardTypes.Technician)
                , Tuple.Create(4, IW_CardTypes.CavalrySaber)
                }.MakeArrayWithRepeats()
            };


        public readonly static IW_ArtificialPlayerConfiguration BatonRougeLA999;


        /// <summary>
        /// This entry sets NemesisName but leaves NemesisPreview unset, so it alone of the entries
        /// here that have a nemesis name gets the type's default preview. Deck counts total 19 (1 +
        /// 2 + 1 + 3 + 5 + 2 + 5), including five GatlingGun and five EarthmoverHulk.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration LasVegasNV = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -1.0f
            , PlayerName = L._("Jed Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , NemesisName = L._("Jed's Last Stand")
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(2, IW_CardTypes.WoodChipper)
                , Tuple.Create(1, IW_CardTypes.ShotgunMilitia)
                , Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(5, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(2, IW_CardTypes.MkIIUpgradeKit)
                , Tuple.Create(5, IW_CardTypes.GatlingGun)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// No BonusAPT is set, so it keeps the default, like SilverCityNM. Two ChainOfCommand head
        /// the list, and the counts total 16 (2 + 4 + 4 + 1 + 1 + 3 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DeathValleyCA = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.ChainOfCommand)
                , Tuple.Create(4, IW_CardTypes.VisionaryShell)
                , Tuple.Create(4, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(1, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(1, IW_CardTypes.MkIIUpgradeKit)
                , Tuple.Create(3, IW_CardTypes.GatlingGun)
                , Tuple.Create(1, IW_CardTypes.AssaultSaber)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Has the most card types of the unprefixed group, ten, and the largest count total, 23 (1
        /// + 5 + 2 + 4 + 2 + 3 + 1 + 1 + 2 + 2). NemesisPreview takes one of each of six card
        /// types, all of which also appear in Deck, so its total is 6.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration SanFranciscoCA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -0.5f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(5, IW_CardTypes.VisionaryShell)
                , Tuple.Create(2, IW_CardTypes.GeneratorShell)
                , Tuple.Create(4, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(2, IW_CardTypes.GliderMilitia)
                , Tuple.Create(3, IW_CardTypes.AssaultSaber)
                , Tuple.Create(1, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(1, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                }.MakeArrayWithRepeats()
            , NemesisName = L._("The Airship Surprise")
            , NemesisPreview = new[]
                { Tuple.Create(1, IW_CardTypes.GeneratorShell)
                , Tuple.Create(1, IW_CardTypes.GliderMilitia)
                , Tuple.Create(1, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(1, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(1, IW_CardTypes.AssaultSaber)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Shares PlayerName, FactionUI and the -0.5f BonusAPT with SanFranciscoCA. It swaps in
        /// Lumberjack and InfernoCannon and uses fewer support cards. Counts total 16 (1 + 2 + 5 +
        /// 4 + 2 + 1 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration PortlandOR = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -0.5f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.Lumberjack)
                , Tuple.Create(5, IW_CardTypes.VisionaryShell)
                , Tuple.Create(4, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(2, IW_CardTypes.InfernoCannon)
                , Tuple.Create(1, IW_CardTypes.GeneratorShell)
                , Tuple.Create(1, IW_CardTypes.AssaultSaber)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is 0.500f, the same as HoustonTX. The deck holds four of the Dmitry card type.
        /// NemesisPreview is a single pair with count 1, so its total is 1, and it uses that same
        /// card type. Deck counts total 15 (1 + 4 + 3 + 2 + 1 + 1 + 3).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration SeattleWA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.500f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.Dmitry)
                , Tuple.Create(3, IW_CardTypes.VisionaryShell)
                , Tuple.Create(2, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(1, IW_CardTypes.AssaultSaber)
                , Tuple.Create(1, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(3, IW_CardTypes.Repair)
                }.MakeArrayWithRepeats()
            , NemesisName = L._("The Wrath of Dmitry")
            , NemesisPreview = new []
                { Tuple.Create(1, IW_CardTypes.Dmitry)
                }.MakeArrayWithRepeats()
            };



        /// <summary>
        /// Like most NewGamePlus_ entries, this one takes BonusAPT from
        /// IW_GameConstants.BonusAPTForNewGamePlus, so all of them change together when that
        /// constant is edited. The counts total 13 (3 + 4 + 2 + 2 + 2). This list differs from
        /// NewGamePlus_WashingtonDC only in having CarbineMusket where that one has CavalrySaber.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_FourthTutorial = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.LightChassis)
                , Tuple.Create(2, IW_CardTypes.RifledMusket)
                , Tuple.Create(2, IW_CardTypes.CarbineMusket)
                , Tuple.Create(2, IW_CardTypes.InexperiencedRiflemen)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Same BonusAPT constant, player name and totals as NewGamePlus_FourthTutorial (13 = 3 + 4
        /// + 2 + 2 + 2). The only change is that the two CarbineMusket become two CavalrySaber.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_WashingtonDC = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.LightChassis)
                , Tuple.Create(2, IW_CardTypes.RifledMusket)
                , Tuple.Create(2, IW_CardTypes.CavalrySaber)
                , Tuple.Create(2, IW_CardTypes.InexperiencedRiflemen)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant. This is a wider deck than the unprefixed
        /// SwampVA: nine card types totaling 21 (3 + 2 + 3 + 3 + 2 + 2 + 2 + 2 + 2), mostly chassis
        /// and weapons in place of shells.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_SwampVA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.MkIIUpgradeKit)
                , Tuple.Create(3, IW_CardTypes.LightChassis)
                , Tuple.Create(3, IW_CardTypes.HeavyChassis)
                , Tuple.Create(2, IW_CardTypes.LightCannon)
                , Tuple.Create(2, IW_CardTypes.RifledMusket)
                , Tuple.Create(2, IW_CardTypes.InexperiencedRiflemen)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(2, IW_CardTypes.Repair)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant. The counts total 16 (2 + 2 + 3 + 4 + 4 +
        /// 1). It keeps the single Scout, a card type that among the unprefixed entries appears
        /// only in SwampVA.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_CharlestonSC = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.FullSteamAhead)
                , Tuple.Create(3, IW_CardTypes.VeteranRiflemen)
                , Tuple.Create(4, IW_CardTypes.LightChassis)
                , Tuple.Create(4, IW_CardTypes.CavalrySaber)
                , Tuple.Create(1, IW_CardTypes.Scout)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Keeps the player name and Dmitry theme of SavannahGA but sets neither NemesisName nor
        /// NemesisPreview, so both stay at the type's defaults. WarehouseSentryCongreveRocket drops
        /// from 6 to 4, so the total is 14 (4 + 4 + 6) instead of 16.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_SavannahGA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Warehouse Sentry")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(4, IW_CardTypes.WarehouseSentryCongreveRocket)
                , Tuple.Create(4, IW_CardTypes.RocketAutomaton)
                , Tuple.Create(6, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant and has ten card types, for a total of 22
        /// (2 + 1 + 3 + 2 + 2 + 2 + 4 + 2 + 1 + 3). It uses ArtilleryStrikeCheaper, a card type
        /// distinct from the ArtilleryStrike in the unprefixed TalladegaAL.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_TalladegaAL = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(1, IW_CardTypes.HeavyChassis)
                , Tuple.Create(3, IW_CardTypes.LightChassis)
                , Tuple.Create(2, IW_CardTypes.LightCannon)
                , Tuple.Create(2, IW_CardTypes.ImprovedMusket)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(4, IW_CardTypes.SecondaryFlag)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(1, IW_CardTypes.Repair)
                , Tuple.Create(3, IW_CardTypes.ArtilleryStrikeCheaper)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// The only entry that reads IW_GameConstants.BonusAPTForNewGamePlusButEasier. Because of
        /// that, changing BonusAPTForNewGamePlus leaves this entry alone. The deck is the smallest
        /// in the NewGamePlus_ set, totaling 6 (2 + 2 + 1 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_BatonRougeLA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlusButEasier
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.LightChassis)
                , Tuple.Create(2, IW_CardTypes.Technician)
                , Tuple.Create(1, IW_CardTypes.CavalrySaber)
                , Tuple.Create(1, IW_CardTypes.OfficersSaber)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant. In place of HoustonTX's GoliathSquad it
        /// uses four GoliathSquadWithHeavy, plus MkIIUpgradeKit and TacticalAdvantage support, for
        /// a total of 15 (2 + 3 + 1 + 1 + 2 + 2 + 4). It sets no nemesis fields, unlike HoustonTX.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_HoustonTX = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Confederate Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(3, IW_CardTypes.MkIIUpgradeKit)
                , Tuple.Create(1, IW_CardTypes.LightCannon)
                , Tuple.Create(1, IW_CardTypes.RifledMusket)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(4, IW_CardTypes.GoliathSquadWithHeavy)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant with the Dmitry theme. It moves
        /// MiningDrill from OdessaTX's preview into the deck. Counts total 14 (1 + 2 + 1 + 1 + 2 +
        /// 2 + 2 + 3), the same total as OdessaTX.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_OdessaTX = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Frank Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.LockedAndLoaded)
                , Tuple.Create(1, IW_CardTypes.ShotgunMilitia)
                , Tuple.Create(1, IW_CardTypes.Sharpshooter)
                , Tuple.Create(2, IW_CardTypes.MiningDrill)
                , Tuple.Create(2, IW_CardTypes.OverpressurizedHulk)
                , Tuple.Create(2, IW_CardTypes.LightChassis)
                , Tuple.Create(3, IW_CardTypes.Gunslinger)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant. Sharpshooter, MiningEngineer,
        /// TacticalAdvantage and MusketMilitia from SilverCityNM are gone, while FullSteamAhead and
        /// three Raider are added, so the total is 18 (2 + 1 + 4 + 2 + 2 + 2 + 2 + 3) against 21.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_SilverCityNM = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Frank Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(1, IW_CardTypes.WoodChipper)
                , Tuple.Create(4, IW_CardTypes.OverpressurizedHulk)
                , Tuple.Create(2, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(2, IW_CardTypes.MiningDrill)
                , Tuple.Create(2, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(2, IW_CardTypes.FullSteamAhead)
                , Tuple.Create(3, IW_CardTypes.Raider)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant. This is the only entry that includes
        /// SupplementalArmor. Nine card types total 16 (2 + 2 + 2 + 1 + 1 + 2 + 2 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_WickenbergAZ = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Jed Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(2, IW_CardTypes.MiningEngineer)
                , Tuple.Create(1, IW_CardTypes.LightCannon)
                , Tuple.Create(1, IW_CardTypes.SupplementalArmor)
                , Tuple.Create(2, IW_CardTypes.MusketMilitia)
                , Tuple.Create(2, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(2, IW_CardTypes.OverpressurizedHulk)
                , Tuple.Create(2, IW_CardTypes.GrapeshotCannon)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant and sets no NemesisName, unlike
        /// LasVegasNV. EarthmoverHulk and GatlingGun drop from five to three each, so the total is
        /// 16 (3 + 3 + 3 + 2 + 2 + 3) against 19.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_LasVegasNV = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Jed Derp")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(3, IW_CardTypes.EarthmoverHulk)
                , Tuple.Create(3, IW_CardTypes.MkIIUpgradeKit)
                , Tuple.Create(2, IW_CardTypes.Sharpshooter)
                , Tuple.Create(2, IW_CardTypes.ShotgunMilitia)
                , Tuple.Create(3, IW_CardTypes.GatlingGun)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the shared NewGamePlus BonusAPT constant and has the largest total in the class, 24
        /// (3 + 5 + 4 + 1 + 2 + 2 + 1 + 1 + 1 + 3 + 1), across eleven card types. This is the only
        /// entry with EntrenchedShell.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_DeathValleyCA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = IW_GameConstants.BonusAPTForNewGamePlus
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(5, IW_CardTypes.VisionaryShell)
                , Tuple.Create(4, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(1, IW_CardTypes.EntrenchedShell)
                , Tuple.Create(2, IW_CardTypes.Raider)
                , Tuple.Create(2, IW_CardTypes.FullSteamAhead)
                , Tuple.Create(1, IW_CardTypes.MusketMilitia)
                , Tuple.Create(1, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(1, IW_CardTypes.GatlingGun)
                , Tuple.Create(3, IW_CardTypes.AssaultSaber)
                , Tuple.Create(1, IW_CardTypes.Repair)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// This entry and the two after it hard-code BonusAPT as 1.500f rather than reading
        /// IW_GameConstants, so edits to the NewGamePlus constant do not reach them. The only
        /// VictoryShell in the class is here. Counts total 22 (3 + 4 + 2 + 3 + 2 + 2 + 2 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_SanFranciscoCA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.500f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(4, IW_CardTypes.VisionaryShell)
                , Tuple.Create(2, IW_CardTypes.VictoryShell)
                , Tuple.Create(3, IW_CardTypes.OnslaughtShell)
                , Tuple.Create(2, IW_CardTypes.GliderMilitia)
                , Tuple.Create(2, IW_CardTypes.FullSteamAhead)
                , Tuple.Create(2, IW_CardTypes.AssaultSaber)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is the literal 1.500f, like NewGamePlus_SanFranciscoCA. The deck drops shells
        /// in favour of SkirmishChassis and pairs one DmitryForPlayer with one Jagerwalker. Ten
        /// card types total 17 (4 + 1 + 1 + 1 + 1 + 2 + 1 + 2 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_PortlandOR = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.500f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(4, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(1, IW_CardTypes.DmitryForPlayer)
                , Tuple.Create(1, IW_CardTypes.Jagerwalker)
                , Tuple.Create(1, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(1, IW_CardTypes.ChainOfCommand)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.Raider)
                , Tuple.Create(2, IW_CardTypes.Revolver)
                , Tuple.Create(2, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.GatlingGun)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is again the literal 1.500f. This is the only entry with JetpackChassis. It
        /// uses DmitryForPlayer rather than the Dmitry card type found in the unprefixed SeattleWA,
        /// and no nemesis fields are set. Counts total 15 (3 + 1 + 2 + 2 + 2 + 1 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration NewGamePlus_SeattleWA = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.500f
            , PlayerName = L._("Dmitry Baklovich")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(1, IW_CardTypes.JetpackChassis)
                , Tuple.Create(2, IW_CardTypes.DmitryForPlayer)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(2, IW_CardTypes.Spear)
                , Tuple.Create(1, IW_CardTypes.Epee)
                , Tuple.Create(2, IW_CardTypes.InfernoCannon)
                , Tuple.Create(2, IW_CardTypes.ChainOfCommand)
                }.MakeArrayWithRepeats()
            };





        /// <summary>
        /// This is the first entry that sets FactionUI to InterfaceTheme.Mercenary. BonusAPT is
        /// left at the default. Counts total 15 (3 + 2 + 2 + 1 + 2 + 2 + 2 + 1). The DLC1_ fields
        /// are declared out of mission-number order (6 before 5, 7 before 4); that order has no
        /// effect, because each field is read by name.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission1 = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("Frank Derp")
            , FactionUI = InterfaceTheme.Mercenary
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.Jagerwalker)
                , Tuple.Create(2, IW_CardTypes.Blitzwalker)
                , Tuple.Create(1, IW_CardTypes.PopupChassis)
                , Tuple.Create(2, IW_CardTypes.CuirassiersHelmet)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(2, IW_CardTypes.InfernoCannon)
                , Tuple.Create(1, IW_CardTypes.Spear)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the Mercenary theme with BonusAPT 0.5f. The deck is small, 11 by count (1 + 3 + 1 +
        /// 1 + 2 + 2 + 1), and is built around three Blitzwalker.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission2 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.5f
            , PlayerName = L._("Jed Derp")
            , FactionUI = InterfaceTheme.Mercenary
            , Deck = new[]
                { Tuple.Create(1, IW_CardTypes.HeavyChassis)
                , Tuple.Create(3, IW_CardTypes.Blitzwalker)
                , Tuple.Create(1, IW_CardTypes.Epee)
                , Tuple.Create(1, IW_CardTypes.Dragon)
                , Tuple.Create(2, IW_CardTypes.GatlingGun)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.FullSteamAhead)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// This is the first entry that sets FactionUI to InterfaceTheme.Native, and it uses
        /// BonusAPT 0.5f. EagleWarrior and Tomahawk appear alongside SkirmishChassis, and the
        /// counts total 15 (2 + 1 + 2 + 4 + 2 + 1 + 3).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission3 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.5f
            , PlayerName = L._("Pakota")
            , FactionUI = InterfaceTheme.Native
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.EagleWarrior)
                , Tuple.Create(1, IW_CardTypes.LockedAndLoaded)
                , Tuple.Create(2, IW_CardTypes.InfernoCannon)
                , Tuple.Create(4, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(2, IW_CardTypes.Tomahawk)
                , Tuple.Create(1, IW_CardTypes.Spear)
                , Tuple.Create(3, IW_CardTypes.CuirassiersHelmet)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Sets FactionUI to InterfaceTheme.South, the only entry in the class that uses that
        /// theme, and uses BonusAPT 0.5f. Reinforcements and ConcealedChassis join four Jagerwalker
        /// for a total of 15 (2 + 4 + 1 + 2 + 1 + 1 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission6 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.5f
            , PlayerName = L._("Union Army")
            , FactionUI = InterfaceTheme.South
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Reinforcements)
                , Tuple.Create(4, IW_CardTypes.Jagerwalker)
                , Tuple.Create(1, IW_CardTypes.ConcealedChassis)
                , Tuple.Create(2, IW_CardTypes.Epee)
                , Tuple.Create(1, IW_CardTypes.InfernoCannon)
                , Tuple.Create(1, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(2, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the Native theme with a negative BonusAPT of -0.5f, the only negative value among
        /// the DLC1_ entries. This is the only entry with VinVitae. Counts total 14 (4 + 2 + 1 + 2
        /// + 2 + 1 + 1 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission5 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -0.5f
            , PlayerName = L._("Pakota")
            , FactionUI = InterfaceTheme.Native
            , Deck = new[]
                { Tuple.Create(4, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(2, IW_CardTypes.ConcealedChassis)
                , Tuple.Create(1, IW_CardTypes.DmitryForPlayer)
                , Tuple.Create(2, IW_CardTypes.CuirassiersHelmet)
                , Tuple.Create(2, IW_CardTypes.Mitrailleuse)
                , Tuple.Create(1, IW_CardTypes.GrapeshotCannon)
                , Tuple.Create(1, IW_CardTypes.EagleWarrior)
                , Tuple.Create(1, IW_CardTypes.VinVitae)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Shares its player name with DLC1_Mission6 but sets no FactionUI, so the theme stays at
        /// the type's default. BonusAPT is 0.5f, and the counts total 15 (2 + 2 + 3 + 3 + 4 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission7 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.5f
            , PlayerName = L._("Union Army")
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.DmitryForPlayer)
                , Tuple.Create(2, IW_CardTypes.ConcealedChassis)
                , Tuple.Create(3, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(3, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(4, IW_CardTypes.Epee)
                , Tuple.Create(1, IW_CardTypes.Raider)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the Native theme with no BonusAPT, so the default applies. Nine card types total 17
        /// (3 + 1 + 2 + 3 + 1 + 2 + 2 + 1 + 2), the largest of the DLC1_ decks.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_Mission4 = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("Pakota")
            , FactionUI = InterfaceTheme.Native
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.SkirmishChassis)
                , Tuple.Create(1, IW_CardTypes.DmitryForPlayer)
                , Tuple.Create(2, IW_CardTypes.ConcealedChassis)
                , Tuple.Create(3, IW_CardTypes.InfernoCannon)
                , Tuple.Create(1, IW_CardTypes.GatlingGun)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(1, IW_CardTypes.Maneuver)
                , Tuple.Create(2, IW_CardTypes.EagleWarrior)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is 1.500f, tied for the highest value among the DLC1_ entries. FactionUI
        /// returns to InterfaceTheme.Dmitry. Five Blitzwalker make up most of a 12-card total (5 +
        /// 2 + 2 + 1 + 1 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC1_FortPhantom = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.500f
            , PlayerName = L._("Factory Defenses")
            , FactionUI = InterfaceTheme.Dmitry
            , Deck = new[]
                { Tuple.Create(5, IW_CardTypes.Blitzwalker)
                , Tuple.Create(2, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.FullSteamAhead)
                , Tuple.Create(1, IW_CardTypes.Repair)
                , Tuple.Create(1, IW_CardTypes.ChainOfCommand)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// This is the first entry that sets FactionUI to InterfaceTheme.French, and BonusAPT is
        /// left at the default. Ten card types total 18 (3 + 1 + 2 + 1 + 2 + 3 + 1 + 1 + 2 + 2).
        /// The DLC2_ fields are also declared out of mission-number order, which has no effect.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission2 = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("French Army")
            , FactionUI = InterfaceTheme.French
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.LightMarcheur)
                , Tuple.Create(1, IW_CardTypes.RampartMarcheur)
                , Tuple.Create(2, IW_CardTypes.Voltigeur)
                , Tuple.Create(1, IW_CardTypes.FrenchOfficer)
                , Tuple.Create(2, IW_CardTypes.LockedAndLoaded)
                , Tuple.Create(3, IW_CardTypes.MaxsTrumpet)
                , Tuple.Create(1, IW_CardTypes.Sabre)
                , Tuple.Create(1, IW_CardTypes.Epee)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(2, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// This is the first entry that sets FactionUI to InterfaceTheme.German, with BonusAPT
        /// 1.0f. It has only four card types, totaling 9 (2 + 2 + 3 + 2), and includes no Maneuver.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission7 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.0f
            , PlayerName = L._("German Army")
            , FactionUI = InterfaceTheme.German
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Eisenwalker)
                , Tuple.Create(2, IW_CardTypes.PopupChassis)
                , Tuple.Create(3, IW_CardTypes.Sabre)
                , Tuple.Create(2, IW_CardTypes.CuirassiersHelmet)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the French theme with no BonusAPT. Three Dragon and one FrenchZouave join
        /// LightMarcheur, and the counts total 14 (3 + 3 + 1 + 2 + 1 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission3 = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("French Army")
            , FactionUI = InterfaceTheme.French
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.LightMarcheur)
                , Tuple.Create(3, IW_CardTypes.Dragon)
                , Tuple.Create(1, IW_CardTypes.Sabre)
                , Tuple.Create(2, IW_CardTypes.CuirassiersHelmet)
                , Tuple.Create(1, IW_CardTypes.FrenchZouave)
                , Tuple.Create(2, IW_CardTypes.TacticalAdvantage)
                , Tuple.Create(2, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the French theme with BonusAPT -0.5f, the only negative value among the DLC2_
        /// entries. It has three Mitrailleuse and three CuirassiersHelmet, and the total is 13 (2 +
        /// 1 + 3 + 1 + 1 + 1 + 3 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission4 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = -0.5f
            , PlayerName = L._("French Army")
            , FactionUI = InterfaceTheme.French
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.LightMarcheur)
                , Tuple.Create(1, IW_CardTypes.BarrageMarcheur)
                , Tuple.Create(3, IW_CardTypes.Mitrailleuse)
                , Tuple.Create(1, IW_CardTypes.Spear)
                , Tuple.Create(1, IW_CardTypes.FrenchOfficer)
                , Tuple.Create(1, IW_CardTypes.SwiftAssault)
                , Tuple.Create(3, IW_CardTypes.CuirassiersHelmet)
                , Tuple.Create(1, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// BonusAPT is the integer literal 2, the highest value in the class; it converts
        /// implicitly like OdessaTX's -1. Counts total 14 (2 + 2 + 3 + 1 + 2 + 3 + 1).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission1 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 2
            , PlayerName = L._("French Army")
            , FactionUI = InterfaceTheme.French
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.LightMarcheur)
                , Tuple.Create(2, IW_CardTypes.Blitzwalker)
                , Tuple.Create(3, IW_CardTypes.Epee)
                , Tuple.Create(1, IW_CardTypes.Sabre)
                , Tuple.Create(2, IW_CardTypes.Voltigeur)
                , Tuple.Create(3, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the German theme with BonusAPT 0.5f. Four Eisenwalker lead a list totaling 15 (2 +
        /// 4 + 2 + 2 + 1 + 1 + 1 + 2). Grenadier appears here and in DLC2_Mission8 only.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission6 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 0.5f
            , PlayerName = L._("German Army")
            , FactionUI = InterfaceTheme.German
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(4, IW_CardTypes.Eisenwalker)
                , Tuple.Create(2, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.Epee)
                , Tuple.Create(1, IW_CardTypes.MaxsTrumpet)
                , Tuple.Create(1, IW_CardTypes.Mitrailleuse)
                , Tuple.Create(1, IW_CardTypes.Grenadier)
                , Tuple.Create(2, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the German theme with BonusAPT 1.5f but the smallest deck among the DLC2_ entries,
        /// four card types totaling 8 (3 + 1 + 2 + 2).
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission5 = new IW_ArtificialPlayerConfiguration()
            { BonusAPT = 1.5f
            , PlayerName = L._("German Army")
            , FactionUI = InterfaceTheme.German
            , Deck = new[]
                { Tuple.Create(3, IW_CardTypes.Eisenwalker)
                , Tuple.Create(1, IW_CardTypes.InfernoCannon)
                , Tuple.Create(2, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };


        /// <summary>
        /// Uses the German theme and leaves BonusAPT at the type's default. Nine card types total
        /// 14 (2 + 1 + 3 + 1 + 1 + 2 + 2 + 1 + 1). It mixes Eisenwalker with BarrageMarcheur, which
        /// appears elsewhere only in the French-theme DLC2_Mission4.
        /// </summary>
        public readonly static IW_ArtificialPlayerConfiguration DLC2_Mission8 = new IW_ArtificialPlayerConfiguration()
            { PlayerName = L._("German Army")
            , FactionUI = InterfaceTheme.German
            , Deck = new[]
                { Tuple.Create(2, IW_CardTypes.Eisenwalker)
                , Tuple.Create(1, IW_CardTypes.BarrageMarcheur)
                , Tuple.Create(3, IW_CardTypes.Jagerwalker)
                , Tuple.Create(1, IW_CardTypes.Mitrailleuse)
                , Tuple.Create(1, IW_CardTypes.Spear)
                , Tuple.Create(2, IW_CardTypes.Epee)
                , Tuple.Create(2, IW_CardTypes.SymbolOfAuthority)
                , Tuple.Create(1, IW_CardTypes.Grenadier)
                , Tuple.Create(1, IW_CardTypes.Maneuver)
                }.MakeArrayWithRepeats()
            };
    }
}
