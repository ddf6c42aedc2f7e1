using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_Battlefield : IW_IBattlefieldCardCommands, IW_IBattlefieldMiniQueries, IBattlefieldQueries
    {
        // Returns the mission being played in this battle.
        public IW_MissionType Mission { get; private set; }

        // Returns the game mode in which the mission is being played.
        public GameMode GameMode { get; private set; }

        // Returns whether the battlefield is currently paused.
        public bool Paused { get; set; }
        
        // Returns whether the initial state of the game has been set up, e.g. deploying starting units.
        public bool SetupComplete { get; private set; }

        // Returns whether gameplay has begun--and the process of creating players, deploying units, etc., is complete.
        public bool Started { get; private set; }
        
        public bool CanPlayDmitry { get; private set; }

        // Whether the Warehouse Sentry has maneuvered this turn and needs to prevent trap activation squares opening
        public bool ManeuveredWarehouseSentryThisTurn { get; set; }

        // counts the number of moves since the last time a unit spawned at elevator
        public int ElevatorSpawnCounter { get; set; } = 0;

        // Returns the index of the stage currently being played.  The first stage has index 0.
        public int CurrentStage { get; private set; }

        // Returns whether players may currently change their decks between stages.
        public bool AcceptingDeckChanges { get; private set; }

        // Contains the time between when a grid square becomes empty and when it can be deployed on again.
        public static readonly float SecondsForMovePhase = 0.75f;

        // Similar to above, but for cards that do something to their location in a "different gear" compared to a regular unit moving.
        public static readonly float SecondsPerSquareForSpecialMove = 0.25f;

        // Contains the time between when a unit moves and the next unit begins to move when multiple units are moving on one turn.
        public static readonly float SecondsBetweenMoves = 0.070f;

        // Contains the default length of the React Phase.
        public static readonly float SecondsForReactPhaseDefault = 5f;

        // Contains the length of the React Phase when more than one human players are playing.
        public static readonly float SecondsForReactPhaseCoOp = 6f;

        // Contains the length of the React Phase in puzzle modes.
        public static readonly float SecondsForReactPhasePuzzle = 3f;

        // Contains the amount of time elapsed, at the end of the attack phase, to allow animations of units exploding, etc., to finish.
        public static readonly float SecondsAtEndOfReactPhase = 0.1f;

        // Contains the amount of time that elapses when one unit attacks.
        public static readonly float SecondsPerAttack = 0.9f;

        // Contains the amount of time that elapses when one unit attacks and has the QuicklyStackAttackAnimations weapon stat.
        public static readonly float SecondsPerAttackStackedQuickly = 0.5f;

        public static readonly float DefaultDelayBetweenAttackAndHit = 0.5f;

        // Contains the amount of time that elapses when one unit dies.
        public static readonly float SecondsBetweenKills = 0.25f;

        // Contains the amount of time of delay before a "unit died" animation.
        public static readonly float LengthOfDeathAnimation = 0.75f;

        // Contains the amount of time that should be allotted to a certain non-damaging animation.
        public static readonly float SecondsForStatusAnimation = 0.75f;

        // Contains the amount of time that elapses between damage and splash damage for a unit.
        public static readonly float SecondsBetweenHitAndSplash = 0.35f;

        // Contains the amount of time that elapses between each unit of a stack of splash damage being inflicted
        public static readonly float SecondsBetweenSplashHits = 0.06f;

        public static readonly float SecondsBetweenStaggeredHits = 0.125f;

        // Contains the delay before a tutorial failure is reported, so that pending unit placements can settle first.
        public static readonly float SecondsToWaitBeforeReportingTutorialFailure = 0.5f;

        /// The amount of time that passes from the end of an intermediate stage to the start of the next stage, during which deck change dialogs are up.
        public static readonly float SecondsBeforeStageTransition = 1.5f;

        /// The amount of time that passes from the beginning of an intermediate stage to the start of the next stage, during which deck change dialogs are up.
        public static readonly float SecondsBeforeNextStageStarts = 8f;

        /// The amount of time that passes from the beginning of an intermediate stage to the start of the next stage, during which deck change dialogs are up, when not in a gauntlet.
        public static readonly float SecondsBeforeNextStageStartsNonGauntlet = 2.5f;

        /// The amount of time that passes before the deck selection dialog pops up for players.
        public static readonly float SecondsToPadDeckSelectionIn = 2f;

        /// The amount of time before the next stage starts at which the deck selection dialog is hidden again.
        public static readonly float SecondsToPadDeckSelectionOut = 1f;

        // Returns whether we are currently inside the React phase.
        public bool InReactPhase { get; private set; }

        // Contains the number of times per turn that Action Points are updated from the beginning of the react phase to the end.
        private static readonly int ActionPointUpdatesPerTurn = 10;

        private readonly Maybe<IW_StoryType> storyToShowBeforeMission;
        private readonly Maybe<IW_StoryType> storyToShowAfterMission;

        private RandomGenerator randomGenerator;
        private IW_Population things;
        private Grid<IW_BattlefieldSquare> grid;
        private Dictionary<int, IW_Player> players;
        private Dictionary<TeamChoice, int> teamVictoryPoints;
        private Dictionary<TeamChoice, int> teamShootoutPoints;
        private IW_InstantTimeline<IW_BattlefieldEvent> timeline;
        private Queue<IW_PendingBattlefieldAction> pendingActions;
        private List<IW_PendingDeployPreview> pendingDeployPreviews;
        private int turnNumber;
        private HashSet<IW_Entity> unitsKilledThisTurn;
        private bool inReactPhaseOrEndOfReactPhase;
        private IW_BattleChannelHandler channelHandler;
        private IW_FixedGameInformation fixedGameInformation;
        public bool VaryingInformationChanged;
        private HashSet<IW_Entity> changedUnits;
        private bool doNotDetectTutorialFailureAgain;
        private int statTrackerActionPoints = 0; // how many times have players gained action points
        private Maybe<int> dmitryJetAttackLane;
        private bool bountyUnitKilled;
        private HashSet<TeamChoice> teamsThatLostBecauseUnitWasKilled;

        // Contains a list of all units that have walked off the board for the sake of checking mission objectives, and which were not toppled or hacked.
        public List<IW_CardType> UnitsWalkedOffBattlefield = new List<IW_CardType>();
        private Queue<IW_Entity> pendingAttackers = new Queue<IW_Entity>();

        public IW_Battlefield(IW_BattleChannelHandler channelHandler, IW_MissionType missionType, GameMode gameMode, List<IW_LobbyClientInfo> clientInfo)
        {
            UnusedMethod();

            this.storyToShowBeforeMission = Maybe.Nothing;
            this.storyToShowAfterMission = Maybe.Nothing;
            this.randomGenerator = new RandomGenerator();
            this.things = new IW_Population("Battlefield Population");
            this.players = new Dictionary<int, IW_Player>();
            this.teamVictoryPoints = new Dictionary<TeamChoice, int>();
            this.teamShootoutPoints = new Dictionary<TeamChoice, int>();
            this.timeline = new IW_InstantTimeline<IW_BattlefieldEvent>();
            this.pendingActions = new Queue<IW_PendingBattlefieldAction>();
            this.pendingDeployPreviews = new List<IW_PendingDeployPreview>();
            this.unitsKilledThisTurn = new HashSet<IW_Entity>();
            this.channelHandler = channelHandler;
            this.changedUnits = new HashSet<IW_Entity>();
            this.dmitryJetAttackLane = Maybe.Nothing;
            this.teamsThatLostBecauseUnitWasKilled = new HashSet<TeamChoice>();

            this.SetupComplete = false;
            this.Started = false;
            this.Mission = missionType;
            this.GameMode = gameMode;

            this.grid = new Grid<IW_BattlefieldSquare>(IW_GameConstants.GridSquareCount);
            this.grid.Fill(i => new IW_BattlefieldSquare(i, IW_TrapAnimationManager.ClientOrServer.Server));

            ResetVictoryPointCounts();
            IW_MissionType.GameplaySettings missionSettings = missionType.GetSettings(gameMode);

            Dictionary<int, IW_FixedPlayerInformation> playerInformation = new Dictionary<int, IW_FixedPlayerInformation>();
            foreach (IW_LobbyClientInfo client in clientInfo)
            {
                IW_FixedPlayerInformation fixedPlayerInfo = new IW_FixedPlayerInformation
                {
                    Team = Verify.RequireValue(client.Team, "all clients in a game must have chosen a team"),
                    SteamID = client.SteamID.Or(SteamID.Invalid).ID,
                    IsArtificialPlayer = client.IsArtificialPlayer,
                    IsHost = client.IsHost,
                };
                playerInformation[client.ID] = fixedPlayerInfo;
                players[client.ID] = new IW_Player(this, client.ID, missionSettings.StartingAP, fixedPlayerInfo, client.ArtificialPlayerConfiguration);
            }

            long multiplayerPlayers = players.Values.Where(player => player.Team != Mission.OpponentTeam).Count();
            int victoryPointGoal = multiplayerPlayers > 1 ? missionSettings.CoOpVictoryPointGoal.Or(missionSettings.NormalVictoryPointGoal) : missionSettings.NormalVictoryPointGoal;

            if (gameMode == GameMode.Skirmish)
            {
                bool shouldShowStoryBeforeMission = missionType.StoryBeforeMission.HasValue && clientInfo.Any(client => !client.IsArtificialPlayer && !client.StoriesSeen.Contains(missionType.StoryBeforeMission.Value));
                shouldShowStoryBeforeMission = false; // disable STORY 97
                this.storyToShowBeforeMission = shouldShowStoryBeforeMission ? Maybe.Just(missionType.StoryBeforeMission.Value) : Maybe.Nothing;

                bool shouldShowStoryAfterMission = missionType.StoryAfterMission.HasValue && clientInfo.Any(client => !client.IsArtificialPlayer && !client.StoriesSeen.Contains(missionType.StoryAfterMission.Value));
                shouldShowStoryAfterMission = false; // disable STORY 98
                this.storyToShowAfterMission = shouldShowStoryAfterMission ? Maybe.Just(missionType.StoryAfterMission.Value) : Maybe.Nothing;
            }

            this.fixedGameInformation = new IW_FixedGameInformation {
                Mission = this.Mission, 
                PlayerInformation = playerInformation, 
                GameMode = gameMode, 
                CalculatedVictoryPointGoal = victoryPointGoal, 
                MatchID = Global.Platform.CreateRandomID(), 
                StoryToShowBeforeMission = this.storyToShowBeforeMission,
            };
            this.VaryingInformationChanged = true;

            this.CanPlayDmitry = true;
        }

        private void UnusedMethod()
        {
            IW_InstantTimeline<IW_BattlefieldEvent> t1 = new IW_InstantTimeline<IW_BattlefieldEvent>();
            Impeller.PriorityQueue<TimeSpan, IW_BattlefieldEvent> t2 = new Impeller.PriorityQueue<TimeSpan, IW_BattlefieldEvent>();
            Tuple<Index2, IW_BattlefieldSquare> t3 = new Tuple<Index2, IW_BattlefieldSquare>(Index2.Zero, null);
            Grid<IW_BattlefieldSquare> t4 = new Grid<IW_BattlefieldSquare>(Index2.Zero);
            Tuple<Index2, IW_BattlefieldSquare> t5 = Tuple.Create<Index2, IW_BattlefieldSquare>(Index2.Zero, null);
        }

        // Allows the player to place units directly onto the battlefield.
        bool IW_IBattlefieldCardCommands.MoveMarcher(IW_Entity thing, Index2 movement, bool allowPushing, MoveFlags moveFlags)
        {
            return MoveMarcher(this, this, thing, movement, allowPushing, moveFlags);
        }

		#region Queries

        // Returns the settings for the mission that is being played.
        public IW_MissionType.GameplaySettings GameplaySettings
        {
            get { return this.Mission.GetSettings(this.fixedGameInformation.GameMode); }
        }
        public ReadOnlyDictionary<int, IW_Player> Players
        {
            get { return new ReadOnlyDictionary<int, IW_Player>(this.players); }
        }

        public IEnumerable<IW_MarcherAndLocation> Things
        {
            get
            {
                foreach (var pair in grid.Items)
                {
                    IW_BattlefieldSquare square = pair.Item2;
                    if (square.Item.HasValue)
                    {
                        yield return new IW_MarcherAndLocation(pair.Item1, square.Item.Value);
                    }
                }
            }
        }

        public IEnumerable<IW_BattlefieldSquareAndLocation> Squares {
            get { return grid.Items.Select(pair => new IW_BattlefieldSquareAndLocation(pair.Item1, pair.Item2)); }
        }

		// Returns the current turn number. The first turn has number 1.
		public int TurnNumber { get { return turnNumber; } }

        // Returns whether enough turns have passed for reinforcements to arrive.
        public bool ReinforcementsAvailable
        {
            get
            {
                IW_MissionType.GameplaySettings missionSettings = this.Mission.GetSettings(this.GameMode);
                return missionSettings.TurnsBeforeReinforcements.HasValue && this.turnNumber > missionSettings.TurnsBeforeReinforcements.Value.Item1;
            }
        }

        // Returns the number of flags on the battlefield.
        public int NumberOfFlags
        {
            get { return Squares.Count(x => x.Square.TrapState.HasValue && x.Square.TrapState.Value.Type == IW_TrapTypes.Flag); }
        }

		// Returns the number of victory points each team has earned so far.
        public ReadOnlyDictionary<TeamChoice, int> TeamVictoryPoints { get { return new ReadOnlyDictionary<TeamChoice, int>(teamVictoryPoints); } }

        // Returns the interface with which to create, deploy, and remove new cards, traps, and markers.
        public IW_Population Population { get { return things; } }

		// Returns a pseudorandom number generator for use in cases where Random might be accessed.
        public RandomGenerator RandomGenerator { get { return randomGenerator; } }

		// Returns the amount of time within each React Phase.
		public float SecondsForReactPhase {
			get
			{
				if (this.Mission.Tutorial.HasValue && this.GameMode == GameMode.Skirmish) {
					return this.Mission.Tutorial.Value.SecondsForReactPhase;
				}

                if (this.GameMode == GameMode.Puzzle)
                {
                    return SecondsForReactPhasePuzzle;
                }

                if (this.Players.Values.Any(player => player.HasTeammate))
                {
                    return SecondsForReactPhaseCoOp;
                }

                return SecondsForReactPhaseDefault;
            }
        }

        public Maybe<IW_MissionType.GameplaySettings.AdditionalStageSettings> CurrentStageData
        {
            get
            {
                IW_MissionType.GameplaySettings missionSettings = this.Mission.GetSettings(this.GameMode);
                if (this.CurrentStage == 0)
                {
                    return Maybe.Nothing;
                }
                else if (this.CurrentStage - 1 < missionSettings.AdditionalStages.Length)
                {
                    return missionSettings.AdditionalStages[this.CurrentStage - 1];
                }

                return Maybe.Nothing;
            }
        }

#endregion

		#region Simulation Advancement Functions
        
        // Advances the battlefield by the given amount of time.
        public void Update(float seconds)
        {
            // Population changes are committed even while paused, so creations and removals never
            // stay pending across a pause.
            things.CommitChanges();
            if(this.Paused) {
                return;
            }

			// The first thing that happens is the timeline is advanced through its events.
            // In each frame, each event that occurs at or before this time occurs.
            // Custom events are used by the simulation itself to mark off stages in the turn cycle, or to produce animations when absolutely necessary.
            List<Tuple<Index2, IW_CardType, IW_Player>> unitsToSpawn = new List<Tuple<Index2, IW_CardType, IW_Player>>();
            List<TrapToSpawn> trapsToSpawn = new List<TrapToSpawn>();

			// Events are handled in timeline order. Each event runs only the handler that matches
			// its type.
			foreach (IW_BattlefieldEvent current in timeline.Advance(seconds))
			{
			    current.SwitchOnType<IW_CustomEvent>(BattlefieldEvent_Custom);
			    current.SwitchOnType<IW_MoveEvent>(BattlefieldEvent_Move);
			    current.SwitchOnType<IW_AttackEvent>(BattlefieldEvent_Attack);
			    current.SwitchOnType<IW_KillEvent>(e => BattlefieldEvent_Kill(unitsToSpawn, trapsToSpawn, e));
			    current.SwitchOnType<IW_AnimationEvent>(BattlefieldEvent_Animation);
			}

            // Death-spawned units are deployed after all events of the frame, so they never take
            // part in the same frame's kill processing. A spawn whose square is occupied or off the
            // grid is skipped, since DeployMarcher throws there.
            foreach (Tuple<Index2, IW_CardType, IW_Player> t in unitsToSpawn)
            {
                if (IsGridLocationEmpty(t.Item1)) {
                    DeployMarcher(t.Item1, CreateMarcher(t.Item2, t.Item3, false), false, true, false);
                }
            }
			
			foreach (TrapToSpawn t in trapsToSpawn) {
				// Traps dropped on death are skipped where a trap already exists, so an existing
				// trap is never overwritten.
				if (IsTrapDeployLocationValid(t.Location)) { // no deploying over things (except uptime)
					DeployTrap(t.Location, t.TrapType, t.TrapType.InitialState, t.Team);
				}
			}

			if (players.Any(x => x.Value.VaryingInformationChanged)) {
				VaryingInformationChanged = true;
			}

			// After all of the timeline events are enqueued
            // The first thing traps can do is *update* once they've been touched by an event, mostly to see if their lifespan has elapsed.  But this only happens during the React Phase.
            if (this.InReactPhase) {
                foreach (Tuple<Index2, IW_BattlefieldSquare> pair in grid.Items) {
                    if (pair.Item2.TrapState.HasValue) {
                        pair.Item2.TrapState.Value.Type.TrapUpdate.Invoke(this, pair.Item1, pair.Item2.TrapState.Value);
                    }
                }
            }
		}

		// Represents a trap that is queued to spawn next frame.
        private sealed class TrapToSpawn {
			public readonly IW_TrapType TrapType;
			public readonly Index2 Location;
			public readonly Maybe<TeamChoice> Team;

			public TrapToSpawn(IW_TrapType trapType, Index2 location, Maybe<TeamChoice> team) {
				this.TrapType = trapType;
				this.Location = location;
				this.Team = team;
			}
		}

		// Processes a simulation event that marks the time at which to do something specific.
		private void BattlefieldEvent_Custom(IW_CustomEvent customEvent)
		{
            customEvent.Action();
		}

		// Processes a simulation event that represents a unit moving.
		private void BattlefieldEvent_Move(IW_MoveEvent moveEvent)
		{
			// Units removed before their scheduled move are skipped.
			if (GetPositionOfEntity(moveEvent.Marcher).HasValue) {
				MoveMarcher(this, this, moveEvent.Marcher, moveEvent.Movement, true, MoveFlags.None);
			}
		}

		// Processes a simulation event that represents a unit attacking.
		private void BattlefieldEvent_Attack(IW_AttackEvent attackEvent)
		{
			// Attack events targeting off-grid squares do nothing. Attacks on empty squares still
			// play the hit animation there.
			if (grid.ContainsIndex(attackEvent.Target)) {
                Maybe<IW_Entity> targetAtAttackTargetLocation = grid[attackEvent.Target].Item;
                if (targetAtAttackTargetLocation.HasValue) {
					DamageMarcher(targetAtAttackTargetLocation.Value, attackEvent.Damage, attackEvent.HitAnimation, attackEvent.BypassArmorAndInvulnerability, attackEvent.InflictingTeam, attackEvent.SetsUnitsOnFire);

                    foreach (IW_AuraType aura in attackEvent.AurasApplied) {
                        targetAtAttackTargetLocation.Value.MarcherAspect.ActivateAura(aura);
                    }

                    // The attacker's displayed reload counter is set only after the hit lands, in
                    // step with the animation.
                    if (attackEvent.ReloadDuration.HasValue && attackEvent.Attacker.HasValue && attackEvent.Attacker.Value.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary)) {
                        attackEvent.Attacker.Value.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed = attackEvent.ReloadDuration.Value;
                    }

                    if (attackEvent.Attacker.HasValue) {
                        TriggerAchievementEvent(AchievementEventType.UnitAttacksOtherUnit, attackEvent.Attacker.Value, targetAtAttackTargetLocation.Value, Maybe.Nothing);
                    }
                    FlagUnitAsChanged(targetAtAttackTargetLocation.Value);
                    // If damage is redirected, the receiving unit is also flagged so its new state
                    // is sent.
                    targetAtAttackTargetLocation.Value.MarcherAspect.MarcherToRedirectDamageTo.Act(x => FlagUnitAsChanged(x));

                    if (attackEvent.Attacker.HasValue)
                    {
                        FlagUnitAsChanged(attackEvent.Attacker.Value);
                    }
                }
                else {
                    PlayAnimation(attackEvent.Target, attackEvent.HitAnimation);
                }
			}
		}

		// Processes a simulation event whereby a unit dies.
        private void BattlefieldEvent_Kill(List<Tuple<Index2, IW_CardType, IW_Player>> unitsToSpawn, List<TrapToSpawn> trapsToSpawn, IW_KillEvent killEvent) {
            // Death spawns new units in some cases.
            foreach (KeyValuePair<Direction, IW_CardType> offsetAndMarcher in killEvent.LostUnit.MarcherAspect.MarcherStats.Marcher.DeployOnDeath) {
                Maybe<IW_Player> player = players.Get(killEvent.LostUnit.OwnerPlayerID);
                Maybe<Index2> position = GetPositionOfEntity(killEvent.LostUnit);
                if (player.HasValue && position.HasValue) {
                    Index2 offset = offsetAndMarcher.Key.ToIndex2();
                    // DeployOnDeath offsets are written for the left team and mirrored
                    // horizontally for the right team. An East offset of (1, 0) becomes (−1, 0).
                    if (killEvent.LostUnit.MarcherAspect.Team == TeamChoice.RightTeam) {
                        offset = new Index2(-offset.I, offset.J);
                    }
                    unitsToSpawn.Add(new Tuple<Index2, IW_CardType, IW_Player>(position.Value + offset, offsetAndMarcher.Value, player.Value));
                }
            }

			// Death may spawn a hazard.
			Maybe<IW_TrapType> trapToSpawn = killEvent.LostUnit.MarcherAspect.MarcherStats.Marcher.TrapToDropWhenDestroyed;
			if (trapToSpawn.HasValue) {
				Maybe<Index2> position = GetPositionOfEntity(killEvent.LostUnit);
				if (position.HasValue) {
					trapsToSpawn.Add(new TrapToSpawn(trapToSpawn.Value, position.Value, killEvent.LostUnit.MarcherAspect.Team));
				}
			}

			// Death of a Plantation Building causes accessibility things to happen.
			if (killEvent.LostUnit.MarcherAspect.MarcherStats == IW_CardTypes.PlantationBuilding) {
                // Assumes units occupy (8,0), (8,1) and (8,2) when this building dies. Value
                // throws if any square is empty.
                RemoveMarcherFromGrid(GetSquare(new Index2(8, 0)).Value.Item.Value, Maybe.Nothing);
                RemoveMarcherFromGrid(GetSquare(new Index2(8, 1)).Value.Item.Value, Maybe.Nothing);
                RemoveMarcherFromGrid(GetSquare(new Index2(8, 2)).Value.Item.Value, Maybe.Nothing);
				RemoveTrap(new Index2(7, 1));
				RemoveTrap(new Index2(7, 2));
				// Blockers are queued, not placed now, and are skipped later on squares that
				// already hold a trap.
				trapsToSpawn.Add(new TrapToSpawn(IW_TrapTypes.InvisibleBlocker, new Index2(8, 0), Maybe.Nothing));
				trapsToSpawn.Add(new TrapToSpawn(IW_TrapTypes.InvisibleBlocker, new Index2(8, 1), Maybe.Nothing));
				trapsToSpawn.Add(new TrapToSpawn(IW_TrapTypes.InvisibleBlocker, new Index2(8, 2), Maybe.Nothing));
				trapsToSpawn.Add(new TrapToSpawn(IW_TrapTypes.InvisibleBlocker, new Index2(8, 3), Maybe.Nothing));
			}

            IW_MissionType.GameplaySettings missionSettings = this.Mission.GetSettings(this.GameMode);
            if (missionSettings.UnitToKillForTeamToWin.HasValue && missionSettings.UnitToKillForTeamToWin.Value.Item1 == killEvent.LostUnit.MarcherAspect.MarcherStats)
            {
                bountyUnitKilled = true;
            }

			// Some missions, e.g. Operation: Incursion, are won or lost irrespective of the victory point count when a particular unit dies.
			if (killEvent.LostUnit.MarcherAspect.MarcherStats.Marcher.LoseMatchUponDeath) {
				teamsThatLostBecauseUnitWasKilled.Add(killEvent.LostUnit.MarcherAspect.Team);
			}

            // Bonus victory points may be granted when an enemy dies.
            if (killEvent.LostUnit.MarcherAspect.MarcherStats.Marcher.BountyVP > 0)
            {
                // Bounty points go to the team opposite the one that lost the unit.
                AwardVictoryPoints(killEvent.LostUnit.MarcherAspect.Team.Opposite(), killEvent.LostUnit.MarcherAspect.MarcherStats.Marcher.BountyVP, Maybe.Nothing, null, IW_Creator.Instance().GlobalConfig.VictoryExplosionDelay);
            }

            IncrementShootoutPointsForUnit(killEvent.LostUnit);
            TriggerAchievementEvent(AchievementEventType.UnitKilled, killEvent.LostUnit, Maybe.Nothing, Maybe.Nothing);

            // The grid is cleared last, because the spawn and trap steps above need the unit's
            // position.
            RemoveMarcherFromGrid(killEvent.LostUnit, killEvent.Animation);
		}

        public void IncrementShootoutPointsForUnit(IW_Entity entity)
        {
            TeamChoice opponent = entity.MarcherAspect.Team.Opposite();
            // Shootout points go to the opposing team. The key exists because
            // ResetVictoryPointCounts sets both teams.
            teamShootoutPoints[opponent] += entity.ShootoutValue;
            FlagVaryingInformationAsChanged();
        }

		// Processes a simulation event that represents unit-based animation.
		private void BattlefieldEvent_Animation(IW_AnimationEvent animationEvent)
		{
			PlayAnimation(animationEvent.Target, animationEvent.Animation);
		}
		
		// Returns whether one team has no victory points and one team has enough victory points to win.
		// Because multiplayer games have a higher threshold before a victory is declared, it is possible that one player could
		// win while another player is waiting at a simulation within the MoveCardsAround portion.
        // Returns true if someone won, and false otherwise.
		private bool DetectVictory()
		{
			// Returns early before the game starts and after the match ends, so stage and end
			// handling run at most once per result.
			if(!this.Started || this.channelHandler.MatchHasEnded) {
				return false;
			}

            // whether a victory was detected is derived from the number of victory points held by each team being at least the goal.

			IW_MissionType.GameplaySettings missionSettings = this.Mission.GetSettings(this.GameMode);
			// compute left player information
            int leftPlayerControlPoints = this.Players.Values.Where(player => player.Team == TeamChoice.LeftTeam).Select(player => player.AvailableActionPoints).Sum();
			int rightPlayerControlPoints = this.Players.Values.Where(player => player.Team == TeamChoice.RightTeam).Select(player => player.AvailableActionPoints).Sum();

			// calculate the target: this is some number of victory points. Sometimes this number varies between game modes or number of people on team.
			int victoryPointGoal = fixedGameInformation.CalculatedVictoryPointGoal;

			// Team may not win with victory point count depending on the mission's settings
			bool leftCanWinWithVP = missionSettings.CanTeamWinWithVictoryPoints(TeamChoice.LeftTeam);
			bool rightCanWinWithVP = missionSettings.CanTeamWinWithVictoryPoints(TeamChoice.RightTeam);

            // Team may or may not win with plantation count
            IW_CardType[] targets = new[] { IW_CardTypes.PlantationBuilding, IW_CardTypes.EntrenchedShell, IW_CardTypes.PlantationTreeA, IW_CardTypes.PlantationTreeB, IW_CardTypes.PlantationTreeC };
            // Counts occupied squares holding any of the plantation-type units, not their health.
            // Plantation victory requires all of them gone.
            int plantationTotalHealth = Squares.Count(x => x.Square.Item.ApplyOrDefault(false, y => targets.Contains(y.MarcherAspect.MarcherStats)));

            bool rightWins = 
                (teamVictoryPoints[TeamChoice.RightTeam] >= victoryPointGoal && rightCanWinWithVP) ||
                (missionSettings.ActionPointGoal.HasValue && rightPlayerControlPoints >= missionSettings.ActionPointGoal.Value) ||
                (missionSettings.ShootoutGoal.HasValue && teamShootoutPoints[TeamChoice.RightTeam] >= missionSettings.ShootoutGoal.Value) ||
                (missionSettings.TurnsBeforeTeamWins.HasValue && missionSettings.TurnsBeforeTeamWins.Value.Item2 == TeamChoice.RightTeam && turnNumber > missionSettings.TurnsBeforeTeamWins.Value.Item1) ||
                (missionSettings.TurnsBeforeStalemate.HasValue && turnNumber > missionSettings.TurnsBeforeStalemate.Value) || 
                (missionSettings.UnitToKillForTeamToWin.HasValue && missionSettings.UnitToKillForTeamToWin.Value.Item2 == TeamChoice.RightTeam && bountyUnitKilled) ||
                (missionSettings.ArbitraryVictoryCondition.HasValue && missionSettings.ArbitraryVictoryCondition.Value.Item1 == TeamChoice.RightTeam && missionSettings.ArbitraryVictoryCondition.Value.Item3(this)) ||
                (missionSettings.AllowPlantationVictory.ValueEquals(TeamChoice.RightTeam) && plantationTotalHealth == 0) ||
				teamsThatLostBecauseUnitWasKilled.Contains(TeamChoice.LeftTeam);

            bool leftWins =
                (teamVictoryPoints[TeamChoice.LeftTeam] >= victoryPointGoal && leftCanWinWithVP) ||
                (missionSettings.ActionPointGoal.HasValue && leftPlayerControlPoints >= missionSettings.ActionPointGoal.Value) ||
                (missionSettings.ShootoutGoal.HasValue && teamShootoutPoints[TeamChoice.LeftTeam] >= missionSettings.ShootoutGoal.Value) ||
                (missionSettings.TurnsBeforeTeamWins.HasValue && missionSettings.TurnsBeforeTeamWins.Value.Item2 == TeamChoice.LeftTeam && turnNumber > missionSettings.TurnsBeforeTeamWins.Value.Item1) ||
                (missionSettings.TurnsBeforeStalemate.HasValue && turnNumber > missionSettings.TurnsBeforeStalemate.Value) ||
                (missionSettings.UnitToKillForTeamToWin.HasValue && missionSettings.UnitToKillForTeamToWin.Value.Item2 == TeamChoice.LeftTeam && bountyUnitKilled) ||
                (missionSettings.ArbitraryVictoryCondition.HasValue && missionSettings.ArbitraryVictoryCondition.Value.Item1 == TeamChoice.LeftTeam && missionSettings.ArbitraryVictoryCondition.Value.Item3(this)) ||
                (missionSettings.AllowPlantationVictory.ValueEquals(TeamChoice.LeftTeam) && plantationTotalHealth == 0) ||
                teamsThatLostBecauseUnitWasKilled.Contains(TeamChoice.RightTeam);

            // Puzzle failure is checked only when nobody else has won. It awards the win to
            // OpponentTeam.
            if (this.GameMode == GameMode.Puzzle && !rightWins && !leftWins)
            {
                IW_MissionType.PuzzleGameplaySettings puzzleSettings = Verify.RequireValue(this.Mission.PuzzleSettings, "if a mission is being played in Puzzle mode, it must have PuzzleSettings");
                if (puzzleSettings.DetectFailure(this))
                {
                    if (this.Mission.OpponentTeam == TeamChoice.LeftTeam)
                    {
                        leftWins = true;
                    }
                    else
                    {
                        rightWins = true;
                    }
                }
            }

			if (IW_GameConstants.IsDebugBuild && IW_GameGlobal.IsF10Down) {
				leftWins = true;
			}

            // No result is declared until every player has joined, even if a condition is already
            // met.
            if (!channelHandler.AllPlayersJoined || (!leftWins && !rightWins)) { 
				return false; 
			}

			// sides are intended to be symmetrical; in some cases, like missions with autoLose conditions (e.g. Operation: Incursion)
            // players are actually playing versus someone other than the "opponent" team.
            Maybe<TeamChoice> winningSide = Maybe.Nothing;
            // If both sides win, winningSide stays empty, which is reported as a draw.
            if (rightWins && !leftWins)
            {
                winningSide = TeamChoice.RightTeam;
            }
            else if (leftWins && !rightWins)
            {
                winningSide = TeamChoice.LeftTeam;
            }

            // While stages remain and the side opposing OpponentTeam has won, the battle advances
            // to the next stage instead of ending.
            if (this.CurrentStage < this.GameplaySettings.AdditionalStages.Length && winningSide.ValueEquals(this.Mission.OpponentTeam.Opposite()))
            {
                // End of an intermediate stage of a multi-stage battle. Proceed to the next stage.
                InReactPhase = false;
                // All pending turn events, queued cards, previews and hands are discarded, so
                // nothing from the finished stage runs during the transition.
                timeline.Clear();
                Utility.ForEach(Players.Values, x =>
                {
                    x.DiscardEntireHand();
                    channelHandler.Send_DescribeHand(x);
                });
                pendingActions.Clear();
                pendingDeployPreviews.Clear();
                FlagVaryingInformationAsChanged();

                // Transition timeline for a gauntlet mission: units reset at 1.5 s, the deck
                // dialog opens at 3.5 s, closes and decks reset at 1.5 + 8 − 1 = 8.5 s, and the
                // next turn starts at 9.5 s.
                timeline.AddEvent(SecondsBeforeStageTransition, new IW_CustomEvent("begin stage transition", () =>
                {
                    // The stage's settings are read before CurrentStage is incremented, so index k
                    // of AdditionalStages configures stage k + 1.
                    IW_MissionType.GameplaySettings.AdditionalStageSettings stageSettings = missionSettings.AdditionalStages[this.CurrentStage];

                    // for tracking achievements
                    CurrentStage++;
                    // CurrentStage has already been incremented, so a value of 1 means the second
                    // stage has been reached.
                    if (CurrentStage == 1)
                    {
                        // track reaching stage 2
                        TriggerAchievementEvent(AchievementEventType.ReachStage2, Maybe.Nothing, Maybe.Nothing, Maybe.Nothing);
                    }
                    else if (CurrentStage == 3)
                    {
                        // track reaching stage 4
                        TriggerAchievementEvent(AchievementEventType.ReachStage4, Maybe.Nothing, Maybe.Nothing, Maybe.Nothing);
                    }
                    else if (CurrentStage == 5)
                    {
                        // track reaching stage 6
                        TriggerAchievementEvent(AchievementEventType.ReachStage6, Maybe.Nothing, Maybe.Nothing, Maybe.Nothing);
                    }

                    channelHandler.Send_BeginStageTransition();

                    this.RemoveAllUnitsAndTraps();
                    this.DeployStartingUnits(stageSettings.StartingUnits);
                    this.DeployStartingTraps(stageSettings.StartingTraps);

                    missionSettings.OnStageStart(this);

                    // Takes the first player on OpponentTeam. First() throws if that team has no
                    // player.
                    IW_Player humanPlayer = Players.Values.Where(x => x.Team == Mission.OpponentTeam).First();

                    humanPlayer.SetDeck(stageSettings.Deck);
                    // Subtractions are clamped, so a stage penalty never drives the score below
                    // zero.
                    RemoveVictoryPoints(Mission.OpponentTeam, stageSettings.VictoryPointsToSubtract);
                    // The other team's points are wiped completely at every stage start.
                    RemoveVictoryPoints(Mission.OpponentTeam.Opposite(), teamVictoryPoints[Mission.OpponentTeam.Opposite()]);
                    foreach (IW_Player x in Players.Values)
                    {
                        x.ResetAP();
                    }
                }));
                timeline.AddEvent(SecondsBeforeStageTransition + IW_Battlefield.SecondsToPadDeckSelectionIn, new IW_CustomEvent("begin stage transition", () =>
                {
                    AcceptingDeckChanges = true;

                    Utility.ForEach(Players.Values, x =>
                    {
                        channelHandler.Send_ShowDeckSelectionDialog(x);
                    });
                }));

                float phaseLength = Mission.IsGauntletMission ? IW_Battlefield.SecondsBeforeNextStageStarts : IW_Battlefield.SecondsBeforeNextStageStartsNonGauntlet;

                timeline.AddEvent(SecondsBeforeStageTransition + phaseLength - IW_Battlefield.SecondsToPadDeckSelectionOut, new IW_CustomEvent("begin stage transition", () =>
                {
                    AcceptingDeckChanges = false;

                    Utility.ForEach(Players.Values, x =>
                    {
                        channelHandler.Send_HideDeckSelectionDialog(x);
                    });

                    Utility.ForEach(Players.Values, x =>
                    {
                        // Decks are rebuilt after the dialog closes, so a deck chosen during the
                        // window takes effect for the new stage.
                        x.ResetDeck();
                        channelHandler.Send_DescribeHand(x);
                    });
                }));
                timeline.AddEvent(SecondsBeforeStageTransition + phaseLength, new IW_CustomEvent("begin next stage", () =>
                {
                    StartNewTurn();
                }));

                return true;
            }

            // The mission hook runs before EndGame terminates the channel.
            missionSettings.OnMissionEnd(this, winningSide);
            EndGame(winningSide, false);
			return true;
		}

		// Returns whether the player has managed to fail the tutorial (heh.)
		private void DetectFailure() {
			if (!Started) { return; }
			// Failure is reported once. The flag stops later phases from scheduling a second
			// report while the delayed one is pending.
			if (doNotDetectTutorialFailureAgain) { return; }

			if (this.Mission.Tutorial.HasValue) {
				IW_MissionType.TutorialSettings tutorialSettings = this.Mission.Tutorial.Value;
				bool didFail = tutorialSettings.DetectFailure(this);

                if (didFail) {
                    doNotDetectTutorialFailureAgain = true;
					// The report is delayed so pending placements can settle. The battle ends with
					// no winner and shows the failure hint.
					timeline.AddEvent(SecondsToWaitBeforeReportingTutorialFailure, new IW_CustomEvent("report tutorial failure", () => { EndGame(Maybe.Nothing, true); }));
                }
			}
		}

        // Notifies clients that the game is over, and in particular who won.
        // Notifies artificial players to go home.
        private void EndGame(Maybe<TeamChoice> winningTeam, bool showTutorialFailureHint) {
            // Hands are emptied and described before the results are sent, and the channel
            // terminates last.
            foreach (IW_Player player in this.players.Values) {
                player.DiscardEntireHand();
                channelHandler.Send_DescribeHand(player);
            }

			this.SendEndOfGameInformationToPlayers(winningTeam, showTutorialFailureHint);

			channelHandler.Terminate();
        }

		#endregion

        // Returns an interface that allows the given player to issue commands to this battlefield.
        public IW_IPlayerCommands GetCommandInterface(IW_Player player)
        {
            return new PlayerCommands(this, player);
        }

		#region Setup Functions

        // Sets up the initial game tracking for the mission.
        public void SetUpGame()
        {
            Verify.Require(!this.SetupComplete, "initial game state already set up");
            this.SetupComplete = true;

            ResetEverything();
        }

        // Marks the battlefield as having not been set up yet, removes all deployed units, and then sets up victory point counts and starting units.
        public void ResetEverything()
        {
            ResetVictoryPointCounts();
            this.DeployInitialUnitsAndTraps();
        }

		// Locks the setup state of the board and begins the simulation.
        public void StartTurns()
        {
			Verify.Require(SetupComplete, "game has not been set up");
			if (Started) { return; }

			// Shuffle each player's card deck, so cards can be drawn from the top to gain new cards.
			foreach (IW_Player player in players.Values) {
				// AP and decks are reset before the timeline is cleared and the first turn is
				// scheduled.
				player.ResetAP(); // give players AP from the outset; previosuly this had been given from the first react phase
				player.ResetDeck();
                channelHandler.Send_DescribeHand(player);
            }

			// Wipe the timeline of any events that might have occurred between the first update to the battlefield and the beginning of the first turn simulation steps.
			timeline.Clear();

            this.GameplaySettings.OnMissionStart(this);

			// Set the simulation into motion.
			timeline.AddEvent(new IW_CustomEvent("start new turn", StartNewTurn));

            this.Started = true;
        }

		// Informs all players of the new turn number and prepares to start a new turn.
		private void StartNewTurn()
        {
            // Victory is checked before the turn counter advances. Turn-limit conditions compare
            // against the turn just finished.
            if(this.DetectVictory())
            {
                return;
            }

            // Reinforcements are reported on every turn after the threshold, not only the first
            // one.
            this.turnNumber++;
			
			// When enough turns have passed, reinforcements arrive.
            if (ReinforcementsAvailable)
            {
                TriggerAchievementEvent(AchievementEventType.ReinforcementsArrived, Maybe.Nothing, Maybe.Nothing, Maybe.Nothing);
            }

			StartReactPhase();
		}

		#endregion

		#region Turn Phase Start Functions

		// Enters the React Phase and sets up its constituent events.
		private void StartReactPhase() {
			channelHandler.Send_DescribeTurnProgress(turnNumber, BattlefieldTurnPhase.React, 0f, SecondsForReactPhase);

			InReactPhase = true;
			inReactPhaseOrEndOfReactPhase = true;

			// These counts use units killed during the previous turn. unitsKilledThisTurn is
			// cleared right after. Right-team losses credit the left team and the other way round,
			// and four kills also satisfy the two-kill checks.
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.RightTeam && entity.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad) >= 4) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysFourIroncladsInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.LeftTeam);
			}
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.LeftTeam && entity.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad) >= 4) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysFourIroncladsInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.RightTeam);
			}
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.RightTeam && entity.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad) >= 2) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysTwoIroncladsInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.LeftTeam);
			}
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.LeftTeam && entity.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad) >= 2) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysTwoIroncladsInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.RightTeam);
			}
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.RightTeam && entity.MarcherAspect.MarcherStats == IW_CardTypes.EntrenchedShell) >= 2) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysTwoEntrenchedInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.LeftTeam);
			}
			if (unitsKilledThisTurn.Count(entity => entity.MarcherAspect.Team == TeamChoice.LeftTeam && entity.MarcherAspect.MarcherStats == IW_CardTypes.EntrenchedShell) >= 2) {
				TriggerAchievementEvent(AchievementEventType.TeamDestroysTwoEntrenchedInSameTurn, Maybe.Nothing, Maybe.Nothing, TeamChoice.RightTeam);
			}
			unitsKilledThisTurn.Clear();
		
			// Victory is checked after the kill achievements and before any AP, AI or card work of
			// the new phase.
			if (DetectVictory()) {
				return;
			}

			// Allow any artificial players to do whatever before the human player sees anything.
			foreach (IW_Player player in this.players.Values) {
				// ArtificialPlayerBrain is assumed to be present for every non-human player.
				if (!player.IsHuman) {
					player.ArtificialPlayerBrain.Value.ReactPhaseStart(this, player);
				}
			}

            // Every so often, players receive AP progress over the course of the React Phase.
			for (int i = 0; i <= ActionPointUpdatesPerTurn; i++)
			{
                // The first tick only converts progress carried over from the previous turn. It
                // adds nothing new, so a turn grants exactly ten increments.
                bool incrementProgress = i > 0;
                // The last tick only adds progress. Paying out here would land at the very end of
                // the phase, so the point waits for the next turn's first tick.
                bool incrementPoints = i < ActionPointUpdatesPerTurn;

				// Schedules 11 ticks at 0, 1/10, ..., 10/10 of the React Phase. Progress is added
				// on ticks 1 to 10 and converted to whole points on ticks 0 to 9, so progress
				// earned on the last tick is paid out on tick 0 of the next React Phase. For
				// example, with 3 AP per turn each tick adds 0.3, and a point is granted whenever
				// the running progress reaches 1.
				timeline.AddEvent(SecondsForReactPhase * i / ActionPointUpdatesPerTurn, new IW_CustomEvent("increase action points", () =>
				    {
				        foreach (IW_Player player in Players.Values)
				        {
				            if (incrementProgress)
				            {
                                // The per-turn rate is divided evenly across the ten progress
                                // ticks. The rate is recomputed each tick, so capturing or losing
                                // flags mid-phase changes the remaining increments.
                                player.NextActionPointProgress += GetNumberOfActionPointsPerTurnForPlayer(player) / ActionPointUpdatesPerTurn;
				            }

                            if (incrementPoints && player.NextActionPointProgress >= 1)
				            {
				                // Only the whole point is subtracted, so the fractional remainder
				                // carries into later ticks and turns.
				                player.NextActionPointProgress -= 1;
				                player.AddActionPoints(1, true);
				            }
				        }
                    }));
            }

            // Artificial players get several chances to queue cards for playing between the beginning of the React Phase and the end of the react phase.
            // Ordinary card playing will be able to happen between these chances.
            for (int x = 0; x < IW_GameConstants.NumberOfAIThinksPerTurn; x++)
            {
                // AI thinks are spread evenly strictly inside the phase. With N thinks they fall
                // at 1/(N+1), ..., N/(N+1) of the React Phase, never at its start or its end.
                timeline.AddEvent(SecondsForReactPhase * (x + 1) / (IW_GameConstants.NumberOfAIThinksPerTurn + 1), new IW_CustomEvent("artificial player think",
                    () =>
                    {
                        foreach (IW_Player player in Players.Values.Where(player => !player.IsHuman))
                        {
                            player.ArtificialPlayerBrain.Value.Think(true, player.Commands, this, player);
                        }
                    }));
            }

			// remove auras e.g. setting auras from "count down the turn, then deactivate the aura"
			foreach (IW_MarcherAndLocation marcherWithLocation in this.Things.ToArray())
			{
				if (marcherWithLocation.Marcher.MarcherAspect.UpdateAndRemoveAuras(this))
				{
					FlagUnitAsChanged(marcherWithLocation.Marcher);
				}
			}

			// Pending actions need to be activated after the react phase is activated.  This hopefully prevents artificial players from anticipating what cards the human plays.  (An important requirement for scheme-describing cards to be able to be used.)
			while (pendingActions.Count > 0) {
				IW_PendingBattlefieldAction pendingAction = pendingActions.Dequeue();
				this.RunPendingAction(pendingAction);
			}
            // Previews describe only actions still waiting. Every queued action has just run, so
            // the previews are stale.
            pendingDeployPreviews.Clear();

			FlagVaryingInformationAsChanged();
			this.GameplaySettings.OnReactPhaseStart(this);

            // Dmitry's jet sweeps along the lane in which he walked off the battlefield.
            if (dmitryJetAttackLane.HasValue) {
                int jetAttackLane = dmitryJetAttackLane.Value;
                QueueBattlefieldEvent(IW_GameConstants.TimeBeforeDmitryJetHits - 0.2f, new IW_CustomEvent("play Dmitry flyby animation", () => PlayAnimation(new Index2(0, jetAttackLane), Animation.DmitryFlyby)));

				// One hit per column along the lane, each TimeBetweenDmitryJetHits after the
				// previous one. The flyby animation starts 0.2 seconds before the first hit.
				for (int i = 0; i < IW_GameConstants.GridSquareCount.I; i++)
				{
					Index2 flybyHitIndex = new Index2(i, jetAttackLane);
					QueueBattlefieldEvent(IW_GameConstants.TimeBetweenDmitryJetHits * i + IW_GameConstants.TimeBeforeDmitryJetHits, new IW_AttackEvent { Target = flybyHitIndex, Damage = 2, HitAnimation = Animation.UnitHitByDmitryFlyby });
				}

                // Dmitry becomes playable again half a second after the eighth hit's time,
                // measured from the same base delay as the hits.
                QueueBattlefieldEvent(IW_GameConstants.TimeBetweenDmitryJetHits * 8 + IW_GameConstants.TimeBeforeDmitryJetHits + 0.5f, new IW_CustomEvent("enable Dmitry deployment", () => this.CanPlayDmitry = true));
                // Cleared so the jet sweep runs only once per walk-off.
                dmitryJetAttackLane = Maybe.Nothing;
            }
            
			// Setting up this timeline event marks... the end of the react phase.
			timeline.AddEvent(SecondsForReactPhase, new IW_CustomEvent("end phase: react", EndReactPhase));
		}

		// Exits the React Phase, enters the Attack Phase and sets up its constituent events
		private void EndReactPhase() {
            InReactPhase = false;

            // The all-flags achievement needs at least one flag on the field. Without this check,
            // All() over an empty set would be true and would award the achievement to the left
            // team.
            if (Squares.Count(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Flag)) > 0)
            {
                if (Squares.Where(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Flag)).All(square => square.Square.TrapState.Value.Team.ValueEquals(TeamChoice.LeftTeam)))
                {
                    TriggerAchievementEvent(AchievementEventType.TeamHoldsAllFlags, Maybe.Nothing, Maybe.Nothing, TeamChoice.LeftTeam);
                }
                else if (Squares.Where(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Flag)).All(square => square.Square.TrapState.Value.Team.ValueEquals(TeamChoice.RightTeam)))
                {
                    TriggerAchievementEvent(AchievementEventType.TeamHoldsAllFlags, Maybe.Nothing, Maybe.Nothing, TeamChoice.RightTeam);
                }
            }

            // Same guard for mortars: with no mortars present, All() would be vacuously true.
            if (Squares.Count(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Mortar)) > 0)
            {
                if (Squares.Where(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Mortar)).All(square => square.Square.TrapState.Value.Team.ValueEquals(TeamChoice.LeftTeam)))
                {
                    TriggerAchievementEvent(AchievementEventType.TeamHoldsAllMortars, Maybe.Nothing, Maybe.Nothing, TeamChoice.LeftTeam);
                }
                else if (Squares.Where(square => square.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == IW_TrapTypes.Mortar)).All(square => square.Square.TrapState.Value.Team.ValueEquals(TeamChoice.RightTeam)))
                {
                    TriggerAchievementEvent(AchievementEventType.TeamHoldsAllMortars, Maybe.Nothing, Maybe.Nothing, TeamChoice.RightTeam);
                }
            }
			
			// Victory is checked before tutorial failure and before cards are drawn, so a finished
			// match does not also report a failure or deal new cards.
			if (DetectVictory()) {
				return;
			}
			this.DetectFailure();

			foreach (IW_Player player in players.Values) {
				this.DrawCard(player);
			}
			
			// Wait to report end of phase until everything finishes.
			float remainingWaitInReactPhase = Math.Max(0f, timeline.LatestScheduledEventTime + SecondsAtEndOfReactPhase - (float)timeline.CurrentTime.TotalSeconds);
			
			timeline.AddEvent(remainingWaitInReactPhase, new IW_CustomEvent("start phase: attack", StartAttackPhase));
			channelHandler.Send_DescribeTurnProgress(turnNumber, BattlefieldTurnPhase.PostReact, 0f, remainingWaitInReactPhase);
		}

        // Enters the Attack Phase and sets up its constituent events.
		private void StartAttackPhase()
		{
			channelHandler.Send_DescribeTurnProgress(turnNumber, BattlefieldTurnPhase.Attack, 0f, 0f);
			inReactPhaseOrEndOfReactPhase = false;
			
			foreach (Tuple<Index2, IW_BattlefieldSquare> pair in grid.Items) {
				if (pair.Item2.TrapState.HasValue) {
					if (pair.Item2.TrapState.Value.Type.TrapAttack(this, pair.Item1, pair.Item2.TrapState.Value)) {
						timeline.Block(SecondsPerAttack);
					}
				}
			}

            // (along the way) Units that generate AP do that now, in column order.  (This is a distinctly human game mechanic; it could be moved to the player's mini-query interface if it makes sense.)
            foreach (IW_Entity x in this.Things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Marcher.GeneratesAP).OrderBy(x => x.Location.I).Select(x => x.Marcher))
            {
                IW_Entity thing = x;
                QueueBattlefieldEvent(new IW_CustomEvent("generate AP", () =>
                {
                    PlayAnimation(thing, Animation.UnitGrantsAP);
                    Maybe<IW_Player> owner = Players.Get(thing.OwnerPlayerID);
                    if (owner.HasValue)
                    {
                        owner.Value.AddActionPoints(1, true);
                    }
                }));
            }

            // Then, Primary equipment is checked for ammunition and...
			// Primary equipment is added to a queue.  It is ordered by column index because this way, attacks are interwoven.
			// A leftmost unit will react first, and if it might move, then other units to the right will realize the new position.
            foreach (IW_Entity entity in Things.Where(x => x.Marcher.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary)).OrderBy(x => x.Location.I).OrderBy(x => x.Marcher.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment.Priority).Select(x => x.Marcher))
            {
                for (int i = 0; i < entity.MarcherAspect.NumberOfAttacks; i++) {
						pendingAttackers.Enqueue(entity);
				}
			}

            ScheduleNextAttack();
		}

		// Sets up an individual attacker timeline event.
		private void ScheduleNextAttack() {
			// Attacks are scheduled one per timeline event rather than all at once, so each
			// attack's targets are chosen against the board as it stands after earlier hits
			// resolve.
			if (pendingAttackers.Count > 0) {
				IW_Entity entity = pendingAttackers.Dequeue();
				if (entity.MarcherAspect.NumberOfAttacks > 0) {
						// Each queued entry is one attack. A unit appears NumberOfAttacks times,
						// and entries whose unit has since lost its attacks are skipped.
						ChooseTargetsAndMakeAttacks(entity);
				}
			}
			
			// The phase ends only when the queue is empty. The check runs after the dequeue, so
			// the last attack's events are added before the end-of-phase event.
			if (pendingAttackers.Count == 0) {
				timeline.AddEvent(new IW_CustomEvent("end of attack phase", EndAttackPhase));
			}
			else {
				// Rescheduling through the timeline lets earlier damage, moves and kills apply
				// before the next attacker picks targets.
				timeline.AddEvent(new IW_CustomEvent("schedule another attack", ScheduleNextAttack));
			}
		}

		// Exits the Attack Phase and enters the Kill Phase, and sets up its constituent events.
		private void EndAttackPhase() {
			// As a final step of the attack phase, auxiliary-weapon-equipped bots do damage to themselves, omnipresently.
			foreach (IW_MarcherAndLocation entity in Things) {
				if (entity.Marcher.MarcherAspect.DamageToSelfPerTurn > 0) {
					QueueBattlefieldEvent(new IW_AttackEvent { Damage = entity.Marcher.MarcherAspect.DamageToSelfPerTurn, HitAnimation = Animation.UnitDamagesSelf, Target = entity.Location, BypassArmorAndInvulnerability = true });
					timeline.Block(SecondsPerAttack);
				}
			}
			
			timeline.AddEvent(new IW_CustomEvent("start phase: kill", StartKillPhase));
		}

		// Begins the Kill Phase and sets up its constituent events.
		private void StartKillPhase() {
            float timeForKillPhase = 0f;

			// Units that are out of ammunition stop using their equipment.
			bool anyoneNeededToUnequip = false;
			foreach (IW_MarcherAndLocation x in this.Things.ToArray()) {
				// Only units whose primary weapon has a known ammo count of exactly 0 are
				// unequipped. Unlimited weapons have no count and are kept.
				if (x.Marcher.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary) && x.Marcher.MarcherAspect.Equipment[EquipmentSlot.Primary].AmmoRemaining.ValueEquals(0)) {
					anyoneNeededToUnequip = true;
					IW_Entity lambdaSafeThing = x.Marcher;
					timeline.AddEvent(new IW_CustomEvent("unequipping part that is out of ammo", () =>
                    {
                        lambdaSafeThing.MarcherAspect.Unequip(EquipmentSlot.Primary);
                        PlayAnimation(lambdaSafeThing, Animation.UnitUnequipsPrimary);
                        FlagUnitAsChanged(lambdaSafeThing);
                    }));
				}
			}
			if (anyoneNeededToUnequip) {
				// timeForKillPhase mirrors every timeline block in this phase so the duration
				// reported to clients matches the scheduled events.
				timeForKillPhase += IW_Battlefield.SecondsForStatusAnimation;
                timeline.Block(SecondsForStatusAnimation);
            }

            // Then, marchers that are out of health bite the dust.
            bool anyoneNeededKilling = false;
            // Kills are processed left to right by column. Units with a kill aura die even when
            // they still have health.
            foreach (IW_Entity entity in this.Things.Where(x => x.Marcher.MarcherAspect.CurrentHealth == 0 || x.Marcher.MarcherAspect.HasKillMarcherAura).OrderBy(x => x.Location.I).Select(x => x.Marcher))
            {
				Maybe<Index2> position = GetPositionOfEntity(entity);
				int redundantSystems = entity.MarcherAspect.RedundantSystems;
				// Redundant systems save the unit. A negative-damage attack heals it by the
				// redundancy amount, and every piece of equipment that provided redundancy is
				// removed, so the same save cannot apply twice.
				if (position.HasValue && redundantSystems > 0) {
					this.timeline.AddEvent(new IW_AttackEvent { Target = position.Value, Damage = -redundantSystems, HitAnimation = Animation.IroncladHealedByAction, InflictingTeam = entity.MarcherAspect.Team });
					foreach (EquipmentSlot slot in entity.MarcherAspect.Equipment.Where(kvp => kvp.Value.Card.Equipment.RedundantSystems > 0).Select(kvp => kvp.Key).ToArray()) {
						entity.MarcherAspect.Unequip(slot);
						this.PlayAnimation(entity, slot == EquipmentSlot.Primary ? Animation.UnitUnequipsPrimary : Animation.UnitUnequipsSecondary);
					}
					Sounds.Deploy.Repair.Play(default(Impeller.Vector3));
					this.FlagUnitAsChanged(entity);
				}
				else {
					unitsKilledThisTurn.Add(entity);
					// The kill is recorded in unitsKilledThisTurn for next turn's achievement
					// counts before the kill event runs.
					timeline.AddEvent(new IW_KillEvent { LostUnit = entity });
				}

                timeForKillPhase += IW_Battlefield.SecondsBetweenKills;
                timeline.Block(SecondsBetweenKills);
                anyoneNeededKilling = true;
            }

			if (anyoneNeededKilling) {
				// The first kill's slot is replaced by the full death animation. For 3 kills the
				// phase lasts 3 × 0.25 + (0.75 − 0.25) = 1.25 seconds.
				timeForKillPhase += IW_Battlefield.LengthOfDeathAnimation - IW_Battlefield.SecondsBetweenKills;
				timeline.Block(LengthOfDeathAnimation - SecondsBetweenKills);
			}

			channelHandler.Send_DescribeTurnProgress(turnNumber, BattlefieldTurnPhase.Kill, 0f, timeForKillPhase);
			timeline.AddEvent(new IW_CustomEvent("start phase: move", StartMovePhase));
        }

		// Marchers whose control bits are set to "Go" (as opposed to the friendly default "Stop")
        // move around each turn according only to the situation on that turn.
        // The reason speed affects marchers is that a fast unit might overtake a slow unit if possible (e.g. if it's pushable).
        private void ScheduleOneRoundOfMoves(int minimumUnitSpeed) {
            // AI moves are done first, if needed.
            foreach (IW_Player player in this.Players.Values.Where(player => !player.IsHuman)) {
                // The AI decides before any move of this round is scheduled, so its commands
                // affect which units are selected below.
                player.ArtificialPlayerBrain.Value.Think(false, player.Commands, this, player);
            }

			// First, units that move backwards in this phase have their events scheduled.
            IEnumerable<IW_MarcherAndLocation> backwardsMovers = this.Things
				.Where(pair => pair.Marcher.MarcherAspect.Control == StopOrGo.Go)
                .Where(pair => pair.Marcher.MarcherAspect.EffectiveSpeed >= minimumUnitSpeed)
                .Where(pair => pair.Marcher.MarcherAspect.MarcherStats.Marcher.MovesBackward);
			// Backward movers are scheduled before all forward movers, each one
			// SecondsBetweenMoves after the previous.
			foreach (IW_MarcherAndLocation pair in backwardsMovers) {
				timeline.AddEvent(new IW_MoveEvent { Marcher = pair.Marcher, Movement = pair.Marcher.MarcherAspect.Team.Facing().Opposite().ToIndex2() });
				timeline.Block(SecondsBetweenMoves);
			}

			// Then, forwards-moving units that are capable move forwards.
            // This is accomplished using a topological sort; units that are blocked by other units need to attempt to move earlier than their blockers.
            // Units are assigned a random priority order before the topological sort starts.  This also serves to stop players or artificial players from guessing how units might react and take advantage of it.
			IEnumerable<IW_MarcherAndLocation> forwardsMovers = this.Things
                .Where(pair => pair.Marcher.MarcherAspect.Control == StopOrGo.Go)
                .Where(pair => pair.Marcher.MarcherAspect.EffectiveSpeed >= minimumUnitSpeed)
                .Where(pair => !pair.Marcher.MarcherAspect.MarcherStats.Marcher.MovesBackward);
			TopologicalSorter<IW_Entity> sorter = new TopologicalSorter<IW_Entity>();
            foreach (IW_MarcherAndLocation pair in forwardsMovers) {
                sorter.AddNode(pair.Marcher);
            }

            // The shuffle sets the order for units with no constraint between them, so ties
            // between unrelated units are random.
            sorter.ShuffleNodeList(this.randomGenerator);

            foreach (IW_MarcherAndLocation pair in forwardsMovers) {
				// Check how far ahead units are.  If they are ahead of this unit we need to move it earlier in the ordering.
				// Units don't need to move earlier in the ordering if they want to push other units (ahead of them.)
				Index2 nextForward = pair.Location + pair.Marcher.MarcherAspect.Team.Facing().ToIndex2();
				Maybe<IW_BattlefieldSquare> squareInFront = GetSquare(nextForward);
				// A same-team unit directly ahead must move first, so the unit behind follows into
				// the freed square instead of being blocked.
				if (squareInFront.HasValue && squareInFront.Value.Item.HasValue && squareInFront.Value.Item.Value.MarcherAspect.Team == pair.Marcher.MarcherAspect.Team && sorter.ContainsNode(squareInFront.Value.Item.Value)) {
					sorter.AddEdge(squareInFront.Value.Item.Value, pair.Marcher);
				}
			}

			// Then, units that are ahead are able to be told to move earlier.  This only applies in cases where they try to push an unpushable, or push an enemy unit.
			foreach (IW_MarcherAndLocation pair in forwardsMovers) {
				IW_Entity thing = pair.Marcher;
                Index2 nextForward = pair.Location + pair.Marcher.MarcherAspect.Team.Facing().ToIndex2();
				Maybe<IW_BattlefieldSquare> maybeSquareInFront = GetSquare(nextForward);
                // Looks past one empty square, so an enemy two squares ahead also orders the pair.
                // Only one empty square is skipped.
                if (maybeSquareInFront.ApplyOrDefault(false, square => !square.Item.HasValue)) {
                    nextForward += pair.Marcher.MarcherAspect.Team.Facing().ToIndex2();
                }

				Maybe<IW_BattlefieldSquare> squareInFront = GetSquare(nextForward);
				// Head-on enemies are ordered by movement priority. The lower value moves first,
				// and equal priorities are ordered by coin flip. Pairs already constrained in
				// either direction are left alone, so no cycle is added here.
				if (squareInFront.HasValue && squareInFront.Value.Item.HasValue && squareInFront.Value.Item.Value.MarcherAspect.Team != thing.MarcherAspect.Team && sorter.ContainsNode(squareInFront.Value.Item.Value) && !sorter.ContainsEdgeEitherWay(pair.Marcher, squareInFront.Value.Item.Value)) {
					int fromMovementPriority = pair.Marcher.GetMovementPriority();
					int toMovementPriority = squareInFront.Value.Item.Value.GetMovementPriority();
					if (fromMovementPriority == toMovementPriority) {
						if (randomGenerator.Chance(0.5)) {
							sorter.AddEdge(pair.Marcher, squareInFront.Value.Item.Value);
						}
						else {
							sorter.AddEdge(squareInFront.Value.Item.Value, pair.Marcher);
						}
					}
					else if (fromMovementPriority < toMovementPriority) {
						sorter.AddEdge(pair.Marcher, squareInFront.Value.Item.Value);
					}
					else {
						sorter.AddEdge(squareInFront.Value.Item.Value, pair.Marcher);
					}
				}
			}

            // The forwards movers can now be sorted into the correct firing order.
			sorter.Sort(marcher => {
				// An interesting side effect of the sorting process is that units ahead of other units are unable to move, since the unit they would push is now behind them.
				timeline.AddEvent(new IW_MoveEvent { Marcher = marcher, Movement = marcher.MarcherAspect.Team.Facing().ToIndex2() });
				timeline.Block(SecondsBetweenMoves);
			}, (x, y) => {
			});

            // Wait until move phase (as calculated above) is done.
			timeline.Block(SecondsForMovePhase);

			// Rinse and repeat until everything is done.
			if (minimumUnitSpeed == 1) {
				// Round 1 is the last, and the next turn begins after it.
				timeline.AddEvent(new IW_CustomEvent("start new turn", StartNewTurn));
			}
			else {
				timeline.AddEvent(new IW_CustomEvent("schedule another move round", () => ScheduleOneRoundOfMoves(minimumUnitSpeed - 1)));
			}
        }

		// Prepares per-unit control bit movement events.
		private void StartMovePhase() {
			if (DetectVictory()) {
				return;
			}

			// Uses the highest effective speed among Go units, and 1 when none are set to Go. This
			// sets how many move rounds run this turn.
			int medianUnitSpeed = this.Things.Where(pair => pair.Marcher.MarcherAspect.Control == StopOrGo.Go).Select(pair => pair.Marcher.MarcherAspect.EffectiveSpeed).MaxOrNothing().Or(1);
			// Guards against speeds of zero or below, so at least one round always runs and the
			// turn always ends.
			medianUnitSpeed = Math.Max(medianUnitSpeed, 1);

			// The reported move duration is one move-phase length per round. For top speed 3 that
			// is 3 × 0.75 = 2.25 seconds.
			this.channelHandler.Send_DescribeTurnProgress(this.turnNumber, BattlefieldTurnPhase.Move, 0f, medianUnitSpeed * SecondsForMovePhase);
			ScheduleOneRoundOfMoves(medianUnitSpeed);
		}

		#endregion

		#region Setup / Initialization

		// Sets up the initial state of the game.
		// This represents starting units and positions.  It can also be used to reset the game to its initial state.
		private void DeployInitialUnitsAndTraps()
		{
			this.RemoveAllUnitsAndTraps();

			this.DeployStartingUnits(this.GameplaySettings.StartingUnits);
			this.DeployStartingTraps(this.GameplaySettings.StartingTraps);

            IW_MissionType.BystanderSprite[] bystanderSprites = this.Mission.GetSettings(this.GameMode).BystanderSprites;
            if(bystanderSprites != null)
            {
                for (int i = 0; i < bystanderSprites.Length; i++)
                {
                    var bystanderSprite = bystanderSprites[i];
                    // instantiate the thing (at the far right)
                    UnityEngine.Transform spawned = Utility.Spawn(IW_GameConstants._marcherPoolName, bystanderSprite.NPC, IW_Creator.Instance().BattlefieldWidget.transform);
                    IroncladWar_NPC npc = spawned.GetComponent<IroncladWar_NPC>();
                    UnityEngine.Transform pivot = spawned.Find("DialogPivot");
                    if (pivot != null)
                    {
                        pivot.localScale = UnityEngine.Vector3.zero;
                    }
                }
                
            }
        }

		// Deploys units according to the mission settings specification.
        private void DeployStartingUnits(Dictionary<Index2, IW_MissionType.StartingUnit> startingUnits)
        {
            foreach (KeyValuePair<Index2, IW_MissionType.StartingUnit> locationAndUnit in startingUnits)
			{
				// Starting units belong to the team's player whose spawn area has the lowest Y, so
				// in co-op that player owns them. First() throws if the team has no player.
				IW_Player player = players.Values.Where(theplayer => theplayer.Team == locationAndUnit.Value.Team).OrderBy(theplayer => theplayer.SpawnArea.Y.Min()).First();
                IW_Entity entity = CreateMarcher(locationAndUnit.Value.MarcherCard, player, false);
                if (locationAndUnit.Value.MarcherCard.Suit == CardSuit.Ironclad) {
                    if (locationAndUnit.Value.EquipmentCard.HasValue) {
                        entity.MarcherAspect.Equip(locationAndUnit.Value.EquipmentCard.Value);
                    }
					if (locationAndUnit.Value.EquipmentCard2.HasValue) {
						entity.MarcherAspect.Equip(locationAndUnit.Value.EquipmentCard2.Value);
					}
                }
                // Starting units begin with their primary weapon already loaded.
                if (entity.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary)) {
                    // Both reload counters are cleared, so starting units can fire in the first
                    // attack phase.
                    entity.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingActual = 0;
                    entity.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed = 0;
                }
                if (locationAndUnit.Value.StartingHealth.HasValue) {
                    entity.MarcherAspect.CurrentHealth = locationAndUnit.Value.StartingHealth.Value;
                }
                DeployMarcher(locationAndUnit.Key, entity, false, false, true);
                StartOrStopMarcher(entity, locationAndUnit.Value.InitialControl);
                // In puzzles, a unit that starts stopped keeps Stop for the whole battle.
                if (this.GameMode == GameMode.Puzzle && locationAndUnit.Value.InitialControl == StopOrGo.Stop) {
                    entity.MarcherAspect.LockControls();
                }
            }
        }

		// Deploys traps according to the mission settings specification.
        private void DeployStartingTraps(Dictionary<Index2, IW_TrapType> startingTraps)
        {
            foreach (KeyValuePair<Index2, IW_TrapType> locationAndTrap in startingTraps)
            {
                DeployTrap(locationAndTrap.Key, locationAndTrap.Value, locationAndTrap.Value.InitialState, Maybe.Nothing);
            }
        }

        // Removes all markers, units, and traps deployed on the battlefield.
        private void RemoveAllUnitsAndTraps()
        {
            // Things is read lazily while units are removed. Each removal only clears a square,
            // which does not change grid membership.
            foreach (IW_Entity entity in Things.Select(x => x.Marcher))
            {
                RemoveMarcherFromGrid(entity, Maybe.Nothing);
            }

            IEnumerable<Index2> trappedLocations = Squares.Where(x => x.Square.TrapState.HasValue).Select(x => x.Location);
            foreach (Index2 location in trappedLocations)
            {
                RemoveTrap(location);
            }
        }

		// Marchers charge up, and then unleash, attacks based upon the combination of the equipment that has full ammunition, and the current position of the marcher.
		// Sometimes combat targets can't be determined until runtime because they are the units nearest the attacker.
		private void ChooseTargetsAndMakeAttacks(IW_Entity attacker)
		{
			Maybe<IW_CardType> card = attacker.MarcherAspect.Equipment.Get(EquipmentSlot.Primary).Apply(x => x.Card);
			if (!card.HasValue) { return; }
			IW_CardType.EquipmentStats weapon = card.Value.Equipment;

			// A weapon still reloading spends its attack turn counting down by one and deals no
			// damage. The actual counter drops now and the displayed one drops when the event
			// plays, so clients see the change in step with the animation.
			if(attacker.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingActual > 0)
			{
				// Reload the weapon once.
				attacker.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingActual--;
				timeline.AddEvent(new IW_CustomEvent("reload", () => { 
					attacker.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed--; 
                    TriggerAchievementEvent(AchievementEventType.UnitReloads, attacker, Maybe.Nothing, Maybe.Nothing);
					PlayAnimation(attacker, Animation.UnitReloads);
					FlagUnitAsChanged(attacker);
				}));

				timeline.Block(SecondsPerAttack);
				return;
			}

			// Choose targets: This magic function is functionized so a marcher can be shown to be attacking them for the purposes of animations.
			IEnumerable<IW_Entity> targets = this.GetAttackTargets(attacker);
			
			// Do not expend ammunition if no targets are found.
			if (targets.Count() == 0) {
				return;
			}
			
			Maybe<int> attackerHasAmmo = attacker.GetAmmo(EquipmentSlot.Primary);
			if (attackerHasAmmo.HasValue) {
				if (attackerHasAmmo.Value == 0) {
					// Should be impossible.  No targets should be chosen if there is not enough ammo.
					return;
				}
				else {
					attacker.ReduceAmmo(EquipmentSlot.Primary);
				}
			}

            this.timeline.AddEvent(new IW_AnimationEvent {Target = attacker, Animation = Animation.UnitAttacks});

			// Deal damage to everything in range.
            // We must account for the attack animation starting and delaying the actual damaging happening.
			int numberOfStaggeredAttacks = 0;
			// Each direct hit lands DelayBetweenAttackAndHit after the attack starts. Staggering
			// weapons space consecutive hits by SecondsBetweenStaggeredHits: with a 0.5 second
			// delay the third target is hit at 0.5 + 2 × 0.125 = 0.75 seconds.
			foreach (IW_Entity target in targets) {
				Maybe<Index2> targetLocation = GetPositionOfEntity(target);
				if (!targetLocation.HasValue) {
					Verify.Require(target == IW_Entity.Nil, "target selection chose a target that is not on the field");
					continue;
				}

				Verify.Require(target != IW_Entity.Nil, "the null entity should not be on the battlefield");
				Index2 targetLocationIndex = targetLocation.Value;
				
				// Ray of Terror only applies its auras to infantry.
                IW_AuraType[] aurasAppliedByThisAttackToTarget = new IW_AuraType[]{};
				// Ray of Terror hits non-infantry for damage only. Every other weapon applies its
				// auras to every direct target.
				if (card.HasValue && card.Value == IW_CardTypes.RayOfTerrorNew && target.MarcherAspect.MarcherStats.Suit != CardSuit.Infantry) {
					// no auras will be applied in this case.
				}
				else {
					aurasAppliedByThisAttackToTarget = weapon.AurasApplied;
				}
						
				timeline.AddEvent(weapon.DelayBetweenAttackAndHit + numberOfStaggeredAttacks * SecondsBetweenStaggeredHits, new IW_AttackEvent {
                    Damage = attacker.MarcherAspect.EffectiveDamage,
					Target = targetLocationIndex,
					AurasApplied = aurasAppliedByThisAttackToTarget,
					HitAnimation = weapon.HitAnimation,
                    Attacker = attacker,
                    ReloadDuration = weapon.ReloadDuration,
                    InflictingTeam = attacker.MarcherAspect.Team,
					SetsUnitsOnFire = weapon.SetsUnitsOnFire,
				});
				if (weapon.StaggerMultipleHits) {
					numberOfStaggeredAttacks++;
				}

				
				if (weapon.SplashDamage) {
					int numberOfSplashHits = 0;
					// Splash squares outside the grid are skipped and do not consume a slot in the
					// splash timing sequence.
					foreach (Index2 offset in IW_GameConstants.SplashDamageTemplate) {
						Index2 indexForSplashDamage = targetLocationIndex + offset;
						if (grid.ContainsIndex(indexForSplashDamage)) {
							timeline.AddEvent(weapon.DelayBetweenAttackAndHit + SecondsBetweenHitAndSplash + numberOfSplashHits * SecondsBetweenSplashHits, new IW_AttackEvent
							{
								Damage = attacker.MarcherAspect.EffectiveDamage,
								Target = indexForSplashDamage,
								AurasApplied = weapon.AurasApplied,
								HitAnimation = Animation.UnitHitByExplosion,
								Attacker = attacker,
								InflictingTeam = attacker.MarcherAspect.Team,
							});
							numberOfSplashHits++;
						}
					}

					// Splash blocks the timeline per target, so later attackers wait for the
					// splash to start.
					timeline.Block(SecondsBetweenHitAndSplash);
				}
			}

			if (attacker.MarcherAspect.MarcherStats.Marcher.CoalPowered && attacker.MarcherAspect.Fuel > 0) {
				timeline.AddEvent(new IW_CustomEvent("subtract fuel", () => attacker.MarcherAspect.Fuel--));
			}

            // The shorter block applies only when this unit still has another attack queued, so
            // the final attack of the stack gets the full duration.
            if (weapon.QuicklyStackAttackAnimations && pendingAttackers.Contains(attacker))
            {
                timeline.Block(SecondsPerAttackStackedQuickly + (weapon.DelayBetweenAttackAndHit - DefaultDelayBetweenAttackAndHit) + numberOfStaggeredAttacks * SecondsBetweenStaggeredHits);
            }
            else
            {
                // The block grows with any extra hit delay beyond the default and with the
                // stagger. For a weapon with a 0.7 second delay and two staggered hits this is 0.9
                // + 0.2 + 0.25 = 1.35 seconds.
                timeline.Block(SecondsPerAttack + (weapon.DelayBetweenAttackAndHit - DefaultDelayBetweenAttackAndHit) + numberOfStaggeredAttacks * SecondsBetweenStaggeredHits);
            }
            // Firing restarts the reload countdown. A ReloadDuration of 0 lets the weapon fire
            // every attack phase.
            attacker.MarcherAspect.Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingActual = weapon.ReloadDuration;
        }

		// Exposed to allow routines to calculate the units to inform client of animation plays for before packets are even sent about having used weapons.  (Danger: React phase timeline landmines!  Be careful if using this routine for something else!)
        public IEnumerable<IW_Entity> GetAttackTargets(IW_Entity attacker)
        {
            if (attacker.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary))
            {
                Maybe<Index2> attackerPosition = GetPositionOfEntity(attacker);
                if (attackerPosition.HasValue)
                {
                    IW_CardType.EquipmentStats weapon = attacker.MarcherAspect.Equipment[EquipmentSlot.Primary].Card.Equipment;
					
					// Shuffle the attack targeting order.
                    IEnumerable<Index2> attackOffsetsShuffled = IW_AttackRange.ShuffleAttackOffsets(weapon.Range.Offsets, this.randomGenerator);

					// Determine the units that could be in range in arbitrary cases (like philanthropic support desk...)
                    IEnumerable<IW_MarcherAndLocation> marchersAndLocations = this.GetMarchersInArbitraryRangeOfMarcher(attacker, attackOffsetsShuffled);

                    foreach (IW_MarcherAndLocation marcherAndLocation in marchersAndLocations) {
                        IW_Entity potentialTarget = marcherAndLocation.Marcher;

						bool isFriendly = !attacker.IsEnemyOf(potentialTarget);
						bool isInfantry = (potentialTarget.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry);

						// Determine whether we can hit this target, depending on:
						//   whether it is hostile or friendly
						//   whether it is mobile or not
						//   whether it is a bot or not
						//   whether it is infantry or not
						if (weapon.AttacksFriendsNotEnemies == isFriendly) {
							if (!weapon.TargetsMobileUnitsOnly || !potentialTarget.MarcherAspect.Immobile) 
							{
								if(!weapon.TargetsBots || isInfantry)
								{
									if (!weapon.TargetsInfantry || !isInfantry) 
									{
										if (!weapon.HitsAllTargetsInRange) {
											break;
										}
									}
								}

								yield return potentialTarget;
                                if (!weapon.HitsAllTargetsInRange) { 
									break; 
								}
							}
						}
					}
				}
			}
		}

		// Resets victory points to zero.
		private void ResetVictoryPointCounts()
		{
			foreach (TeamChoice team in new[] { TeamChoice.LeftTeam, TeamChoice.RightTeam }) {
				this.teamVictoryPoints[team] = 0;
                this.teamShootoutPoints[team] = 0;
            }
		}

		#endregion

		#region Query Functions

		// Returns whether the marcher's position is aligned with its goal lane.
		private static bool MarcherIsInLastSquareOfTheirLane(IW_MarcherAndLocation pair)
		{
			// The goal column is the last column for the left team and column 0 for the right
			// team.
			int goalPosition = pair.Marcher.MarcherAspect.Team == TeamChoice.LeftTeam ? (IW_GameConstants.GridSquareCount.I - 1) : 0;
			return pair.Location.I == goalPosition;
		}

        // Returns the battlefield square at the given index of the battlefield grid.
        public Maybe<IW_BattlefieldSquare> GetSquare(Index2 location) {
            return grid.Get(location);
        }

		// Finds the position of an entity (which might not be a unit) on the grid, if it is present.
        public Maybe<Index2> GetPositionOfEntity(IW_Entity thing) {
            // A linear scan of every square. Returns Nothing when the entity is not on the grid.
            return grid.Items.Where(x => x.Item2.Item.ValueEquals(thing)).Select(x => x.Item1).FirstOrNothing();
        }

		// Picks a random location on the grid that has nothing in it.
		// Side is one of "left" or "right."  Fixed x and fixed y are used to limit the search within a specific range.  For the fixed x, expect a value less than 8; for the fixed y, expect a value less than 3.
		public Maybe<Index2> PickRandomEmptyLocation(Maybe<TeamChoice> side, Maybe<int> fixedX, Maybe<int> fixedY) {
			// Never picks the two edge columns. Column 4 counts for both sides. With no side
			// given, every column in between qualifies.
			Index2[] emptySquares = this.Squares.Where(x => !fixedX.HasValue || x.Location.I == fixedX.Value)
				.Where(x => !fixedY.HasValue || x.Location.J == fixedY.Value)
				.Where(x => x.Square.IsEmpty)
                .Where(x => x.Location.I != 0 && x.Location.I != IW_GameConstants.GridSquareCount.I - 1)
                .Where(x => ((side.ValueEquals(TeamChoice.LeftTeam) && x.Location.I <= 4) || (side.ValueEquals(TeamChoice.RightTeam) && x.Location.I >= 4) || !side.HasValue))
				.Select(x => x.Location).ToArray();

			if (emptySquares.Length > 0) {
				return this.RandomGenerator.Choice(emptySquares);
			}
			else {
				return Maybe.Nothing;
			}
		}

		// Measures the number of territories held by a player.
        public int NumberOfControlPointsControlledByPlayer(IW_Player player) {
			return this.Squares.Where(x => x.Square.TrapState.HasValue).Where(x => x.Square.TrapState.Value.Type == IW_TrapTypes.Flag).Where(x => x.Square.TrapState.Value.Team.ValueEquals(player.Team)).Count();
		}

		// Provides a bonus to the number of Action Points per turn when enough players are in the game
		public float GetCooperativeActionPointMultiplierForPlayer(IW_Player player) {
			// With no teams sharing players, everyone gets 1. Otherwise players with teammates get
			// half the modifier each, so a pair together earns what a lone player earns.
			if (this.players.Values.Where(p => p.HasTeammate).Count() <= 0) {
				return 1f;
			}
			else {
				if (player.HasTeammate) {
					return IW_GameConstants.CoOpIntensityModifier / 2f;
				}
				else {
					return IW_GameConstants.CoOpIntensityModifier;
				}
			}
		}

        // Measures the number of Action Points permissible per turn based on the number of flags currently controlled by the player, and the tunable parameters of the mission.
        public float GetNumberOfActionPointsPerTurnForPlayer(IW_Player player)
        {
            IW_MissionType.GameplaySettings missionSettings = this.Mission.GetSettings(fixedGameInformation.GameMode);

            // Flag action points are split evenly among the flags on the battlefield.
            float flagActionPointsPerFlag = this.NumberOfFlags > 0 ? ((float)missionSettings.FlagAPT / this.NumberOfFlags) : 0;
            double totalFlatBonusAPT = this.GameplaySettings.BaseAPT + (double)this.CurrentStageData.ApplyOrDefault(0d, x => x.BaseAPTAdjustment);

			float totalActionPoints = (float)totalFlatBonusAPT + flagActionPointsPerFlag * this.NumberOfControlPointsControlledByPlayer(player);
            // The AI team's bonus AP applies only in Skirmish and Grudge Match, plus a further
            // bonus in Grudge Match.
            if (this.GameMode == GameMode.Skirmish || this.GameMode == GameMode.GrudgeMatch)
            {
                if (player.Team == this.Mission.OpponentTeam)
                {
                    totalActionPoints += this.Mission.ArtificialPlayerConfiguration.BonusAPT;
                    if (this.GameMode == GameMode.GrudgeMatch)
                    {
                        totalActionPoints += IW_GameConstants.AdditionalBonusAPTForGrudgeMatch;
                    }
                }
            }
            return totalActionPoints * this.GetCooperativeActionPointMultiplierForPlayer(player);
        }

		// Returns the team whose base is located at the given position, i.e. just beyond that team's spawn area.
        public Maybe<TeamChoice> GetTeamWhoOwnsBaseAt(Index2 location)
        {
			foreach(KeyValuePair<TeamChoice, IW_SpawnArea> kvp in Mission.GetSettings(GameMode).TeamSpawnAreas) {
				IW_SpawnArea spawnArea = kvp.Value;
				// A base is the column just outside a spawn area: one left of it for teams other
				// than the right team, one right of it for the right team.
				int entryPointX = (kvp.Key != TeamChoice.RightTeam) ? spawnArea.X - 1 : spawnArea.X + 1;
				if (entryPointX == location.I) {
					return kvp.Key;
				}
			}

			return Maybe.Nothing;
		}

		// Returns whether the position lies on the battlefield.
        public bool IsGridLocationValid(Index2 location) {
            return grid.ContainsIndex(location);
        }

		// Returns whether the position lies on the battlefield, and has no trap in it.
        public bool IsTrapDeployLocationValid(Index2 location) {
            return grid.ContainsIndex(location) && !grid[location].TrapState.HasValue;
        }

		// Returns whether the position lies on the battlefield, and has nothing in it.
        public bool IsGridLocationEmpty(Index2 location) {
			return grid.ContainsIndex(location) && !grid[location].Item.HasValue;
		}

		#endregion

		#region Game Logic: Card Playing

		// Simulates a player playing a card for the first time.
		private void PlayCard(IW_PendingBattlefieldAction pendingAction) 
		{
			Maybe<IW_Player> player = players.Get(pendingAction.PlayerID);
			if (player.HasValue) {
				IW_Player thePlayer = player.Value;

				// Cards with no cost are rejected here. The cost is paid now and refunded in
				// RunPendingAction if the card later fails.
				if (pendingAction.PendingCard.Type.Cost.HasValue && pendingAction.PendingCard.Type.Cost.Value <= thePlayer.AvailableActionPoints) {
					thePlayer.SpendActionPoints(pendingAction.PendingCard.Type.Cost.Value);

					// If the game is not between react phases, cards are run immediately.
					if (InReactPhase) {
						this.RunPendingAction(pendingAction);
					}
					// If the game is between react phases, pending actions are simulated.
					else {
						pendingActions.Enqueue(pendingAction);
						// Unit cards played over a target entity show an action marker on that
						// entity instead of a deploy preview.
						if (pendingAction.PendingCard.Type.Suit == CardSuit.Infantry || pendingAction.PendingCard.Type.Suit == CardSuit.Ironclad) {
							bool isPlayingOverUpTime = false;
							foreach (IW_IBattlefieldTarget target in pendingAction.Targets) {
								if (target is IW_BattlefieldTargetEntity) {
									IW_Entity uptimeLocation = (target as IW_BattlefieldTargetEntity).Entity;
									channelHandler.Send_DescribeActionPending(pendingAction.PendingCard.Type, uptimeLocation);
									isPlayingOverUpTime = true;
									break;
								}
							}

							if (!isPlayingOverUpTime) {
								Maybe<Index2> pendingDeployLocation = IW_CardType.GetDeployLocation(pendingAction.PendingCard.Type, this, thePlayer, pendingAction.Targets);
								// At most one preview is shown per square, so a second pending
								// deploy to the same square has no preview.
								if (pendingDeployLocation.HasValue && !pendingDeployPreviews.Any(x => x.Location == pendingDeployLocation.Value)) {
									// Send the packet to say that this unit is being deployed.
									IW_PendingDeployPreview previewInformation = new IW_PendingDeployPreview(
											pendingDeployLocation.Value,
											pendingAction.PendingCard.Type,
											thePlayer.Team,
											pendingAction.PendingCard.SwappedStorySprite);
									channelHandler.Send_AddUnitPreview(previewInformation);
									pendingDeployPreviews.Add(previewInformation);
									FlagVaryingInformationAsChanged();
								}
							}
						}

						if (pendingAction.PendingCard.Type.Suit == CardSuit.Action || pendingAction.PendingCard.Type.Suit == CardSuit.Part) {
							foreach (IW_IBattlefieldTarget target in pendingAction.Targets) {
								if (target is IW_BattlefieldTargetEntity) {
									IW_Entity targetLocation = (target as IW_BattlefieldTargetEntity).Entity;
									channelHandler.Send_DescribeActionPending(pendingAction.PendingCard.Type, targetLocation);
									break;
								}
							}
						}
					}
				}
				else {
					channelHandler.Send_PlayCardResponse(thePlayer, pendingAction.PendingCard.CardHandle, false);
				}
			}
			else {
				Verify.Warn("nonexistent player tried to play a card");
			}
		}

		#endregion

		#region Game Logic: Player Queries
		private void DrawCard(IW_Player player)
		{
			player.DrawCardIntoHandFromDeck();
			channelHandler.Send_DescribeHand(player);

			VaryingInformationChanged = true;
		}

		/// <summary>
		/// Insets an ephemeral card (from a feat hook) into the hand - always at the beginning.
		/// Just a handler for the next function.
		/// </summary>
		/// <param name="player">interface for the player who will receive the card</param>
		/// <param name="cardType">the type of the ephemeral card to add</param>
		public void DrawEphemeralCardIntoHand(IW_IPlayerCardCommands player, IW_CardType cardType)
        {
            IW_Player p = ((IW_Player)player);
            p.DrawEphemeralCardIntoHand(cardType);
            this.channelHandler.Send_DescribeHand(p);
        }

		public void PauseOrResume(bool paused)
		{
			this.Paused = paused;

			VaryingInformationChanged = true;
		}

		public void StartOrStopMarcher(IW_Entity marcher, StopOrGo control)
		{
			if (GetPositionOfEntity(marcher).HasValue) {
				// Tutorial missions in Skirmish can lock all control changes.
				if (this.GameMode == GameMode.Skirmish && this.Mission.Tutorial.HasValue && this.Mission.Tutorial.Value.BlockControlChanges) { return; }
                
				if (marcher.MarcherAspect.ControlLocked || marcher.MarcherAspect.Immobile) { return; }
				// A unit standing in an enemy spawn area cannot be told to stop.
				if (control == StopOrGo.Stop && this.IsMarcherInEnemySpawnArea(marcher)) { return; }
				marcher.MarcherAspect.Control = control;
				FlagUnitAsChanged(marcher);
			}
		}

		public bool IsMarcherInEnemySpawnArea(IW_Entity marcher)
		{
			Maybe<Index2> position = this.GetPositionOfEntity(marcher);
			if (position.HasValue) {
				foreach (var player in this.players.Values) {
					if (player.Team != marcher.MarcherAspect.Team && player.SpawnArea.X == position.Value.I && player.SpawnArea.Y.Contains(position.Value.J)) {
						return true;
					}
				}
				return false;
			}
			return false;
		}

		// Adds an event to the timeline that happens immediately.
		public void QueueBattlefieldEvent(IW_BattlefieldEvent battlefieldEvent)
		{
			QueueBattlefieldEvent(0f, battlefieldEvent);
		}

		// Adds an event to the timeline that happens after the given delay.
		public void QueueBattlefieldEvent(float timeDelay, IW_BattlefieldEvent battlefieldEvent)
		{
			timeline.AddEvent(timeDelay, battlefieldEvent);
		}

		// Delays all subsequently added timeline events by the given amount of time.
		public void BlockTimeline(float blockTime)
		{
			timeline.Block(blockTime);
		}

		#endregion

		#region Game Logic: Player Commands

		// Requests the battlefield play a given card.
		// Battlefields in the React Phase are given newly deployed cards, which are executed immediately.
		// Cards that are used between React Phases are delayed until the beginning of the next react phase, and the corresponding card is sent over to the player.
		private sealed class PlayerCommands : IW_IPlayerCommands
		{
			private readonly IW_Battlefield battlefield;
			private readonly IW_Player player;

			public PlayerCommands(IW_Battlefield battlefield, IW_Player player) 
			{
				this.battlefield = battlefield;
				this.player = player;
			}

			public void PlayCard(IW_CardInstance card, IW_IBattlefieldTarget[] targets) {
				Maybe<IW_CardInstance> cardInPlayersHand = player.GetInstanceOfCardInHandByHandle(card.CardHandle);
				if (cardInPlayersHand.HasValue) {
					IW_CardInstance theCard = cardInPlayersHand.Value;

					bool isTargetingValid = true;
					// Targets are checked in order. Each enumerator receives the targets already
					// chosen, so later choices depend on earlier ones.
					if (card.Type.TargetEnumerators.Length != targets.Length) {
						isTargetingValid = false;
					}

					if (isTargetingValid) {
						for (int i = 0; i < theCard.Type.TargetEnumerators.Length; i++) {
							IEnumerable<IW_IBattlefieldTarget> possibleTargets = theCard.Type.TargetEnumerators[i](theCard.Type, battlefield, player, targets.Take(i));
							if (!possibleTargets.Contains(targets[i])) {
								isTargetingValid = false;
								break;
							}
						}
					}

					if (isTargetingValid) {
						battlefield.PlayCard(new IW_PendingBattlefieldAction(theCard, player.PlayerID, targets));
					}
					else {
						battlefield.channelHandler.Send_PlayCardResponse(player, theCard.CardHandle, false);
					}
				}
				else {
					battlefield.channelHandler.Send_PlayCardResponse(player, card.CardHandle, false);
				}
			}

			public void StartOrStopMarcher(IW_Entity marcher, StopOrGo control) {
				// Players can start or stop only their own units.
				if (marcher.OwnerPlayerID == player.PlayerID) {
					battlefield.StartOrStopMarcher(marcher, control);
				}
			}

			public void RequestPauseOrResume(bool pause) {
				battlefield.PauseOrResume(pause);
			}
		}

		#endregion

		#region Game Logic: Interface for Creating/Destroying Things

		// Allows a marcher to be spawned onto the battlefield.
		public IW_Entity CreateMarcher(IW_CardType unitCard, IW_IPlayerQueries owner, bool swappedStorySprite) {
			Verify.Require(unitCard.Suit == CardSuit.Ironclad || unitCard.Suit == CardSuit.Infantry, "attempted to deploy a card that is not a chassis or infantry");
			return IW_Entity.CreateMarcher(things, Maybe.Nothing, owner.PlayerID, owner.Team, unitCard, swappedStorySprite);
		}

		// Places a trap in the given location.
		public void DeployTrap(Index2 location, IW_TrapType trapType, int newState, Maybe<TeamChoice> instantiatingTeam)
		{
			Verify.Require(grid.ContainsIndex(location), "cannot deploy to index outside battlefield");

			Maybe<int> oldState = Maybe.Nothing;
			// The previous state is reported only when the same trap type is replaced, so clients
			// can animate the state change.
			if (grid[location].TrapState.HasValue) {
				if (grid[location].TrapState.Value.Type == trapType) {
					oldState = grid[location].TrapState.Value.State;
				}
			}
            
			var newTrap = new IW_TrapState
			{
				Type = trapType,
				State = newState,
				Team = instantiatingTeam,
			};
			// Skirmish leaves the right team's trap faction at its default.
			if (this.GameMode != GameMode.Skirmish)
			{
				switch (this.Mission.ArtificialPlayerConfiguration.FactionUI)
				{
					case InterfaceTheme.Dmitry:
						newTrap.RightTeamFaction = TrapOwner.Dmitry;
						break;
                    case InterfaceTheme.French:
                        newTrap.RightTeamFaction = TrapOwner.France;
                        break;
                    case InterfaceTheme.German:
                        newTrap.RightTeamFaction = TrapOwner.Germany;
                        break;
                    case InterfaceTheme.Native:
                    case InterfaceTheme.Mercenary:
                    default:
						newTrap.RightTeamFaction = TrapOwner.South;
						break;
				}
			}
            grid [location].TrapState = newTrap;
			channelHandler.Send_DescribeTrap(location, newTrap, oldState);
		}

		// Removes the no-longer-active trap from the given location.
		public void RemoveTrap(Index2 location)
		{
			Verify.Require(grid.ContainsIndex(location), "cannot remove from index outside battlefield");
			Verify.Expect(grid[location].TrapState.HasValue, "trying to remove a trap from an untrapped square");
			grid[location].TrapState = Maybe.Nothing;
			channelHandler.Send_DescribeTrap(location, Maybe.Nothing, Maybe.Nothing);
		}

        // Plays an animation associated with the trap.
		public void PlayTrapAnimation(Index2 location)
		{
			channelHandler.Send_PlayTrapAnimation(location);
		}

		// Instructs the trap coordinator at this location to run only because a new thing got there.
		private void TriggerTrap(Index2 location, bool marcherEnteredSquareJustNow)
		{
			// The square is indexed before the bounds check, so callers must pass an on-grid
			// location.
			if (!grid[location].TrapState.HasValue) {
				return;
			}
			Verify.Require(grid.ContainsIndex(location), "traps cannot exist outside the grid");
			Verify.Require(grid[location].Item.HasValue, "traps cannot be triggered without a marcher present");

			IW_BattlefieldSquare square = grid[location];
			IW_TrapState trap = square.TrapState.Value;
			IW_Entity marcher = square.Item.Value;

			Verify.Require(players.ContainsKey(marcher.OwnerPlayerID), "marcher is owned by nonexistent player");
			trap.Type.TrapTriggered(this, location, marcher, players[marcher.OwnerPlayerID], trap, marcherEnteredSquareJustNow);
		}

		// Revalidates, and then executes, the requested card.
		// Note that there is a large amount of code here, even though it is the implementation of just one statement in PlayCard.  This is because this method is also used to execute the magic to simulate playing the card proper.
		private void RunPendingAction(IW_PendingBattlefieldAction pendingAction) {
			Maybe<IW_Player> maybePlayer = players.Get(pendingAction.PlayerID);
			if(maybePlayer.HasValue) {
				IW_Player player = maybePlayer.Value;
				
                bool pendingActionWasValid = true;
				// Re-validated at run time because a queued card may have left the hand or lost
				// its targets since it was played.
				if (pendingActionWasValid && !Utility.GetValuesFromMaybes(player.CardsInHand).Contains(pendingAction.PendingCard)) {
					pendingActionWasValid = false;
				}
				if (pendingActionWasValid && pendingAction.PendingCard.Type.TargetEnumerators.Length != pendingAction.Targets.Length) {
					pendingActionWasValid = false;
				}

				if (pendingActionWasValid) {
					for (int i = 0; i < pendingAction.PendingCard.Type.TargetEnumerators.Length; i++) {
						IEnumerable<IW_IBattlefieldTarget> possibleTargets = pendingAction.PendingCard.Type.TargetEnumerators[i](pendingAction.PendingCard.Type, this, player, pendingAction.Targets.Take(i));
						if (!possibleTargets.Contains(pendingAction.Targets[i])) {
							pendingActionWasValid = false;
							break;
						}
					}
				}
				if (pendingActionWasValid) {
					var action = pendingAction.GetAction();
					pendingActionWasValid = action(this, player, pendingAction.Targets);
				}

				if (pendingActionWasValid) {
					player.DiscardFromHandBecauseItWasPlayed(pendingAction.PendingCard);
				}
				else {
					// Invalid actions refund the cost already paid in PlayCard.
					player.AddActionPoints(pendingAction.PendingCard.Type.Cost.Or(0), false);
				}

				channelHandler.Send_PlayCardResponse(player, pendingAction.PendingCard.CardHandle, pendingActionWasValid);
				if (pendingActionWasValid) {
					if (pendingAction.PendingCard.Type.Suit == CardSuit.Action || pendingAction.PendingCard.Type.Suit == CardSuit.Part) {
						foreach (IW_IBattlefieldTarget target in pendingAction.Targets) {
							if (target is IW_BattlefieldTargetEntity) {
								IW_Entity targetLocation = (target as IW_BattlefieldTargetEntity).Entity;
								channelHandler.Send_DescribeActionPlayed(pendingAction.PendingCard.Type, targetLocation);
								break;
							}
						}
					}
				}
			}
			else {
				Verify.Warn("cannot run pending action from nonexistent player");
			}
		}

		#endregion

		#region Compound Background Operations

		// Places a marcher from its storage area onto the battlefield.
		public void DeployMarcher(Index2 location, IW_Entity thing, bool useAlternateDeployAnimation, bool playDeploySound, bool preventDeployAnimation)
		{
			Verify.Require(grid.ContainsIndex(location), "cannot deploy to index outside battlefield");
			Verify.Require(!grid[location].Item.HasValue, "cannot deploy to occupied location");
			grid[location].Item = Maybe.Just(thing);

			// The unit is placed on the grid before the trap runs, because TriggerTrap requires a
			// unit on the square.
			TriggerTrap(location, true);

			FlagUnitAsChanged(thing);
			channelHandler.Send_AddUnit(thing, useAlternateDeployAnimation, playDeploySound, preventDeployAnimation);
            TriggerAchievementEvent(AchievementEventType.UnitDeployed, thing, Maybe.Nothing, Maybe.Nothing);

            DeployAnimation deployAnimation = useAlternateDeployAnimation ? thing.MarcherAspect.MarcherStats.Marcher.AlternateDeployAnimation : thing.MarcherAspect.MarcherStats.Marcher.DeployAnimation;
            // An empty event that lasts as long as the deploy animation, so later events queued
            // after a block wait for the animation to finish.
            QueueBattlefieldEvent(IW_AnimConstants.DeployDurations[deployAnimation], new IW_CustomEvent("deploy delay", Utility.NullAction));

            if (thing.MarcherAspect.MarcherStats.Marcher.ExtraDeployAnimation.HasValue)
            {
                this.PlayAnimation(thing, thing.MarcherAspect.MarcherStats.Marcher.ExtraDeployAnimation.Value);
            }
		}

		// Equips the marcher with the new weapon.
		public void EquipMarcher(IW_Entity thing, IW_CardType card) 
		{
            if (thing.MarcherAspect.Equip(card))
            {
                channelHandler.Send_DescribeEquipSame(card, thing);
            }

			FlagUnitAsChanged(thing);
			// Equipment that is removed on movement stops the unit, so it stays equipped.
			if (card.Equipment.RemovedWhenUnitMoves) {
				StartOrStopMarcher(thing, StopOrGo.Stop);
			}
			if (!card.Equipment.SuppressEquipAnimation) {
				PlayAnimation(thing, card.Equipment.EquipAnimation.Or(card.Equipment.Slot == EquipmentSlot.Primary ? Animation.UnitEquipsPrimary : Animation.UnitEquipsSecondary));
			}

			Maybe<Index2> position = GetPositionOfEntity(thing);
			if (position.HasValue) {
				Index2 positionIndex = position.Value;
				// The trap under the unit re-runs with the new equipment, flagged as not a fresh
				// entry.
				TriggerTrap(positionIndex, false);
			}
		}

		// Removes the marcher from the grid.  Probably you should kill the marcher if you have that power.  (Maybe that is the only way to do this.)
        public void RemoveMarcherFromGrid(IW_Entity thing, Maybe<Animation> animation)
		{
            Maybe<Index2> position = GetPositionOfEntity(thing);
			if (position.HasValue && animation.HasValue) {

                Animation animationValue = animation.Value;
                // These four animations play on the unit itself, and every other death animation
                // plays on the square.
                if(animationValue != Animation.UnitDiesGenerically && animationValue != Animation.UnitDiesByTrample && animationValue != Animation.UnitWalksOffScreen && animationValue != Animation.UnitDiesGenerically_HackForIroncladTrample)
                    PlayAnimation(position.Value, animation.Value);
                else
                    PlayAnimation(thing, animation.Value);

            }
            // The removal is sent to clients even when the unit is not on the grid.
            channelHandler.Send_RemoveUnit(thing);
            if (position.HasValue) {
				grid[position.Value].Item = Maybe.Nothing;
			}
            else {
                Verify.Warn("should not remove unit that is not present on the battlefield");
            }
		}

		// Damages a marcher.
		public void DamageMarcher(IW_Entity thing, int damage, Animation hitAnimation, bool bypassInvulnerabilityAndArmor, Maybe<TeamChoice> damageInflictingTeam, bool setsUnitsOnFire)
		{
			// Negative damage heals, ignores armor, invulnerability and team, and never marks the
			// unit for death.
			if(damage < 0)
			{
				thing.MarcherAspect.TakeDamage(damage);
				PlayAnimation(thing, hitAnimation);
				return;
			}
			if (damage > 0) {
				// Damage from the unit's own team is ignored entirely, with no animation.
				if (!damageInflictingTeam.ValueEquals(thing.MarcherAspect.Team)) {
					if (!bypassInvulnerabilityAndArmor && thing.MarcherAspect.Invulnerable) {
						Animation invulnerabilityAnimation = thing.MarcherAspect.MarcherStats == IW_CardTypes.Dmitry ? Animation.UnitDeflectsHitViaInvulnerability : Animation.UnitDeflectsHit;
						PlayAnimation(thing, invulnerabilityAnimation);
                        TriggerAchievementEvent(AchievementEventType.UnitDeflectsDamageUsingArmor, thing, Maybe.Nothing, Maybe.Nothing);

                    }
                    else if (!bypassInvulnerabilityAndArmor && damage == 1 && thing.MarcherAspect.Armored) {
						PlayAnimation(thing, Animation.UnitDeflectsHit);
                        TriggerAchievementEvent(AchievementEventType.UnitDeflectsDamageUsingArmor, thing, Maybe.Nothing, Maybe.Nothing);
                    }
                    else {
						thing.MarcherAspect.TakeDamage(damage);
						PlayAnimation(thing, setsUnitsOnFire ? Animation.UnitHitByFire : hitAnimation);
						if (thing.MarcherAspect.CurrentHealth <= 0 && setsUnitsOnFire && thing.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
							PlayAnimation(thing, Animation.UnitSetOnFire);
						}

						// Units destroyed during the react phase are marked for death right away.
						if (inReactPhaseOrEndOfReactPhase && thing.MarcherAspect.CurrentHealth == 0 && thing.MarcherAspect.RedundantSystems == 0) {
							if ((hitAnimation == Animation.UnitHitByArtillery || hitAnimation == Animation.UnitHitByDmitryFlyby) && thing.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) { 
								this.MarkForDeath(thing, Animation.UnitDiesByTrample, 0f);
							}
							else {
								this.MarkForDeath(thing, Animation.UnitDiesGenerically, 0f);
							}
						}
					}
				}
			}
			else {
				PlayAnimation(thing, hitAnimation);
			}
		}

		// Determines whether a marcher can jump from one square to another, and what will happen (e.g. run into somethingm, get pushed, etc.)
		// The simulation code also uses this interface to move units around, since there is a lot of logic that could potentially go into this method.
		// Semantics of movements are documented in the implementation.
		public bool IsMarcherMoveValid(IW_Entity thing, Index2 movement, bool allowPushing) {
			// Passing Nothing as the effect interface makes MoveMarcher a dry run that reports
			// whether the move would succeed without changing anything.
			return MoveMarcher(this, Maybe.Nothing, thing, movement, allowPushing, MoveFlags.None);
		}

        /*
		 * Moves a marcher around, factoring in pushing, trampling, entering bases, entering spawn areas, etc.
		 */
        public static bool MoveMarcher(IW_IBattlefieldMiniQueries queryInterface, Maybe<IW_Battlefield> effectInterface, IW_Entity thing, Index2 movement, bool allowPushing, MoveFlags moveFlags) {
			// Immobile units can't move.
			if (thing.MarcherAspect.Immobile) {
				return false;
			}

			// Ensure the destination is valid, etc.
			Maybe<Index2> position = queryInterface.GetPositionOfEntity(thing);
			if (!position.HasValue) {
				return false;
			}
			Verify.Expect(movement != Index2.Zero, "marchers should not move zero squares");

			Index2 nextPosition = position.Value + movement;
			IW_CardType entityCardType = thing.MarcherAspect.MarcherStats;
			if (queryInterface.IsGridLocationValid(nextPosition)) {
				// Normal movement to a square on the battlefield.
				if (queryInterface.GetSquare(nextPosition).HasValue) {
					IW_BattlefieldSquare square = queryInterface.GetSquare(nextPosition).Value;
					
					// Mines, ditches, etc., generally end a jump early.
					Maybe<IW_TrapState> trapAtDestination = square.TrapState;
					if (trapAtDestination.HasValue) {
						// The Warehouse Sentry passes traps that block bots.
						if (trapAtDestination.Value.Type.BlocksBots && entityCardType.Suit == CardSuit.Ironclad && entityCardType != IW_CardTypes.WarehouseSentry) {
							return false;
						}
						if (trapAtDestination.Value.Type.BlocksInfantry && entityCardType.Suit == CardSuit.Infantry) {
							return false;
						}
					}

					// Running into somebody else can cause damage or set the other unit to move, etc.
					Maybe<IW_Entity> thingInNextSquare = square.Item;
					if (thingInNextSquare.HasValue) {
						// A trample removes the unit in front and then continues the move into its
						// square.
						if (thing.CanTrampleOtherUnit(thingInNextSquare.Value)) {
							if(effectInterface.HasValue) {
								effectInterface.Value.TriggerAchievementEvent(AchievementEventType.UnitKillsOtherUnitWithTrample, thing, thingInNextSquare.Value, Maybe.Nothing);
								effectInterface.Value.TriggerAchievementEvent(AchievementEventType.UnitKilled, thingInNextSquare.Value, Maybe.Nothing, Maybe.Nothing);
                                effectInterface.Value.IncrementShootoutPointsForUnit(thingInNextSquare.Value);
                                Animation animationOfNextUnit = thingInNextSquare.Value.MarcherAspect.MarcherStats.Suit != CardSuit.Infantry ? Animation.UnitDiesByTrample : Animation.UnitDiesGenerically;

								effectInterface.Value.RemoveMarcherFromGrid(thingInNextSquare.Value, animationOfNextUnit);
							}
						}
						else {
							// This allows control for Entrenched style bot friends.
							if (!allowPushing || !thing.MarcherAspect.CanPushBots || entityCardType.Suit != CardSuit.Ironclad || thingInNextSquare.Value.MarcherAspect.MarcherStats.Suit != CardSuit.Ironclad || thingInNextSquare.Value.MarcherAspect.CanPushBots || !thing.IsEnemyOf(thingInNextSquare.Value)) {
								return false;
							}

							// The pushed unit moves first with pushing disabled, so pushes never
							// chain beyond one unit.
							if (!MoveMarcher(queryInterface, effectInterface, thingInNextSquare.Value, movement, false, MoveFlags.Pushed)) {
								return false;
							}
						}
					}

					if(effectInterface.HasValue) {
						// Nothing is written during dry runs, so the validation path has no side
						// effects.
						effectInterface.Value.grid[position.Value].Item = Maybe.Nothing;
						effectInterface.Value.grid[nextPosition].Item = Maybe.Just(thing);

                        // Jetpack moves take 0.25 s per square of Manhattan distance; a 3-square
                        // hop takes 0.75 s. All other moves take the 0.75 s move-phase length.
                        float moveDuration = (moveFlags.HasFlag(MoveFlags.Jetpack) ? (SecondsPerSquareForSpecialMove * position.Value.ManhattanDistanceTo(nextPosition)) : SecondsForMovePhase);

                        effectInterface.Value.channelHandler.Send_MoveMarcher(
							thing, 
							position.Value, 
							nextPosition,
                            moveDuration,
                            moveFlags);
						effectInterface.Value.FlagUnitAsChanged(thing);

                        // Only React-Phase moves hold the timeline, so card effects play out in
                        // order.
                        if (effectInterface.Value.InReactPhase)
                        {
                            float fixedDuration = (entityCardType == IW_CardTypes.JetpackChassis ? IW_AnimConstants.JetpackFixedMoveDuration : 0f);
                            effectInterface.Value.QueueBattlefieldEvent(moveDuration + fixedDuration, new IW_CustomEvent("move delay", Utility.NullAction));
                        }

						// Run traps, for special cases where units get there e.g. jump.
						effectInterface.Value.TriggerTrap(nextPosition, true);

						// Units that move have some equipment unequipped.
						foreach (EquipmentSlot slot in thing.MarcherAspect.Equipment.Where(kvp => kvp.Value.Card.Equipment.RemovedWhenUnitMoves).Select(kvp => kvp.Key).ToArray()) {
							thing.MarcherAspect.Unequip(slot);
							effectInterface.Value.PlayAnimation(thing, slot == EquipmentSlot.Primary ? Animation.UnitUnequipsPrimary : Animation.UnitUnequipsSecondary);
						}

						// Moving into spawn area revokes control
						if (effectInterface.Value.IsMarcherInEnemySpawnArea(thing) && thing.MarcherAspect.Control == StopOrGo.Stop) {
							effectInterface.Value.StartOrStopMarcher(thing, StopOrGo.Go);
						}

						if (entityCardType.Marcher.CoalPowered && thing.MarcherAspect.Fuel > 0) {
							thing.MarcherAspect.Fuel--;
						}
					}
					return true;
				}
			}

			// Walking off opponent's edge of the battlefield.
            Maybe<TeamChoice> toTeam = queryInterface.GetTeamWhoOwnsBaseAt(nextPosition);

            // Backwards movers score at the opposite edge.
            if (toTeam.HasValue && thing.MarcherAspect.MarcherStats.Marcher.MovesBackward) {
                toTeam = toTeam.Value.Opposite();
            }

            // Allied bases do not consume marchers, and some marchers never walk off.
            if (toTeam.HasValue && (toTeam.Value != thing.MarcherAspect.Team) && !thing.MarcherAspect.MarcherStats.Marcher.PreventWalkOff)
            {
                if (effectInterface.HasValue)
                {
                    if (thing.MarcherAspect.EffectiveVictory > 0)
                    {
                        effectInterface.Value.AwardVictoryPoints(thing.MarcherAspect.Team, thing.MarcherAspect.EffectiveVictory, nextPosition.J, thing, IW_Creator.Instance().GlobalConfig.VictoryExplosionDelay);
                        effectInterface.Value.TriggerAchievementEvent(AchievementEventType.UnitScoresVictoryPointsByWalkingOff, thing, Maybe.Nothing, Maybe.Nothing);
                    }

                    if (thing.MarcherAspect.MarcherStats.Marcher.RaidActionPoints > 0)
                    {
                        Maybe<IW_Player> owningPlayer = effectInterface.Value.players.Get(thing.OwnerPlayerID);
                        if (owningPlayer.HasValue)
                        {
                            owningPlayer.Value.AddActionPoints(thing.MarcherAspect.MarcherStats.Marcher.RaidActionPoints, true);
                            effectInterface.Value.PlayAnimation(thing, Animation.UnitGrantsAP);
                        }
                    }

                    if (thing.MarcherAspect.MarcherStats.Marcher.OnScoreGrantDamageBonus)
                    {
                        IW_MarcherAndLocation[] marchersToBuff = queryInterface.GetOtherFriendlyMarchers(thing).Where(x => x.Marcher.IsInfantryOrEquippableIronclad()).ToArray();
                        for (int index = 0; index < marchersToBuff.Length; index++)
                        {
                            IW_MarcherAndLocation other = marchersToBuff[index];
                            other.Marcher.MarcherAspect.ActivateAura(IW_AuraTypes.JagerDamageBonus);
                            effectInterface.Value.FlagUnitAsChanged(other.Marcher);
                            effectInterface.Value.PlayAnimation(other.Marcher, Animation.UnitBuffed);
                        }

                        if (marchersToBuff.Length > 0)
                        {
                            effectInterface.Value.PlaySound(Sound.TacticalAdvantage);
                        }
                    }
                        
                    if (thing.MarcherAspect.MarcherStats == IW_CardTypes.Dmitry)
                    {
						effectInterface.Value.dmitryJetAttackLane = nextPosition.J;
						effectInterface.Value.CanPlayDmitry = false;
					}

                    effectInterface.Value.RemoveMarcherFromGrid(thing, Animation.UnitWalksOffScreen);
                    effectInterface.Value.UnitsWalkedOffBattlefield.Add(thing.MarcherAspect.MarcherStats);
                }
				return true;
			}

			return false;
		}

		// Gives the team the given amount of victory points, and stimulates the display of them on the battlefield's scoreboard.
		public void AwardVictoryPoints(TeamChoice team, int victoryPoints, Maybe<int> targetLane, IW_Entity thing, float explosionDelay = 1) {
			teamVictoryPoints[team] += victoryPoints;
           
            // Each opposing player gains AP per point scored, halved with integer division when
            // there are several opponents. With a bonus of 3 and two opponents, each gets 1 AP per
            // point.
            IW_Player[] opponents = this.players.Values.Where(x => x.Team != team).ToArray();
            int apBonus = IW_GameConstants.ActionPointBonusPerVictoryPoint;
            if (opponents.Length > 1)
            {
                apBonus /= 2;
            }

            foreach (IW_Player opponent in opponents)
            {
                opponent.AddActionPoints(apBonus * victoryPoints, true);
            }

            for (int x = 0; x < victoryPoints; x++)
            {
                TriggerAchievementEvent(AchievementEventType.TeamScoresVictoryPoint, Maybe.Nothing, Maybe.Nothing, team);
            }

			this.channelHandler.Send_ShowTeamGainingVictoryPoints(team, victoryPoints, targetLane, explosionDelay, thing);
			this.VaryingInformationChanged = true;
		}

		// Removes the given amount of victory points, and stimulates both the display of them on the battlefield's scoreboard as well as an explosion.
		public void RemoveVictoryPoints(TeamChoice team, int victoryPoints) {
            // Removal is clamped to the current total, so scores never go negative and the
            // reported loss matches the actual change.
            victoryPoints = Math.Min(this.teamVictoryPoints[team], victoryPoints);
			teamVictoryPoints[team] -= victoryPoints;

			channelHandler.Send_ShowTeamLosingVictoryPoints(team, victoryPoints);
			VaryingInformationChanged = true;
		}

		public bool MarkForDeath(IW_Entity marcher, Animation animation, float deathDelay)
        {
			// A unit is queued for death at most once, however many lethal hits it takes.
			if (!marcher.MarcherAspect.MarkedForDeath) {
				unitsKilledThisTurn.Add(marcher);
				QueueBattlefieldEvent(deathDelay, new IW_KillEvent { LostUnit = marcher, Animation = animation });
				marcher.MarcherAspect.MarkedForDeath = true;
				return true;
			}
			return false;
		}

		#endregion

		#region Game Logic: Battlefield Animations

		// Adds fuel to the given marcher.
		public void AddFuel(IW_Entity thing, int fuelAmount) {
			if(thing.MarcherAspect.MarcherStats.Marcher.CoalPowered)
			{
				thing.MarcherAspect.Fuel += fuelAmount;
				FlagUnitAsChanged(thing);
			}
		}

		#endregion

        #region Query Battlefield Information

        // Gives information about the mission that won't change for the whole battle.
        public IW_FixedGameInformation GetFixedInformation() {
            return fixedGameInformation;
        }

        // Returns information about the mission that will change as a result of the player having done something.
        public IW_VaryingGameInformation GetVaryingInformation() {
            // Reading the varying information clears the change flag, so each change is sent once.
            VaryingInformationChanged = false;

            var playerInformation = new Dictionary<int, IW_VaryingPlayerInformation>();
            foreach (KeyValuePair<int, IW_Player> pair in players) {
                playerInformation.Add(pair.Key, pair.Value.GetVaryingInfo());
            }

			// The victory and shootout dictionaries are passed directly, not copied.
			return new IW_VaryingGameInformation(fixedGameInformation) {
                PlayerInformation = playerInformation,
				Paused = Paused,
                TeamVictoryPoints = teamVictoryPoints,
                PendingDeployPreviews = pendingDeployPreviews.ToArray(),
                TeamShootoutPoints = teamShootoutPoints,
            };
        }

		// Must be called when each variable in the above class is altered.  Simple but acts as a reminder.
        public void FlagVaryingInformationAsChanged() {
            VaryingInformationChanged = true;
        }

		public void FlagUnitAsChanged(IW_Entity unit) {
			changedUnits.Add(unit);
		}

        // Returns an array of all the units that have been changed since the last call to "describe deltas units."
        public IW_Entity[] GetChangedUnits() {
            // Returns the changes and clears the set, so each change is reported once.
            var changes = changedUnits.ToArray();
            changedUnits.Clear();
            return changes;
        }

		// Returns the variable state information for a single unit.
        public Maybe<IW_VaryingEntityInformation> DescribeUnit(IW_Entity unit) {
            Maybe<Index2> position = GetPositionOfEntity(unit);
            if (position.HasValue) {
                IW_VaryingEntityInformation info = unit.DescribeUnit();
                info.Position = position.Value;
                return info;
            }

            return Maybe.Nothing;
        }
		#endregion

		#region Animation / Sound Playing
		/// <summary>
		/// The methods below are called to send this information to the client.
		/// </summary>

		// Plays a normal unit animation.
		public void PlayAnimation(Index2 location, Animation animation)
        {
			channelHandler.Send_PlayAnimation(location, animation);
		}

		// Plays the animation for the airship bombing squares in the given locations.
		public void PlayAirshipBombardmentAnimation(IEnumerable<Index2> locationsHit) {
			channelHandler.Send_PlayAirshipBombardmentAnimation(locationsHit);
		}

		public void IncreaseActionPointsStatistic(int actionPointsGained)
		{
			this.statTrackerActionPoints += actionPointsGained;
		}
		
		/// <summary>
		/// Inform the client of an achievement which will be attributed to that client.
		/// </summary>
		public void TriggerAchievementEvent(AchievementEventType type, Maybe<IW_Entity> source, Maybe<IW_Entity> target, Maybe<TeamChoice> team)
		{
            // Note that there might be achievement events that are sent and not received, e.g. UnitDeflectsDamageUsingArmor is often fired on the server but not on the client.
            channelHandler.Send_DescribeAchievementEvent(type, source, target, team);
		}

        // Informs players of the end of the game.  Also makes them go play the end game cutscene or not.
        private void SendEndOfGameInformationToPlayers(Maybe<TeamChoice> winningTeam, bool showTutorialFailureHint) {
            bool shouldShowStoryAfterMission = false;
            if (this.GameMode == GameMode.Skirmish || this.GameMode == GameMode.GrudgeMatch)
            {
                // A story after the mission is offered only in Skirmish and Grudge Match, and only
                // when the side opposing OpponentTeam wins.
                if (winningTeam.ValueEquals(this.Mission.OpponentTeam.Opposite()))
                {
                    shouldShowStoryAfterMission = true;
                }
            }

			foreach (IW_Player player in players.Values) {
				channelHandler.Send_EndGameInformation(player, new IW_PostBattleReport {
                    WinningTeam = winningTeam,
					HadTeammate = player.HasTeammate,
					GameMode = this.GameMode,
					YourTeam = player.Team,
					ShowTutorialFailureHint = showTutorialFailureHint,
                    StoryToShowAfterMission = shouldShowStoryAfterMission ? this.storyToShowAfterMission : Maybe.Nothing,
				});
			}
        }

        public void PlayAnimation(IW_Entity entity, Animation animation)
        {
            channelHandler.Send_PlayAnimation(entity, animation);
        }

        public void PlaySound(Sound sound)
        {
            this.channelHandler.Send_PlaySound(sound);
        }

        // Plays a sound just for one player.
        public void PlaySound(Sound sound, IW_IPlayerQueries playerToPlayFor)
        {
            this.channelHandler.Send_PlaySound(sound, playerToPlayFor);
        }

        #endregion
    }
}
