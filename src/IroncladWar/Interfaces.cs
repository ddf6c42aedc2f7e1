/*
 * Declares the contracts between game logic and its callers, split into reading and changing. The
 * battlefield queries grow from a mini set to a full set, and the card-command interface adds
 * operations that change the battlefield on top of them. Player queries likewise gain a single
 * command. Other interfaces cover program states, the computer player, card instances,
 * persistence, lobby networking through a server proxy with server and client channels, and
 * objects updated with elapsed time. A class taking any of these must supply every member,
 * inherited ones included.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DG.Tweening;
using Impeller;
using IroncladWar;
using ProtoBuf;
namespace IroncladWar
{
public interface IProgramState
{
    void BuildScene();
    ProgramStateCommand Update(double elapsedTime);
}
/// <summary>
/// This extends the mini queries, so anything typed as IBattlefieldQueries also answers Things,
/// Squares, GetSquare and the rest. Its two settable properties are the only members here that let
/// a holder change anything.
/// </summary>
public interface IBattlefieldQueries : IW_IBattlefieldMiniQueries
{
    GameMode GameMode { get; }
    IW_MissionType.GameplaySettings GameplaySettings { get; }
    Impeller.ReadOnlyDictionary<int, IW_Player> Players { get; }
    Impeller.RandomGenerator RandomGenerator { get; }
    int TurnNumber { get; }
    bool CanPlayDmitry { get; }
    bool ManeuveredWarehouseSentryThisTurn { get; set; }
    int ElevatorSpawnCounter { get; set; }
    int CurrentStage { get; }
    Impeller.Maybe<Impeller.Index2> PickRandomEmptyLocation(Impeller.Maybe<TeamChoice> side, Impeller.Maybe<int> fixedX, Impeller.Maybe<int> fixedY);
    bool IsTrapDeployLocationValid(Impeller.Index2 location);
    bool IsGridLocationEmpty(Impeller.Index2 location);
    IEnumerable<IW_Entity> GetAttackTargets(IW_Entity attacker);
}
/// <summary>
/// This combines every query member with commands, so the card-action and trap delegates that
/// receive it can both read and change the battlefield.
/// </summary>
public interface IW_IBattlefieldCardCommands : IW_IBattlefieldMiniQueries, IBattlefieldQueries
{
    bool ReinforcementsAvailable { get; }
    IW_Entity CreateMarcher(IW_CardType unitCard, IW_IPlayerQueries owner, bool swappedStorySprite);
    void DeployTrap(Impeller.Index2 location, IW_TrapType trap, int newState, Impeller.Maybe<TeamChoice> instantiatingTeam);
    void RemoveTrap(Impeller.Index2 location);
    void PlayTrapAnimation(Impeller.Index2 location);
    void DeployMarcher(Impeller.Index2 location, IW_Entity thing, bool useAlternateDeployAnimation, bool playDeploySound, bool preventDeployAnimation);
    void RemoveMarcherFromGrid(IW_Entity thing, Impeller.Maybe<Animation> animation);
    void EquipMarcher(IW_Entity thing, IW_CardType equipment);
    void QueueBattlefieldEvent(IW_BattlefieldEvent battlefieldEvent);
    void QueueBattlefieldEvent(float timeDelay, IW_BattlefieldEvent battlefieldEvent);
    void BlockTimeline(float blockTime);
    void PlayAnimation(IW_Entity entity, Animation animation);
    void PlayAnimation(Impeller.Index2 location, Animation animation);
    void PlayAirshipBombardmentAnimation(IEnumerable<Impeller.Index2> locationsHit);
    void PlaySound(Sound sound);
    void PlaySound(Sound sound, IW_IPlayerQueries playerToPlayFor);
    void TriggerAchievementEvent(AchievementEventType type, Impeller.Maybe<IW_Entity> source, Impeller.Maybe<IW_Entity> target, Impeller.Maybe<TeamChoice> team);
    /// <summary>
    /// explosionDelay defaults to 1.0f when omitted, and targetLane is a Maybe that may be left
    /// empty.
    /// </summary>
    void AwardVictoryPoints(TeamChoice team, int victoryPoints, Impeller.Maybe<int> targetLane, IW_Entity thing, float explosionDelay = 1.0f);
    void FlagUnitAsChanged(IW_Entity unit);
    void FlagVaryingInformationAsChanged();
    void StartOrStopMarcher(IW_Entity marcher, StopOrGo control);
    bool MarkForDeath(IW_Entity marcher, Animation animation, float deathDelay);
    /// <summary>
    /// It takes the same thing, movement and allowPushing as IsMarcherMoveValid, so a caller can
    /// test a move before making it. MoveFlags values are single bits and can be ORed together.
    /// </summary>
    bool MoveMarcher(IW_Entity thing, Impeller.Index2 movement, bool allowPushing, MoveFlags moveFlags);
    void AddFuel(IW_Entity thing, int fuelAmount);
    void DrawEphemeralCardIntoHand(IW_IPlayerCardCommands player, IW_CardType cardType);
}
public interface IW_IBattlefieldVisualEffects
{
    float BloomAmount { get; set; }
    float BloomFadeDirection { get; set; }
    float BloomAmountFromLightning { get; set; }
    float BlustAmount { get; set; }
    float BlustFadeDirection { get; set; }
    void ShakeCameraGently();
}
public interface IW_IArtificialPlayer
{
    void ReactPhaseStart(IBattlefieldQueries battlefield, IW_IPlayerQueries player);
    /// <summary>
    /// The battlefield and player arrive only as query interfaces, so the only way to act is the
    /// IW_IPlayerCommands argument. allowedToPlayCards is passed in rather than read.
    /// </summary>
    void Think(bool allowedToPlayCards, IW_IPlayerCommands availableActions, IBattlefieldQueries battlefield, IW_IPlayerQueries player);
}
public interface IW_IBattlefieldMiniQueries
{
    IW_MissionType Mission { get; }
    IEnumerable<IW_MarcherAndLocation> Things { get; }
    IEnumerable<IW_BattlefieldSquareAndLocation> Squares { get; }
    Impeller.ReadOnlyDictionary<TeamChoice, int> TeamVictoryPoints { get; }
    Impeller.Maybe<IW_BattlefieldSquare> GetSquare(Impeller.Index2 location);
    bool IsGridLocationValid(Impeller.Index2 location);
    Impeller.Maybe<Impeller.Index2> GetPositionOfEntity(IW_Entity thing);
    Impeller.Maybe<TeamChoice> GetTeamWhoOwnsBaseAt(Impeller.Index2 location);
    bool IsMarcherMoveValid(IW_Entity thing, Impeller.Index2 movement, bool allowPushing);
    bool IsMarcherInEnemySpawnArea(IW_Entity marcher);
}
public interface IW_IBattlefieldTarget : IEquatable<IW_IBattlefieldTarget>
{
    IW_PackedBattlefieldTarget Pack();
    Maybe<Rectangle> GetSelectionBounds();
    Maybe<UnityEngine.Rect> GetSelectionRect(bool InWorld = true);
}
public interface IW_ICardInstance
{
    int ContentID { get; }
    bool IsEphemeral { get; }
    bool SwappedStorySprite { get; }
    IW_CardType CardType { get; }
    int CardHandle { get; }
    Maybe<int> Cost { get; }
    Maybe<IW_CardType> ChainedCard { get; }
    Maybe<LegendaryIdentity> LegendaryIdentity { get; }
    void GetScene(TeamChoice team);
}
public interface IW_IClientChannel
{
    void HostLeft();
    void LocalPlayerWantsToJoinLobby(Impeller.SteamLobby lobby);
}
public interface IW_IHandOfCardsCommands
{
    bool HasGameStarted { get; }
    int AvailableActionPoints { get; }
    void SelectCard(Maybe<IW_ICardInstance> card);
    /// <summary>
    /// AvailableActionPoints has the same signature as the one on IW_IPlayerQueries, so a class
    /// implementing both interfaces can satisfy them with a single property.
    /// </summary>
    bool IsLegendaryInPlay(Maybe<LegendaryIdentity> identity);
}
public interface IW_IPersistent
{
    int Version { get; set; }
    void UpdateTo(int newVersion);
    bool PostLoad();
}
public interface IW_IPlayerCardCommands : IW_IPlayerQueries
{
    void AddActionPoints(int points, bool countsTowardStatistic);
}
public interface IW_IPlayerCommands
{
    void PlayCard(IW_CardInstance card, IW_IBattlefieldTarget[] targets);
    /// <summary>
    /// This has the same name and arguments as StartOrStopMarcher on the battlefield commands, so a
    /// class implementing both interfaces can satisfy them with one method.
    /// </summary>
    void StartOrStopMarcher(IW_Entity marcher, StopOrGo control);
    void RequestPauseOrResume(bool pause);
}
public interface IW_IPlayerQueries
{
    int PlayerID { get; }
    TeamChoice Team { get; }
    IW_SpawnArea SpawnArea { get; }
    int AvailableActionPoints { get; }
    Impeller.ReadOnlyList<IW_CardInstance> GetCardsInHand();
}
public interface IW_IServerChannel
{
    void LobbyCreated(Maybe<Impeller.SteamLobby> steamLobby);
    void Entered(IW_ClientProxy clientProxy);
    void Left(IW_ClientProxy clientProxy);
    /// <summary>
    /// Client messages arrive here as IW_LobbyServerMessage, the type IW_IServerProxy.Send takes.
    /// The proxy's HandleNextMessage passes IW_LobbyClientMessage to its callback instead.
    /// </summary>
    void Receive(IW_ClientProxy clientProxy, IW_LobbyServerMessage messageFromClient);
    /// <summary>
    /// Elapsed time is a float here but a double in IW_IServerProxy.Update, so a caller feeding
    /// both must convert.
    /// </summary>
    ChannelOperation Update(float seconds);
}
public interface IW_IServerProxy
{
    bool IsRecordingVoice { get; set; }
    IEnumerable<Impeller.SteamID> Members { get; }
    bool IsConnected();
    Impeller.SteamID GetLobbyHost();
    Impeller.Maybe<Impeller.P2PSessionError> GetP2PSessionError();
    Impeller.Maybe<Impeller.SteamLobby> GetSteamLobby();
    SendVoiceTo GetPlayerVoiceStatus(SteamID player);
    void Update(double seconds, IW_IClientChannel client, IW_PartyState partyState);
    bool HandleNextMessage(System.Action<IW_LobbyClientMessage> handleMessage);
    void Send(IW_LobbyServerMessage message);
    void Leave();
}
public interface IW_IUpdatable
{
    void Update(float secondsElapsed);
}
/// <summary>
/// This shares IW_IUpdatable's Update signature but does not extend it, so an object must declare
/// both interfaces to be used as either.
/// </summary>
public interface IW_IUpdatableThatFinishes
{
    bool IsFinished { get; }
    void Update(float elapsedSeconds);
}
}
