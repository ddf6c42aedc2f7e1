/*
 * Declares the value types and callback signatures the rest of the game shares. Most enums let
 * their members count up from 0 in declaration order, so the first member is the default and
 * inserting a member renumbers every later one. Animation and BattlefieldLayer instead pick
 * numbers that encode groups. Animation sets bit 16 on every member from UnitHitFlag onward.
 * BattlefieldLayer puts a band in bits 24 to 26 above an offset, so comparing two layers orders
 * them by band first. The delegates fix the shapes of card actions, trap callbacks, target
 * enumeration, victory checks and achievement checks, and most of them take battlefield or player
 * interfaces from Interfaces.cs.
 */
using System;
using IroncladWar;
namespace IroncladWar
{
public enum AchievementCategory
{
    Achievement,
    Statistic,
}
/// <summary>
/// Values run from 0 to 21. TeamDestroysTwoIroncladsInSameTurn is 20, placed after
/// ReinforcementsArrived (19) rather than next to the four-ironclad event (14).
/// </summary>
public enum AchievementEventType
{
    UnitDeployed,
    UnitCapturesFlag,
    UnitAttacksOtherUnit,
    UnitKillsOtherUnitWithTrample,
    UnitPlowsOtherUnit,
    UnitScoresVictoryPointsByWalkingOff,
    UnitDeflectsDamageUsingArmor,
    UnitKilled,
    UnitMinesForGold,
    TeamScoresVictoryPoint,
    TeamScoresVictoryPointsByFiringMortar,
    PlayerWinsAsNemesis,
    TeamHoldsAllFlags,
    TeamHoldsAllMortars,
    TeamDestroysFourIroncladsInSameTurn,
    TeamDestroysTwoEntrenchedInSameTurn,
    ReachStage2,
    ReachStage4,
    ReachStage6,
    ReinforcementsArrived,
    TeamDestroysTwoIroncladsInSameTurn,
    UnitReloads
}
/// <summary>
/// Despite the Flags attribute, most members count up by one inside groups that start at explicit
/// values: 6, 35, 60, 80 and 90. UnitHitFlag (65536) is ORed with a low number to start each hit
/// group.
/// </summary>
[Flags]
public enum Animation
{
    None,
    MortarFiredLeft,
    MortarFiredRight,
    UnitAttacks = 6,
    UnitReloads,
    UnitMinesForGold,
    UnitWalksOffScreen,
    UnitGrantsAP,
    UnitGrantsCard,
    UnitDeflectsHit = 35,
    UnitDeflectsHitViaInvulnerability,
    UnitBuffed,
    UnitDebuffed,
    UnitAffectedByVinVitae,
    UnitBuffedByMusic,
    /// <summary>
    /// 35 + 17 = 52, so the ironclad variant on the next line is 53.
    /// </summary>
    UnitDeflectsHit_InfantryVariant = UnitDeflectsHit + 17,
    UnitDeflectsHit_IroncladVariant,
    UnitDiesGenerically = 60,
    UnitDiesByTrample,
    UnitEscapes,
    UnitEquipsPrimary,
    UnitUnequipsPrimary,
    UnitEquipsSecondary,
    UnitUnequipsSecondary,
    UnitDetonatesTNT,
    UnitEquipsZebulonsCat,
    UnitEquipsHuntingCap,
    UnitEquipsTopHat,
    UnitEquipsDesperadoHat,
    ArtilleryMarker = 80,
    FactoryFortExplode,
    GliderMilitiaFailure,
    AirshipPreview,
    AirshipBombardment,
    AirshipRetreat,
    DmitryFlyby,
    /// <summary>
    /// Ping is 90 and the next four members take 91 to 94, so
    /// UnitDiesGenerically_HackForIroncladTrample (93) is a different value from
    /// UnitDiesGenerically (60).
    /// </summary>
    Ping = 90,
    Tumbleweed,
    IroncladHealedByAction,
    UnitDiesGenerically_HackForIroncladTrample,
    InfantryHealedByAction,
    /// <summary>
    /// This is bit 16, value 65536. Every member from here down includes it and every member above
    /// stays below 95, so masking with UnitHitFlag splits the two sets. For example, UnitHitByFire
    /// &amp; UnitHitFlag is nonzero, while UnitDiesByTrample &amp; UnitHitFlag is 0.
    /// </summary>
    UnitHitFlag = 1 << 16,
    /// <summary>
    /// 65536 | 20 = 65556, and the fourteen members after it count up to UnitHitByGrapeshot at
    /// 65570.
    /// </summary>
    UnitHitGenerically = UnitHitFlag | 20,
    UnitHitByExplosion,
    UnitHitByRocket,
    UnitHitByTomahawk,
    UnitHitByArrow,
    UnitHitByArrow_Infantry,
    UnitHitByArrow_Ironclad,
    UnitHitByArtillery,
    UnitHitByDmitryFlyby,
    UnitHitBySawdust,
    UnitHitByFire,
    UnitHitBySword,
    UnitHitByWrench,
    UnitHitByDrill,
    UnitHitByGrapeshot,
    UnitDamagesSelf = UnitHitFlag | 41,
    UnitSetOnFire,
    UnitHitByGrenade,
    UnitHitGenericallyLarge,
    UnitHitByEpee,
    /// <summary>
    /// Low part 50 gives 65586, with the ironclad variant at 65587. Low part 54 further down gives
    /// 65590 and 65591.
    /// </summary>
    UnitHitGenerically_InfantryVariant = UnitHitFlag | 50,
    UnitHitGenerically_IroncladVariant,
    UnitHitLarge_InfantryVariant = UnitHitFlag | 54,
    UnitHitLarge_IroncladVariant,
}
public enum Archetype : ushort
{
    Invalid,
    Achievement,
    Aura,
    Campaign,
    Card,
    Mission,
    Trap,
    UnlockChallenge,
    Story
}
public enum AuraEffect
{
    Armored,
    Invulnerable,
    ModifySpeed,
    PreventAttack,
    ExtraAttacks,
    KillMarcher,
    ModifyDamage,
}
/// <summary>
/// Band 0 holds ground, traps, marchers and per-square UI, band 1 holds Ranges, band 3 holds the
/// airship and lane effects, bands 4 to 6 hold the foreground art and the effects around it, and
/// band 7 holds the player UI.
/// </summary>
[Flags]
public enum BattlefieldLayer
{
    Group_Lanes = (1 << 25),
    /// <summary>
    /// 7 &lt;&lt; 24 sets all three band bits, so ANDing any layer with it keeps only its band; for
    /// example, Airship &amp; Group_Foreground = 3 &lt;&lt; 24. The value also equals PlayerUI's
    /// band bits.
    /// </summary>
    Group_Foreground = (7 << 24),
    Ground = 0,
    GroundNotInPreview = 1 << 4,
    GroundDecals = 384,
    GroundDecals2 = 385,
    TrapsBehindRanges = 400,
    Ranges = (1 << 24) + 256,
    /// <summary>
    /// This line, the next one and TrapsBehindUnits reuse existing numbers (384, 385 and 400). Two
    /// names therefore share each of these values, and ToString on such a value may return either
    /// name.
    /// </summary>
    LowerTrapBehindUnits = GroundDecals,
    TrapsMortarBarrelFuse = GroundDecals2,
    TrapsMortarBarrelLightFuseBurn,
    TrapsBehindUnits = TrapsBehindRanges,
    TrapsMortarBarrel,
    TrapsMortarBarrelFire,
    TrapsMortarBase,
    TrapLightsBehindUnits = TrapsBehindUnits + 16,
    HigherTrapBehindUnits = TrapLightsBehindUnits + 16,
    MarcherShadows = 1024,
    UIBehindUnits = 1280,
    ActionNotifications = UIBehindUnits + 80,
    Marchers = 1536,
    MarcherLightEffects = Marchers + 32,
    MarchersEquip = MarcherLightEffects + 16,
    MarcherEquipLightEffects = MarchersEquip + 16,
    TrapsAboveUnits = MarcherEquipLightEffects + 16,
    TrapLightsAboveUnits = TrapsAboveUnits + 16,
    UIAboveUnits = TrapLightsAboveUnits + 160,
    SceneryThatHidesSpawningUnits = UIAboveUnits + 128,
    /// <summary>
    /// 3 &lt;&lt; 24 is 50331648, so Airship is 50333584. The two effect layers after it add 176
    /// and then 16, giving 50333760 and 50333776.
    /// </summary>
    Airship = (3 << 24) + 1936,
    EffectsBehindEachLane = Airship + 176,
    Effects = EffectsBehindEachLane + (1 << 4),
    EffectsBehindForegroundArt = (4 << 24) + 2144,
    ForegroundStaticArt = (5 << 24) + 2192,
    EffectsAboveForegroundArt = (6 << 24) + 2304,
    WhiteFlash = EffectsAboveForegroundArt + (1 << 4),
    PlayerUI = (7 << 24) + 2560,
    EffectsAbovePlayerUI = PlayerUI + (1 << 4),
}
public delegate bool BattlefieldSingleSquareActionDelegate(IW_IBattlefieldCardCommands battlefield, IW_IPlayerCardCommands player, IW_BattlefieldSquare square, Impeller.Index2 location);
public delegate bool BattlefieldSingleTargetActionDelegate(IW_IBattlefieldCardCommands battlefield, IW_IPlayerCardCommands player, IW_Entity targetMarcher, Impeller.Index2 targetLocation);
public delegate bool BattlefieldActionDelegate(IW_IBattlefieldCardCommands battlefield, IW_IPlayerCardCommands player, IW_IBattlefieldTarget[] targets);
public enum BattlefieldTurnPhase
{
    Deploy,
    React,
    PostReact,
    Attack,
    Kill,
    Move
}
public enum CardSize
{
    Mini,
    Full,
    Extended,
    fromGod
}
public enum CardSuit
{
    Action,
    Infantry,
    Ironclad,
    Part
}
public enum CardFaction
{
    None,
    EnglandFrance,
    Japan,
    SovietUnion,
    China,
    Germany,
    America
}
/// <summary>
/// The values are spaced ten apart around Default = 0, so ascending order runs PreventAttack,
/// PreAttackBuff, Healing, Default, FireWeapon. Integers such as -15 fit between two named
/// priorities.
/// </summary>
public enum AttackPriority
{
    PreventAttack = -3 * 10,
    PreAttackBuff = -2 * 10,
    Healing = -1 * 10,
    Default = 0 * 10,
    FireWeapon = 1 * 10
}
/// <summary>
/// The two values are 0 and 1, and IW_IServerChannel.Update returns one of them on each call.
/// </summary>
public enum ChannelOperation
{
    KeepRunning,
    Terminate,
}
public enum ChatTarget
{
    All,
    Team
}
public delegate Impeller.Sprite GetCardSpriteDelegate(IW_TrapState currentTrapInstance);
public delegate void EnqueueStateAnimationsDelegate(IW_TrapAnimationManager trap, Impeller.Maybe<IW_TrapState> nextState);
public delegate void EnqueueTriggerAnimationsDelegate(IW_TrapAnimationManager trap);
public delegate System.Collections.Generic.IEnumerable<IW_IBattlefieldTarget> TargetEnumerationDelegate(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, System.Collections.Generic.IEnumerable<IW_IBattlefieldTarget> priorTargets);
/// <summary>
/// The attack, update and trigger forms all receive the battlefield command interface, the trap's
/// grid location and the current IW_TrapState. The trigger form adds the marcher, its owner and
/// whether the marcher entered the square just now.
/// </summary>
public delegate bool TrapAttackDelegate(IW_IBattlefieldCardCommands battlefield, Impeller.Index2 location, IW_TrapState currentTrapInstance);
public delegate void TrapUpdateDelegate(IW_IBattlefieldCardCommands battlefield, Impeller.Index2 location, IW_TrapState currentTrapInstance);
public delegate void TrapTriggeredDelegate(IW_IBattlefieldCardCommands battlefield, Impeller.Index2 location, IW_Entity marcher, IW_IPlayerCardCommands marcherOwner, IW_TrapState currentTrapInstance, bool marcherEnteredSquareJustNow);
public interface IW_IArchetype
{
    IW_ContentID ContentID { get; set; }
    void CalculateDerivedValues();
    void Validate();
}
public enum DeployAnimation : byte
{
    None,
    WalkInFromOffscreen,
    WalkInFromOffscreenMinus20,
    WalkInFromOffscreenMinus10,
    WalkInFromOffscreenPlus20,
    WalkInSingleSquare,
    Decloak,
    Jetpack,
    PopUp,
    SpawnedInSquare,
    GliderMilitia,
    TrapDoorMilitia,
    ConfederateAssassin,
    ManeuverInFromOffscreen,
    Jaegerwalker
}
public enum GameMode : byte
{
    Campaign,
    Nemesis,
    Skirmish,
    Puzzle,
    GrudgeMatch
}
public enum EquipmentSlot
{
    Primary,
    Secondary,
}
public enum LegendaryIdentity
{
    Zebulon
}
public enum MarcherWeightClass
{
    Light,
    Heavy,
    Auxiliary
}
public enum MatchResult
{
    Loss,
    Stalemate,
    Win
}
/// <summary>
/// Each value is a single bit even though the type has no Flags attribute, so | and &amp; still
/// combine and test them. For example, Pushed | Jetpack is 3, and 3 &amp; Backwards is 0.
/// </summary>
public enum MoveFlags
{
    None = 0,
    Pushed = 1,
    Jetpack = 2,
    EnterExitBattlefield = 4,
    FarOffscreen = 8,
    Backwards = 16
}
public enum MuzzleFlashMagnitude
{
    MuzzleFlash,
    UnitExplosion,
    VPExplosion,
}
public enum NotificationAnimationType
{
    Played,
    Pending,
    Stop,
    Go,
    EquipSame
}
public enum PlayerBusyStatus
{
    NotBusy,
    PlayingAMission,
    EditingDeck,
    ViewingCards,
    ViewingStory,
    ReturnedFromMission
}
public enum PlayerDeckStatus
{
    NoneChosen,
    Chosen,
    ChosenButHasInvalidFactions,
    SpecifiedByMission,
    SecondDeckRequiredButNotChosen,
    SecondDeckRequiredButMismatched
}
public enum ReasonWhyMissionCannotStart
{
    NoProblem,
    YouAreNotHost,
    YouAreNotReady,
    YouMustChooseADeck,
    PlayerNotReady,
    LeftTeamIsEmpty,
    RightTeamIsEmpty,
    YouHaveInvalidFactions,
    YouHaveMismatchedDecks
}
public enum RelativeOwnership
{
    Owned,
    Friend,
    Enemy
}
public enum RuleOutcome
{
    Play,
    DoNotPlay
}
public enum SendVoiceTo
{
    Nobody,
    Team,
    Everyone
}
public enum ServerProxyError
{
    None,
    VersionDoesNotMatch,
    NotConnectedToSteam,
    InvalidLobbyID,
    HostIsNotSetOrSelf
}
public enum Sound
{
    Maneuver_Ironclad,
    Maneuver_Infantry,
    Maneuver_WarehouseSentry,
    EarthmoverPlowFailure,
    RaiderSlipThrough,
    LoadAtWill,
    TacticalAdvantage,
    VinVitae,
    Plow,
    CardRecycler_Succeed,
    CardRecycler_Fail,
    DefensivePosture,
    EscapePlan,
    CoalResupply,
    CoalStash,
    FortPhantomBossIdle,
    Jaegerdodgen,
    FiringLine,
    QuickReload,
    Retreat,
    SwiftAssault
}
public enum StopOrGo
{
    Stop,
    Go,
}
public enum StorageFormat
{
    ProtoBuf,
    JSON
}
public enum TeamChoice
{
    LeftTeam,
    RightTeam
}
public delegate bool SinglePlayerVictoryCheckDelegate(IBattlefieldQueries battlefield, IW_IPlayerQueries player);
public enum SkirmishVariant
{
    Default,
    Blitz,
    ActionPointRace,
    Shootout,
}
public enum StatusEffect
{
    ExtraAttack,
    PreventAttack,
    IncreasedDamage,
    DecreasedSpeed,
    IncreasedSpeed,
    Armored,
    Invulnerable,
    Reload1,
    Reload2,
    Reload3,
    FlaggedToDie,
    FuelCounter
}
public enum SortingLayer
{
    Ground,
    GroundNotInPreview,
    GroundDecals,
    GroundDecals2,
    TrapsBehindRanges,
    Ranges,
    SmallSquareObject,
    BigSquareObject,
    Airship,
    EffectsBehindForegroundArt,
    ForegroundStaticArt,
    EffectsAboveForegroundArt,
}
/// <summary>
/// Numbers here count up from 0 and no two names share one, unlike BattlefieldLayer. Marchers is 14
/// here but 1536 there, so a cast between the two enums does not carry a name across, and
/// MarcherHead (13) has no BattlefieldLayer twin.
/// </summary>
public enum OrderInSquare
{
    TrapsBehindRanges,
    LowerTrapBehindUnits,
    TrapsMortarBarrelFuse,
    TrapsMortarBarrelLightFuseBurn,
    TrapsBehindUnits,
    TrapsMortarBarrel,
    TrapsMortarBarrelFire,
    TrapsMortarBase,
    TrapLightsBehindUnits,
    HigherTrapBehindUnits,
    MarcherShadows,
    UIBehindUnits,
    ActionNotifications,
    MarcherHead,
    Marchers,
    MarcherLightEffects,
    MarchersEquip,
    MarcherEquipLightEffects,
    TrapsAboveUnits,
    TrapLightsAboveUnits,
    UIAboveUnits,
    SceneryThatHidesSpawningUnits,
}
public enum TileFlyoutState
{
    Disabled,
    Collapsed,
    Shown
}
public enum TrapOwner
{
    None,
    North,
    South,
    Dmitry,
    France,
    Germany
}
public enum InterfaceTheme
{
    North,
    South,
    Dmitry,
    Mercenary,
    Native,
    French,
    German
}
public enum PackedBattlefieldTargetType
{
    Entity,
    Trap,
    Square,
    Row,
    Column,
    Everything
}
/// <summary>
/// The two achievement checks differ in their input: one inspects a stored profile slot, and the
/// other inspects a single event together with the local player's mirror.
/// </summary>
public delegate bool AchievementProfileChecker(IW_Profile.ProfileSlot profile);
public delegate bool AchievementEventChecker(IW_AchievementEvent achievementEvent, IW_PlayerMirror localPlayer);
}
