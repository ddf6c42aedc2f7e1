/*
 * Hosts one battle between the lobby's clients and an IW_Battlefield it creates. The constructor
 * builds the battlefield from the lobby game info and gives humans their lobby decks. Joined and
 * Left track client proxies by player ID, and Receive checks each message's battle key and sender
 * before dispatching it by type to the player's commands. Update, called every tick, drives setup,
 * turn start and the simulation, then pushes changed units, status and per-player action point
 * progress. The battlefield calls back into the public Send_ methods, which go either to every
 * joined proxy or only to one player's proxy; players are found by matching a proxy's SteamID to a
 * lobby client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// Host-side channel of one battle. Owns the battlefield, applies client requests to it and
	/// its players, and sends the battlefield's callbacks to the clients. Artificial players have
	/// no client; the battlefield drives them itself.
	/// </summary>
	public sealed class IW_BattleChannelHandler
	{
		public sealed class LaunchParameters
		{
			public IW_LobbyGameInfo GameInfo;
			/// <summary>
			/// Both humans and artificial players are listed here; the handler keeps this list and
			/// looks up battlefield players by each entry's ID.
			/// </summary>
			public List<IW_LobbyClientInfo> LobbyClients;
		}

		private readonly IW_Battlefield battlefield;
		private readonly List<IW_LobbyClientInfo> lobbyClients;
		/// <summary>
		/// Holds only humans who have joined, keyed by player ID; SendToAll and SendTo reach
		/// nothing else, so artificial players and absent humans receive no messages.
		/// </summary>
		private readonly Dictionary<int, IW_ClientProxy> clients = new Dictionary<int, IW_ClientProxy>();
		/// <summary>
		/// Entries are added on Joined and never removed, so AllPlayersJoined stays true after a
		/// human leaves.
		/// </summary>
		private readonly HashSet<int> playersJoined = new HashSet<int>();
		/// <summary>
		/// Filled by SkipMissionIntro messages; Update waits for every human ID to appear here
		/// before starting turns.
		/// </summary>
		private readonly HashSet<int> playersPastIntro = new HashSet<int>();
		/// <summary>
		/// The NextActionPointProgress last sent to each player, so Update sends progress only when
		/// it changes.
		/// </summary>
		private readonly Dictionary<int, float> actionPointProgressSent = new Dictionary<int, float>();
		/// <summary>
		/// Set by Terminate; Update turns it into ChannelOperation.Terminate on its next call.
		/// </summary>
		private bool terminated;

		public IW_BattleChannelHandler(LaunchParameters launchParameters)
		{
			this.lobbyClients = launchParameters.LobbyClients;
			// The battlefield gets this handler so it can call the public Send_ methods as the
			// game changes.
			this.battlefield = new IW_Battlefield(this, launchParameters.GameInfo.Mission, launchParameters.GameInfo.GameMode, this.lobbyClients);
			// Every battle message from a client carries this key, so it reaches only this battle.
			this.battlefield.GetFixedInformation().NetworkKeyForBattle = Global.Platform.CreateRandomID();
			// Artificial players got their decks from their configuration; humans bring theirs
			// from the lobby.
			foreach (var client in this.lobbyClients.Where(x => !x.IsArtificialPlayer))
			{
				var player = this.battlefield.Players[client.ID];
				// Both decks are kept for the deck selection dialog; the first is applied now if
				// the lobby gave one, and SelectDeck can switch to the second later.
				player.DeckChoices = Tuple.Create(client.Deck, client.SecondDeck);
				client.Deck.Act(deck => player.SetDeck(deck.Cards));
			}
		}

		public bool AllPlayersJoined
		{
			// All is true on an empty sequence, so a battle with no human clients counts as fully
			// joined at the first Update.
			get { return this.HumanPlayerIDs.All(this.playersJoined.Contains); }
		}

		public bool MatchHasEnded
		{
			get { return this.terminated; }
		}

		private IEnumerable<int> HumanPlayerIDs
		{
			get { return this.lobbyClients.Where(x => !x.IsArtificialPlayer).Select(x => x.ID); }
		}

		public IW_FixedGameInformation GetFixedGameInformation()
		{
			return this.battlefield.GetFixedInformation();
		}

		public bool PlayersAreOnTheSameTeam(IW_ClientProxy a, IW_ClientProxy b)
		{
			var playerA = this.GetPlayer(a);
			var playerB = this.GetPlayer(b);
			// False when either proxy matches no lobby client, rather than comparing teams that
			// cannot be found.
			return playerA.HasValue && playerB.HasValue && playerA.Value.Team == playerB.Value.Team;
		}

		public void Joined(IW_ClientProxy clientProxy, bool isHost)
		{
			// A proxy that matches no lobby client is not recorded; joining again for the same
			// player replaces the stored proxy.
			this.GetPlayer(clientProxy).Act(player =>
			{
				this.clients[player.PlayerID] = clientProxy;
				this.playersJoined.Add(player.PlayerID);
			});
			// Flagged even for an unmatched proxy, so the next Update resends the status to
			// everyone joined.
			this.battlefield.FlagVaryingInformationAsChanged();
		}

		/// <summary>
		/// The battle ends when its last human client leaves.
		/// </summary>
		public void Left(IW_ClientProxy clientProxy)
		{
			var player = this.GetPlayer(clientProxy);
			// Remove is false for a player that never joined or has already left, so a stray or
			// repeated Left cannot end the battle; only the removal that empties the table does.
			if (player.HasValue && this.clients.Remove(player.Value.PlayerID) && this.clients.Count == 0)
			{
				this.Terminate();
			}
		}

		/// <summary>
		/// Each line runs only for its own message type, as in the lobby channel.
		/// </summary>
		public void Receive(IW_ClientProxy clientProxy, long networkKeyForBattle, IW_BattleServerMessage message)
		{
			var maybePlayer = this.GetPlayer(clientProxy);
			// The battle key is checked before any handling, and a sender who matches no lobby
			// client is dropped the same way.
			if (networkKeyForBattle != this.GetFixedGameInformation().NetworkKeyForBattle || !maybePlayer.HasValue)
			{
				Verify.Warn("BattleServerMessage not meant for this battle: ", message);
				return;
			}
			var player = maybePlayer.Value;
			Utility.SwitchOnType(message, (IW_BattleServerMessage.PlayCard x) => { this.Handle_PlayCard(player, x); });
			// Ignored when RemoteID names no entity in the population.
			Utility.SwitchOnType(message, (IW_BattleServerMessage.StartOrStopMarcher x) => { this.battlefield.Population.GetEntityByID(x.RemoteID).Act(marcher => player.Commands.StartOrStopMarcher(marcher, x.Control)); });
			Utility.SwitchOnType(message, (IW_BattleServerMessage.RequestPauseOrResume x) => { player.Commands.RequestPauseOrResume(x.Paused); });
			Utility.SwitchOnType(message, (IW_BattleServerMessage.SkipMissionIntro x) => { this.playersPastIntro.Add(player.PlayerID); });
			Utility.SwitchOnType(message, (IW_BattleServerMessage.SelectDeck x) => { this.Handle_SelectDeck(player, x); });
			// The hand is sent again only when RecycleCard reports success.
			Utility.SwitchOnType(message, (IW_BattleServerMessage.RecycleCard x) => { if (player.RecycleCard(x.Points)) { this.Send_DescribeHand(player); } });
			Utility.SwitchOnType(message, (IW_BattleServerMessage.Left x) =>
			{
				// Sent straight to the leaving proxy; Left then removes it and may end the battle.
				clientProxy.Send(new IW_BattleClientMessage.EndGamePrematurely());
				this.Left(clientProxy);
			});
		}

		/// <summary>
		/// The board is set up once every human has joined, and the turns start once every human
		/// has finished the mission intro.
		/// </summary>
		public ChannelOperation Update(float seconds)
		{
			// Tried on every Update until the battlefield reports SetupComplete, so a late joiner
			// only delays setup.
			if (!this.battlefield.SetupComplete && this.AllPlayersJoined)
			{
				this.battlefield.SetUpGame();
			}
			// Turns start only after setup and once every human ID has skipped the intro; the
			// Started check keeps this from running twice.
			if (this.battlefield.SetupComplete && !this.battlefield.Started && this.HumanPlayerIDs.All(this.playersPastIntro.Contains))
			{
				this.battlefield.StartTurns();
			}
			// The simulation advances on every call, including before setup is complete.
			this.battlefield.Update(seconds);

			var units = new IW_BattleClientMessage.DescribeUnits();
			// Units whose description comes back as Nothing are left out; all described changes go
			// out together in one message.
			foreach (var unit in this.battlefield.GetChangedUnits())
			{
				this.battlefield.DescribeUnit(unit).Act(info => units.EntityInformation[unit.ID] = info);
			}
			if (units.EntityInformation.Count > 0)
			{
				this.SendToAll(units);
			}
			if (this.battlefield.VaryingInformationChanged)
			{
				this.SendToAll(new IW_BattleClientMessage.DescribeStatus { GameInformation = this.battlefield.GetVaryingInformation() });
			}
			// Progress toward the next action point, in seconds of React Phase at the player's
			// current rate.
			foreach (var pair in this.clients)
			{
				var player = this.battlefield.Players[pair.Key];
				float lastSent;
				// The first Update for a player always sends, since nothing is stored yet; after
				// that an unchanged progress is skipped by exact float comparison.
				if (this.actionPointProgressSent.TryGetValue(pair.Key, out lastSent) && lastSent == player.NextActionPointProgress)
				{
					continue;
				}
				this.actionPointProgressSent[pair.Key] = player.NextActionPointProgress;
				float rate = this.battlefield.GetNumberOfActionPointsPerTurnForPlayer(player);
				// With SecondsForReactPhase 12 and 3 points per turn, each point takes 4 seconds,
				// so progress 0.25 sends 1 second elapsed and 3 remaining; a rate of 0 sends 0 and
				// 0.
				float secondsPerPoint = rate > 0 ? this.battlefield.SecondsForReactPhase / rate : 0f;
				// Clamped so progress past 1 reports all time elapsed and none remaining, instead
				// of a negative remainder.
				float progress = Math.Min(player.NextActionPointProgress, 1f);
				pair.Value.Send(new IW_BattleClientMessage.DescribeActionPointProgress
				{
					TimeElapsed = progress * secondsPerPoint,
					TimeRemaining = (1f - progress) * secondsPerPoint
				});
			}
			return this.terminated ? ChannelOperation.Terminate : ChannelOperation.KeepRunning;
		}

		public void Terminate()
		{
			this.terminated = true;
		}

		private void Handle_PlayCard(IW_Player player, IW_BattleServerMessage.PlayCard message)
		{
			var card = player.GetInstanceOfCardInHandByHandle(message.CardHandle);
			// Every packed target is unpacked first; the card is played only if its handle is in
			// the hand and every target resolves.
			var targets = message.Targets.Select(x => IW_PackedBattlefieldTarget.Unpack(this.battlefield.Population, x)).ToArray();
			if (card.HasValue && targets.All(x => x.HasValue))
			{
				player.Commands.PlayCard(card.Value, targets.Select(x => x.Value).ToArray());
			}
			else
			{
				// Only a rejection is answered from this method.
				this.Send_PlayCardResponse(player, message.CardHandle, false);
			}
		}

		private void Handle_SelectDeck(IW_Player player, IW_BattleServerMessage.SelectDeck message)
		{
			if (!this.battlefield.AcceptingDeckChanges)
			{
				// Requests outside the deck-change window are dropped without a reply.
				return;
			}
			// The flag changes even if the chosen slot is Nothing, in which case the current deck
			// stays as it was.
			player.FirstDeckSelected = message.FirstDeckSelected;
			(message.FirstDeckSelected ? player.DeckChoices.Item1 : player.DeckChoices.Item2).Act(deck => player.SetDeck(deck.Cards));
		}

		private Maybe<IW_Player> GetPlayer(IW_ClientProxy clientProxy)
		{
			// Matches the proxy's SteamID against the lobby list; a lobby entry whose SteamID is
			// Nothing never matches, since ValueEquals is false on Nothing.
			return this.lobbyClients.Where(x => x.SteamID.ValueEquals(clientProxy.SteamID)).SingleOrNothing().Apply(x => this.battlefield.Players[x.ID]);
		}

		private void SendToAll(IW_BattleClientMessage message)
		{
			foreach (var client in this.clients.Values)
			{
				client.Send(message);
			}
		}

		private void SendTo(IW_IPlayerQueries player, IW_BattleClientMessage message)
		{
			// Does nothing for a player with no joined proxy, such as an artificial player.
			this.clients.Get(player.PlayerID).Act(client => client.Send(message));
		}

		private void Send_DescribeActionPlayed(IW_CardType card, IW_Entity target, NotificationAnimationType type)
		{
			this.SendToAll(new IW_BattleClientMessage.DescribeActionPlayed { CardType = card, RemoteID = target.ID, Type = type });
		}

		public void Send_AddUnit(IW_Entity thing, bool useAlternateDeployAnimation, bool playDeploySound, bool preventDeployAnimation)
		{
			// The position is read with Value, which throws on Nothing, so the entity must already
			// be placed on the battlefield when this is called.
			this.SendToAll(new IW_BattleClientMessage.AddUnit
			{
				RemoteID = thing.ID,
				UnitCard = thing.MarcherAspect.MarcherStats,
				PlayerID = thing.OwnerPlayerID,
				Position = this.battlefield.GetPositionOfEntity(thing).Value,
				PlayAlternateDeployAnimation = useAlternateDeployAnimation,
				PlayDeploySound = playDeploySound,
				SwappedStorySprite = thing.UseSwappedStorySprite,
				PreventDeployAnimation = preventDeployAnimation
			});
		}

		public void Send_AddUnitPreview(IW_PendingDeployPreview preview)
		{
			this.SendToAll(new IW_BattleClientMessage.AddUnitPreview { pendingDeployPreview = preview });
		}

		public void Send_BeginStageTransition()
		{
			this.SendToAll(new IW_BattleClientMessage.BeginStageTransition());
		}

		public void Send_DescribeAchievementEvent(AchievementEventType type, Maybe<IW_Entity> source, Maybe<IW_Entity> target, Maybe<TeamChoice> team)
		{
			// Source and target entities are sent as their IDs; Nothing stays Nothing through
			// Apply.
			this.SendToAll(new IW_BattleClientMessage.DescribeAchievementEvent
			{
				Type = type,
				SourceMarcher = source.Apply(x => x.ID),
				TargetMarcher = target.Apply(x => x.ID),
				Team = team
			});
		}

		/// <summary>
		/// Pending, played and equip-same notices all travel as DescribeActionPlayed, told apart by
		/// its Type, which is how the client shows them on the unit.
		/// </summary>
		public void Send_DescribeActionPending(IW_CardType card, IW_Entity target)
		{
			this.Send_DescribeActionPlayed(card, target, NotificationAnimationType.Pending);
		}

		public void Send_DescribeActionPlayed(IW_CardType card, IW_Entity target)
		{
			this.Send_DescribeActionPlayed(card, target, NotificationAnimationType.Played);
		}

		public void Send_DescribeEquipSame(IW_CardType card, IW_Entity thing)
		{
			this.Send_DescribeActionPlayed(card, thing, NotificationAnimationType.EquipSame);
		}

		/// <summary>
		/// Only the owner sees the hand. The pushed-out flag is reported once, then cleared.
		/// </summary>
		public void Send_DescribeHand(IW_Player player)
		{
			this.SendTo(player, new IW_BattleClientMessage.DescribeHand
			{
				Cards = player.CardsInHand.ToArray(),
				CardPushedOutOfHand = player.CardPushedOutOfHand
			});
			player.CardPushedOutOfHand = false;
		}

		public void Send_DescribeTrap(Index2 location, Maybe<IW_TrapState> newState, Maybe<int> oldState)
		{
			this.SendToAll(new IW_BattleClientMessage.DescribeTrap { Position = location, Trap = newState, OldState = oldState });
		}

		public void Send_DescribeTurnProgress(int turnNumber, BattlefieldTurnPhase phase, float progress, float duration)
		{
			// Splits the phase duration by progress, as for action points: progress 0.5 of a
			// 20-second phase sends 10 seconds elapsed and 10 remaining.
			this.SendToAll(new IW_BattleClientMessage.DescribeTurnProgress
			{
				TurnNumber = turnNumber,
				CurrentTurnPhase = phase,
				TimeElapsed = progress * duration,
				TimeRemaining = (1f - progress) * duration
			});
		}

		public void Send_EndGameInformation(IW_Player player, IW_PostBattleReport report)
		{
			// Each player receives only their own report.
			this.SendTo(player, new IW_BattleClientMessage.EndGameInformation { Report = report });
		}

		public void Send_HideDeckSelectionDialog(IW_Player player)
		{
			this.SendTo(player, new IW_BattleClientMessage.HideDeckSelectionDialog());
		}

		public void Send_MoveMarcher(IW_Entity thing, Index2 from, Index2 to, float duration, MoveFlags flags)
		{
			this.SendToAll(new IW_BattleClientMessage.MoveMarcher { Marcher = thing.ID, OldPosition = from, NewPosition = to, Duration = duration, MoveFlags = flags });
		}

		/// <summary>
		/// The client plays the bombardment from a PlayAnimation of that kind, reading the squares
		/// hit from AdditionalExplicitLocations.
		/// </summary>
		public void Send_PlayAirshipBombardmentAnimation(IEnumerable<Index2> locationsHit)
		{
			this.SendToAll(new IW_BattleClientMessage.PlayAnimation
			{
				MarcherIDOrExplicitLocation = new Union2<long, Index2>(Index2.Zero),
				Animation = Animation.AirshipBombardment,
				AdditionalExplicitLocations = locationsHit.ToArray()
			});
		}

		public void Send_PlayAnimation(IW_Entity entity, Animation animation)
		{
			// The union carries either a marcher ID or a grid location; this overload sends the ID
			// and the next one the location.
			this.SendToAll(new IW_BattleClientMessage.PlayAnimation { MarcherIDOrExplicitLocation = new Union2<long, Index2>(entity.ID), Animation = animation });
		}

		public void Send_PlayAnimation(Index2 location, Animation animation)
		{
			this.SendToAll(new IW_BattleClientMessage.PlayAnimation { MarcherIDOrExplicitLocation = new Union2<long, Index2>(location), Animation = animation });
		}

		public void Send_PlayCardResponse(IW_Player player, int cardHandle, bool accepted)
		{
			this.SendTo(player, new IW_BattleClientMessage.PlayCardResponse { CardHandle = cardHandle, Success = accepted });
		}

		public void Send_PlaySound(Sound sound)
		{
			this.SendToAll(new IW_BattleClientMessage.PlaySound { Sound = sound });
		}

		public void Send_PlaySound(Sound sound, IW_IPlayerQueries playerToPlayFor)
		{
			// Plays the sound for one player only, through SendTo.
			this.SendTo(playerToPlayFor, new IW_BattleClientMessage.PlaySound { Sound = sound });
		}

		public void Send_PlayTrapAnimation(Index2 location)
		{
			this.SendToAll(new IW_BattleClientMessage.PlayTrapAnimation { Position = location });
		}

		public void Send_RemoveUnit(IW_Entity thing)
		{
			this.SendToAll(new IW_BattleClientMessage.RemoveUnit { RemoteID = thing.ID });
		}

		public void Send_ShowDeckSelectionDialog(IW_Player player)
		{
			// The dialog shows both deck choices and which one is currently selected.
			this.SendTo(player, new IW_BattleClientMessage.ShowDeckSelectionDialog
			{
				Deck = player.DeckChoices.Item1,
				SecondDeck = player.DeckChoices.Item2,
				FirstDeckSelected = player.FirstDeckSelected
			});
		}

		/// <summary>
		/// Points awarded with no unit behind them carry -1, which the client reads as no marcher.
		/// </summary>
		public void Send_ShowTeamGainingVictoryPoints(TeamChoice team, int victoryPoints, Maybe<int> targetLane, float explosionDelay, IW_Entity thing)
		{
			this.SendToAll(new IW_BattleClientMessage.ShowTeamGainingVictoryPoints
			{
				Team = team,
				VictoryPoints = victoryPoints,
				TargetLane = targetLane,
				ExplosionStartDelay = explosionDelay,
				Marcher = thing == null ? -1 : thing.ID
			});
		}

		public void Send_ShowTeamLosingVictoryPoints(TeamChoice team, int victoryPoints)
		{
			this.SendToAll(new IW_BattleClientMessage.ShowTeamLosingVictoryPoints { Team = team, VictoryPoints = victoryPoints });
		}
	}
}
