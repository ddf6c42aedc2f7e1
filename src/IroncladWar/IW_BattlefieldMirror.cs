/*
 * Keeps a client-side copy of the battle: a grid where each square holds at most one unit and one
 * trap state, a player table built once from the fixed game information, and varying game
 * information that each status message replaces whole. The Handle_ methods apply server messages
 * to the grid, the entity population and the spawned Unity objects, while the Request methods and
 * PlayCard only send messages through the delegate given at construction. The query members scan
 * the grid on each call rather than keeping an index. The target classes describe a column, row,
 * single unit or the whole field, and pack themselves into the form PlayCard sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_BattlefieldMirror : IW_IBattlefieldMiniQueries
    {
        /// <summary>
        /// Every outgoing request goes through this delegate; the mirror itself never changes state
        /// when it sends.
        /// </summary>
        private readonly Action<IW_BattleServerMessage> sendToServer;
        private readonly IW_FixedGameInformation fixedGameInformation;
        private readonly IW_Population population;
        private readonly Impeller.Grid<IW_BattlefieldSquare> grid;
        private readonly Dictionary<int, IW_PlayerMirror> players;

        /// <summary>
        /// Replaced, not merged, by Handle_DescribeStatus, so the victory points, shootout points,
        /// pause flag and pending previews all read from whichever snapshot arrived last.
        /// </summary>
        private IW_VaryingGameInformation varyingGameInformation;
        /// <summary>
        /// Zero means the base stage; values from 1 upward select entries of the mission's
        /// additional stages, as CurrentStageData shows.
        /// </summary>
        public int CurrentStage;


        /// <summary>
        /// The player table comes only from the fixed information, so later status messages can
        /// update these players but never add new ones.
        /// </summary>
        public IW_BattlefieldMirror(Action<IW_BattleServerMessage> sendToServer, IW_FixedGameInformation fixedGameInformation, int yourPlayerID, IW_Deck yourDeck)
        {
            grid = new Impeller.Grid<IW_BattlefieldSquare>(IW_GameConstants.GridSquareCount);
            this.sendToServer = sendToServer;
            this.fixedGameInformation = fixedGameInformation;
            population = new IW_Population("BattlefieldMirror population");
            // Every square starts with no unit and is built for the client side of trap animation.
            grid.Fill(index => new IW_BattlefieldSquare(index, IW_TrapAnimationManager.ClientOrServer.Client) { Item = Impeller.Maybe.Nothing });
            players = new Dictionary<int, IW_PlayerMirror>();
            foreach (var pair in this.fixedGameInformation.PlayerInformation)
            {
                players[pair.Key] = new IW_PlayerMirror(this, pair.Key, pair.Value);
            }
            varyingGameInformation = new IW_VaryingGameInformation(this.fixedGameInformation);
            // The Dictionary indexer throws if yourPlayerID is not among the fixed players, so the
            // local player must be part of the fixed information.
            LocalPlayer = players[yourPlayerID];
            // A default progress object is set here so the React-phase check in
            // Handle_DescribeTurnProgress can compare against it when the first message arrives.
            CurrentTurnProgress = new IW_BattleClientMessage.DescribeTurnProgress();
            CurrentActionPointProgress = new IW_BattleClientMessage.DescribeActionPointProgress();
        }


        public IW_BattleClientMessage.DescribeTurnProgress CurrentTurnProgress { get; private set; }
        public IW_BattleClientMessage.DescribeActionPointProgress CurrentActionPointProgress { get; private set; }
        public bool GameStarted { get; private set; }
        public IW_MissionType Mission
        {
            get { return fixedGameInformation.Mission; }
        }
        /// <summary>
        /// Maps the stage counter to stage data: stage 0 gives Nothing, stage n gives
        /// AdditionalStages[n - 1], and a stage past the end gives Nothing. For example, with three
        /// additional stages, stage 2 gives index 1 and stage 4 gives Nothing.
        /// </summary>
        public Impeller.Maybe<IW_MissionType.GameplaySettings.AdditionalStageSettings> CurrentStageData
        {
            get
            {
                var settings = FixedGameInformation.Mission.GetSettings(FixedGameInformation.GameMode);
                if (CurrentStage == 0) return Impeller.Maybe.Nothing;
                else if (CurrentStage - 1 < settings.AdditionalStages.Length) return settings.AdditionalStages[CurrentStage - 1];
                else return Impeller.Maybe.Nothing;
            }
        }
        public IW_FixedGameInformation FixedGameInformation
        {
            get { return fixedGameInformation; }
        }
        public IW_PlayerMirror LocalPlayer { get; private set; }
        public Impeller.ReadOnlyDictionary<int, IW_PlayerMirror> Players
        {
            // A new read-only wrapper is built over the live dictionary on every access.
            get { return new Impeller.ReadOnlyDictionary<int, IW_PlayerMirror>(players); }
        }
        public Impeller.ReadOnlyDictionary<TeamChoice, int> TeamVictoryPoints
        {
            get { return new Impeller.ReadOnlyDictionary<TeamChoice, int>(varyingGameInformation.TeamVictoryPoints); }
        }
        public Impeller.ReadOnlyDictionary<TeamChoice, int> TeamShootoutPoints
        {
            get { return new Impeller.ReadOnlyDictionary<TeamChoice, int>(varyingGameInformation.TeamShootoutPoints); }
        }
        public IEnumerable<IW_PendingDeployPreview> PendingDeployPreviews
        {
            get { return varyingGameInformation.PendingDeployPreviews; }
        }
        public int NumberOfFlags
        {
            // Walks the whole grid on every call and counts squares whose trap type is Flag.
            get { return Squares.Count(x => x.Square.TrapState.HasValue && x.Square.TrapState.Value.Type == IW_TrapTypes.Flag); }
        }


        public IW_Population Population
        {
            get { return population; }
        }
        /// <summary>
        /// Lazily yields one entry per square that holds a unit, in the grid's own item order.
        /// </summary>
        public IEnumerable<IW_MarcherAndLocation> Things
        {
            get
            {
                foreach (var pair in grid.Items)
                {
                    var index = pair.Item1;
                    var square = pair.Item2;
                    if (square.Item.HasValue)
                    {
                        yield return new IW_MarcherAndLocation(index, square.Item.Value);
                    }
                }
                yield break;
            }
        }
        /// <summary>
        /// Tests the animation manager's state, which is the same store the square's TrapState
        /// property reads.
        /// </summary>
        public IEnumerable<IW_TrapAndLocation> Traps
        {
            get
            {
                foreach (var pair in grid.Items)
                {
                    var index = pair.Item1;
                    var square = pair.Item2;
                    if (square.TrapAnimationManager.State.HasValue)
                    {
                        yield return new IW_TrapAndLocation(index, square.TrapAnimationManager);
                    }
                }
                yield break;
            }
        }
        public IEnumerable<IW_BattlefieldSquareAndLocation> Squares
        {
            get { return grid.Items.Select(pair => new IW_BattlefieldSquareAndLocation(pair.Item1, pair.Item2)); }
        }
        public bool Paused
        {
            get { return varyingGameInformation.Paused; }
        }


        /// <summary>
        /// In Skirmish the left team always gets the North theme and every other team gets South.
        /// In other modes the mission's opponent team gets the artificial player's faction UI and
        /// everyone else gets the mission's player theme.
        /// </summary>
        public InterfaceTheme GetInterfaceTheme(IW_PlayerMirror player)
        {
            if (FixedGameInformation.GameMode == GameMode.Skirmish)
            {
                return player.Team == TeamChoice.LeftTeam ? InterfaceTheme.North : InterfaceTheme.South;
            }
            else
            {
                return player.Team == Mission.OpponentTeam ? Mission.ArtificialPlayerConfiguration.FactionUI : Mission.PlayerInterfaceTheme;
            }
        }
        public Impeller.Maybe<IW_BattlefieldSquare> GetSquare(Impeller.Index2 location)
        {
            return grid.Get(location);
        }
        public bool IsGridLocationValid(Impeller.Index2 location)
        {
            return grid.ContainsIndex(location);
        }
        /// <summary>
        /// A linear scan of the grid that returns the first square whose unit equals the entity by
        /// value, or Nothing when the entity is not on the grid.
        /// </summary>
        public Impeller.Maybe<Impeller.Index2> GetPositionOfEntity(IW_Entity thing)
        {
            return grid.Items.Where(x => x.Item2.Item.ValueEquals(thing)).Select(x => x.Item1).FirstOrNothing();
        }
        /// <summary>
        /// A base wall is the column just outside a team's spawn column: X + 1 for the right team
        /// and X - 1 for any other team. With a right-team spawn at X = 9, only I = 10 matches.
        /// Rows are not checked, and the first matching team in dictionary order wins.
        /// </summary>
        public Impeller.Maybe<TeamChoice> GetTeamWhoOwnsBaseAt(Impeller.Index2 location)
        {
            foreach (var pair in Mission.GetSettings(FixedGameInformation.GameMode).TeamSpawnAreas)
            {
                var team = pair.Key;
                var spawnArea = pair.Value;
                var wall = team == TeamChoice.RightTeam ? spawnArea.X + 1 : spawnArea.X - 1;
                if (wall == location.I) return team;
            }
            return Impeller.Maybe.Nothing;
        }
        public bool IsMarcherMoveValid(IW_Entity thing, Impeller.Index2 movement, bool allowPushing)
        {
            // The result is whatever MoveMarcher returns when it is given this mirror, Nothing for
            // its second argument and no move flags.
            return IW_Battlefield.MoveMarcher(this, Impeller.Maybe.Nothing, thing, movement, allowPushing, MoveFlags.None);
        }
        /// <summary>
        /// True only when the marcher is on the grid and stands in the spawn column of a player
        /// from another team, on a row inside that player's spawn row range. A marcher that is not
        /// on the grid gives false.
        /// </summary>
        public bool IsMarcherInEnemySpawnArea(IW_Entity marcher)
        {
            var maybeLocation = GetPositionOfEntity(marcher);
            if (maybeLocation.HasValue)
            {
                foreach (var player in players.Values)
                {
                    if (player.Team != marcher.MarcherAspect.Team)
                    {
                        if (player.SpawnArea.X == maybeLocation.Value.I
                            && player.SpawnArea.Y.Contains(maybeLocation.Value.J))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return false;
        }
        public float GetCooperativeActionPointMultiplierForPlayer(IW_PlayerMirror player)
        {
            // Counts the players that have a teammate, not the size of any one team.
            var teamSize = Players.Values.Where(p => p.HasTeammate).Count();
            // When no player has a teammate the multiplier is 1. Otherwise a player with a
            // teammate gets half the co-op modifier and a solo player gets all of it; for example,
            // if the modifier were 2, the teammate gets 1 and the solo player gets 2.
            if (teamSize <= 0)
            {
                return 1;
            }
            else
            {
                if (player.HasTeammate)
                {
                    return IW_GameConstants.CoOpIntensityModifier / 2f;
                }
                else
                {
                    return IW_GameConstants.CoOpIntensityModifier;
                }
            }
        }


        public void RequestPauseOrResume(bool paused)
        {
            sendToServer(new IW_BattleServerMessage.RequestPauseOrResume { Paused = paused });
        }
        public void RequestPingLocation(Impeller.Index2 location)
        {
            sendToServer(new IW_BattleServerMessage.RequestPingLocation { Location = location });
        }
        /// <summary>
        /// Only the card handle and the packed targets are sent. Each target packs itself through
        /// its explicit IW_IBattlefieldTarget.Pack implementation.
        /// </summary>
        public void PlayCard(IW_CardInstance cardInstance, IW_IBattlefieldTarget[] targets)
        {
            sendToServer(
                new IW_BattleServerMessage.PlayCard
                {
                    CardHandle = cardInstance.CardHandle,
                    Targets = targets.Select(t => t.Pack()).ToArray(),
                });
        }
        public void RequestRecycleCard(int points)
        {
            sendToServer(new IW_BattleServerMessage.RecycleCard { Points = points });
        }
        public void RequestStartOrStopMarcher(IW_Entity marcher, StopOrGo control)
        {
            // A marcher without a remote ID is flagged here and no message is sent, because the
            // server identifies marchers only by remote ID.
            Impeller.Verify.Expect(marcher.RemoteID.HasValue, "marcher should have a remote ID");
            if (marcher.RemoteID.HasValue)
            {
                sendToServer(new IW_BattleServerMessage.StartOrStopMarcher { RemoteID = marcher.RemoteID.Value, Control = control });
            }
        }

        public void RequestToSkipMissionIntro()
        {
            sendToServer(new IW_BattleServerMessage.SkipMissionIntro(){});
        }

        public void Handle_DescribeStatus(IW_BattleClientMessage.DescribeStatus message)
        {
            // The whole varying snapshot is swapped first, then each player's status is forwarded.
            // Player IDs that were not in the fixed information are flagged and skipped.
            varyingGameInformation = message.GameInformation;
            foreach (var pair in message.GameInformation.PlayerInformation)
            {
                Impeller.Verify.Expect(players.ContainsKey(pair.Key), "nonexistent player: " + pair.Key);
                if (players.ContainsKey(pair.Key))
                {
                    players[pair.Key].DescribeStatus(pair.Value);
                }
            }
        }
        public void Handle_DescribeTurnProgress(IW_BattleClientMessage.DescribeTurnProgress message)
        {
            // Detects the step into the React phase by comparing against the previous progress.
            // This is why the new message is stored only after the check: storing it first would
            // make the two phases equal, and the clean-up would never run.
            if (message.CurrentTurnPhase == BattlefieldTurnPhase.React && CurrentTurnProgress.CurrentTurnPhase != BattlefieldTurnPhase.React)
            {
                // Clear pending card notifications when react round starts
                Impeller.Utility.ForEach(Population, entity => entity.ClearNotificationsOfPendingCards());

                // Destroy card target preview icons
                Impeller.Utility.DestroyChildTransform(IW_Creator.Instance().BattlefieldWidget.MarcherPreviewsPivot);
            }

            CurrentTurnProgress = message;
            // The first turn progress message marks the game as started. Later messages keep it
            // true.
            GameStarted = true;
        }
        public void Handle_DescribeActionPointProgress(IW_BattleClientMessage.DescribeActionPointProgress message)
        {
            CurrentActionPointProgress = message;
        }
        public void Handle_AddUnit(IW_BattleClientMessage.AddUnit message)
        {
            var remoteID = message.RemoteID;
            var playerID = message.PlayerID;
            var preventAnimation = message.PreventDeployAnimation;
            var playAlternateAnimation = message.PlayAlternateDeployAnimation;
            var swappedSprite = message.SwappedStorySprite;
            // A reused remote ID or an unknown player is flagged. Only the unknown player stops
            // the unit from being created.
            Impeller.Verify.Expect(!population.GetEntityByRemoteID(remoteID).HasValue, "entity id already in use: " + remoteID);
            Impeller.Verify.Expect(players.ContainsKey(playerID), "player not found: " + playerID);
            if (players.ContainsKey(playerID))
            {
                var player = players[playerID];
                var team = player.Team;
                var card = message.UnitCard;
                var location = message.Position;
                var entity = IW_Entity.CreateMarcher(population, remoteID, playerID, team, card, swappedSprite);
                // The entity goes into the population and onto the grid before any visuals are
                // spawned, so grid queries can already find it while the rest of this method runs.
                grid[location].Item = entity;

                // Sound plays only when the message asks for the deploy sound and does not
                // suppress the deploy animation.
                if (!preventAnimation && message.PlayDeploySound)
                {
                    // The alternate sounds are used only when the alternate animation is requested
                    // and the card actually has an alternate deploy sound. Otherwise the normal
                    // path runs.
                    if (playAlternateAnimation && card.Marcher.DeploySoundAlternate.HasValue)
                    {
                        card.Marcher.DeploySoundAlternate.Value.Play();
                        card.Marcher.DeploySoundAdditionalAlternate.Play();
                    }
                    else
                    {
                        // Picks randomly from the Union deploy sounds for the left team and from
                        // the Confed set for any other team, and schedules the pick using the
                        // card's deploy-sound frame divided by 24.
                        population.ScheduleSound(card.Marcher.FrameOfDeploySound / 24f, (team == TeamChoice.LeftTeam ? card.Marcher.UnionDeploySounds : card.Marcher.ConfedDeploySounds).GetRandom());
                        card.Marcher.DeploySoundAdditional.Play();
                    }
                }

                // Control changes are blocked only in Campaign mode, and only when the mission has
                // a tutorial that asks for it.
                bool blockPlayerControlChanges = (fixedGameInformation.GameMode == GameMode.Campaign) &&
                    Mission.Tutorial.HasValue && Mission.Tutorial.Value.BlockControlChanges;
                IroncladWar_GlobalConfig.ResourcePath resourcePath = IW_Creator.Instance().GlobalConfig.GetResourcePath(card.Suit);

                UnityEngine.Transform transformPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(
                    resourcePath,
                    card.Marcher.Animation);

                // Right-team units switch to the alternate animation prefab whenever the card
                // defines one, and keep the standard prefab otherwise.
                if (team == TeamChoice.RightTeam && card.Marcher.AnimationAlternate != IroncladWar_GlobalConfig.ResourceKey.None)
                {
                    transformPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(
                        resourcePath,
                        card.Marcher.AnimationAlternate);
                }

                var go = Impeller.Utility.Spawn(IW_GameConstants._marcherPoolName, transformPrefab, IW_Creator.Instance().BattlefieldWidget.BackgroundTrans);
                entity.Marcher = go.GetComponent<IroncladWar_Marcher>();
                // When the spawned object has no marcher component, an error is logged and the
                // method returns before Init.
                if (entity.Marcher == null)
                {
                    UnityEngine.Debug.LogError("Marcher 丢失");
                    return;
                }

                entity.Marcher.Init(
                    this,
                    population,
                    entity,
                    message.UnitCard,
                    team,
                    blockPlayerControlChanges,
                    preventAnimation,
                    playAlternateAnimation,
                    swappedSprite,
                    location);
            }
            // Population changes made while handling the message, including the new entity, are
            // committed here as one step.
            population.CommitChanges();
        }
        public void Handle_DescribeUnits(IW_BattleClientMessage.DescribeUnits message)
        {
            foreach (var pair in message.EntityInformation)
            {
                var maybeEntity = population.GetEntityByRemoteID(pair.Key);
                Impeller.Verify.Expect(maybeEntity.HasValue, "entity not found: " + pair.Key);
                if (maybeEntity.HasValue)
                {
                    var entity = maybeEntity.Value;
                    entity.ApplyUnitDescription(pair.Value);
                    // The old square is cleared before the new one is set. If the unit has not
                    // moved, the final write then puts it back; the reverse order would leave that
                    // square empty.
                    var maybeOldLocation = GetPositionOfEntity(entity);
                    if (maybeOldLocation.HasValue)
                    {
                        grid[maybeOldLocation.Value].Item = Impeller.Maybe.Nothing;
                    }
                    grid[pair.Value.Position].Item = entity;
                }
            }
        }
        private IW_BattleClientMessage.RemoveUnit _removeUnitMsg = null;
        public void Handle_RemoveUnit()
        {
            Handle_RemoveUnit(_removeUnitMsg);
            _removeUnitMsg = null;
        }
        public void Handle_RemoveUnit(IW_BattleClientMessage.RemoveUnit message)
        {
            var maybeEntity = population.GetEntityByRemoteID(message.RemoteID);
            Impeller.Verify.Expect(maybeEntity.HasValue, "entity not found: " + message.RemoteID);
            if (maybeEntity.HasValue)
            {
                var entity = maybeEntity.Value;
                // The entity leaves the population first. Its grid position is still found
                // afterwards, because GetPositionOfEntity scans the grid and not the population.
                population.Remove(entity);
                var maybeLocation = GetPositionOfEntity(entity);
                Impeller.Verify.Expect(maybeLocation.HasValue, "entity not found on grid: " + message.RemoteID);
                if (maybeLocation.HasValue)
                {
                    var card = grid[maybeLocation.Value].Item.Value.Marcher.PrimaryCard;
                    var marcher = grid[maybeLocation.Value].Item.Value.Marcher;
                    // The marcher's Despawn is called only when its card has a death animation and
                    // it is not walking off screen. The square is emptied in every case.
                    if (card.Marcher.DeathAnimation != IroncladWar_GlobalConfig.ResourceKey.None && !marcher.WalkOffScreen)
                    {
                        marcher.Despawn();
                    }

                    grid[maybeLocation.Value].Item = Impeller.Maybe.Nothing;
                }
            }
        }
        public void Handle_DescribeTrap(IW_BattleClientMessage.DescribeTrap message)
        {
            // Positions outside the grid are ignored. Setting TrapState writes straight into the
            // square's trap animation manager.
            if (grid.ContainsIndex(message.Position))
            {
                grid[message.Position].TrapState = message.Trap;
            }
        }
        public void Handle_PlayTrapAnimation(IW_BattleClientMessage.PlayTrapAnimation message)
        {
            if (grid.ContainsIndex(message.Position))
            {
                // Squares without a trap are skipped. Otherwise the trap type queues its trigger
                // animations on that square's own manager.
                if (grid[message.Position].TrapState.HasValue)
                {
                    grid[message.Position].TrapState.Value.Type.EnqueueTriggerAnimations(grid[message.Position].TrapAnimationManager);
                }
            }
        }
        public void Handle_AddUnitPreview(IW_BattleClientMessage.AddUnitPreview message)
        {
            var previewInfo = message.pendingDeployPreview;

            var location = previewInfo.Location;
            var unitCard = previewInfo.Card;
            var team = previewInfo.Team;
            bool swappedSprite = previewInfo.SwappedStorySprite;


            // The swapped story sprite changes which animation prefab is looked up. The prefab is
            // used only for its scale and name, while the visible object comes from the card's
            // idle frame.
            var resourceKey = swappedSprite ? unitCard.Marcher.AnimationSwappedStorySprite : unitCard.Marcher.Animation;
            var resourcePath = IW_Creator.Instance().GlobalConfig.GetResourcePath(unitCard.Suit);
            var transformPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(
                resourcePath,
                resourceKey);

            var scale = transformPrefab.localScale;
            // Negating x mirrors the preview for any team other than the left team.
            scale.x *= team == TeamChoice.LeftTeam ? 1 : -1;

            var idleInstanceTransform = unitCard.GetIdleFrame(buildAlternate: false, swappedStorySprite: swappedSprite, primaryEquipment: Impeller.Maybe.Nothing, secondaryEquipment: Impeller.Maybe.Nothing,
                scale: 1.0f, useNGUI: false);
            idleInstanceTransform.gameObject.name = transformPrefab.gameObject.name + "_preview";
            // Parenting under MarcherPreviewsPivot ties the preview's lifetime to that pivot,
            // which is cleared when the React phase begins. This method does not touch the varying
            // information's pending deploy previews.
            idleInstanceTransform.parent = IW_Creator.Instance().BattlefieldWidget.MarcherPreviewsPivot;

            IroncladWar_Marcher.CreatePreview(idleInstanceTransform.gameObject, location, scale);
        }
    }
    /// <summary>
    /// One grid cell: an optional unit plus a trap animation manager that also stores the square's
    /// trap state.
    /// </summary>
    public sealed class IW_BattlefieldSquare
    {
        public readonly IW_TrapAnimationManager TrapAnimationManager;

        public Impeller.Maybe<IW_Entity> Item = Impeller.Maybe.Nothing;
        public IW_BattlefieldSquare(Impeller.Index2 location, IW_TrapAnimationManager.ClientOrServer clientOrServer)
        {
            TrapAnimationManager = new IW_TrapAnimationManager(location, clientOrServer);
        }

        /// <summary>
        /// Reads and writes go straight to the animation manager, so the trap state and its
        /// animations cannot drift apart.
        /// </summary>
        public Impeller.Maybe<IW_TrapState> TrapState
        {
            get { return TrapAnimationManager.State; }
            set { TrapAnimationManager.State = value; }
        }
        public bool IsEmpty
        {
            // A square counts as empty only when it has neither a unit nor a trap.
            get { return !Item.HasValue && !TrapState.HasValue; }
        }
    }
    public sealed class IW_BattlefieldSquareAndLocation
    {
        public readonly Impeller.Index2 Location;
        public readonly IW_BattlefieldSquare Square;
        public IW_BattlefieldSquareAndLocation(Impeller.Index2 location, IW_BattlefieldSquare square)
        {
            Location = location;
            Square = square;
        }
    }
    /// <summary>
    /// Targets a whole column. Equality and hashing use only the column index I.
    /// </summary>
    public sealed class IW_BattlefieldTargetColumn : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public int I;

        public IW_BattlefieldTargetColumn(int i) { I = i; }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            return new IW_PackedBattlefieldTarget { Type = PackedBattlefieldTargetType.Column, Location = new Impeller.Index2(I, 0) };
        }
        Impeller.Maybe<Impeller.Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            // Covers the column from row 0 to the last row, GridSquareCount.J - 1. With 5 rows,
            // for example, that is rows 0 through 4.
            return Impeller.Maybe.Just(BattlefieldWidget.GetRegionOfBattlefieldSquares1(new Impeller.Index2(I, 0), new Impeller.Index2(I, IW_GameConstants.GridSquareCount.J - 1)));
        }
        Impeller.Maybe<UnityEngine.Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Impeller.Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetRegionOfBattlefieldSquares(new Impeller.Index2(I, 0), new Impeller.Index2(I, IW_GameConstants.GridSquareCount.J - 1), InWorld));
        }
        public override bool Equals(object obj)
        {
            var o = obj as IW_BattlefieldTargetColumn;
            return !object.ReferenceEquals(o, null) && I == o.I;
        }
        public bool Equals(IW_IBattlefieldTarget other) { return Equals((object)other); }
        public override int GetHashCode()
        {
            return I.GetHashCode();
        }
    }
    /// <summary>
    /// Targets one unit. It offers no selection bounds or rect, and equality compares entity IDs.
    /// </summary>
    public sealed class IW_BattlefieldTargetEntity : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public IW_Entity Entity;

        public IW_BattlefieldTargetEntity(IW_Entity entity) { Entity = entity; }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            // A unit without a remote ID packs as -1. The packed Type is left at its default.
            return new IW_PackedBattlefieldTarget { RemoteID = Entity.RemoteID.Or(-1) };
        }
        Impeller.Maybe<Impeller.Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            return Impeller.Maybe.Nothing;
        }
        Impeller.Maybe<UnityEngine.Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Impeller.Maybe.Nothing;
        }
        public override bool Equals(object obj)
        {
            var o = obj as IW_BattlefieldTargetEntity;
            return !object.ReferenceEquals(o, null) && Entity.ID == o.Entity.ID;
        }
        public bool Equals(IW_IBattlefieldTarget other) { return Equals((object)other); }
        public override int GetHashCode()
        {
            return Entity.GetHashCode();
        }
    }
    /// <summary>
    /// Targets the whole battlefield. All instances are equal and share hash code 0.
    /// </summary>
    public sealed class IW_BattlefieldTargetEverything : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public IW_BattlefieldTargetEverything() { }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            return new IW_PackedBattlefieldTarget { Type = PackedBattlefieldTargetType.Everything };
        }
        Impeller.Maybe<Impeller.Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            // The bounds are the grid's constant bounds, not a region computed from squares.
            return Impeller.Maybe.Just(IW_GameConstants.GridBounds);
        }
        Impeller.Maybe<UnityEngine.Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Impeller.Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetGridRect(InWorld));
        }
        public override bool Equals(object obj)
        {
            var o = obj as IW_BattlefieldTargetEverything;
            return !object.ReferenceEquals(o, null);
        }
        public bool Equals(IW_IBattlefieldTarget other) { return Equals((object)other); }
        public override int GetHashCode()
        {
            return 0;
        }
    }
    /// <summary>
    /// Targets a whole row. Equality and hashing use only the row index J.
    /// </summary>
    public sealed class IW_BattlefieldTargetRow : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public int J;

        public IW_BattlefieldTargetRow(int j) { J = j; }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            // Mirrors the column packing: only J is meaningful, and the column part of the
            // location is 0.
            return new IW_PackedBattlefieldTarget { Type = PackedBattlefieldTargetType.Row, Location = new Impeller.Index2(0, J) };
        }
        Impeller.Maybe<Impeller.Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            return Impeller.Maybe.Just(BattlefieldWidget.GetRegionOfBattlefieldSquares1(new Impeller.Index2(0, J), new Impeller.Index2(IW_GameConstants.GridSquareCount.I - 1, J)));
        }
        Impeller.Maybe<UnityEngine.Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Impeller.Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetRegionOfBattlefieldSquares(new Impeller.Index2(0, J), new Impeller.Index2(IW_GameConstants.GridSquareCount.I - 1, J), InWorld));
        }
        /// <summary>
        /// Requires J to be inside the player's spawn row range and returns the square in the spawn
        /// column on that row. For example, with spawn column 0 and J = 3, it returns (0, 3).
        /// </summary>
        public Impeller.Index2 GetDeployLocation(IW_IPlayerQueries player)
        {
            Impeller.Verify.Require(player.SpawnArea.Y.Contains(J), "row not valid for player spawn area");
            return new Impeller.Index2(player.SpawnArea.X, J);
        }
        public override bool Equals(object obj)
        {
            var o = obj as IW_BattlefieldTargetRow;
            return !object.ReferenceEquals(o, null) && J == o.J;
        }
        public bool Equals(IW_IBattlefieldTarget other) { return Equals((object)other); }
        public override int GetHashCode()
        {
            return J.GetHashCode();
        }
    }
}
