/*
 * Runs the server side of a game lobby. It tracks connected clients, routes each incoming lobby
 * message to a handler and sends lobby state back out. Per-player and mission state lives in an
 * IW_LobbyConfiguration, which calls back into this object through the IHandler methods at the end
 * so that changes are broadcast. Once a start request passes the readiness check, a nested battle
 * handler is created. While that handler exists, Update drives it and battle messages are
 * forwarded to it; it is dropped when it reports Terminate. Update also sends a keep-alive every
 * ten seconds, and the lobby ends once the host's player entry is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
	public sealed class IW_LobbyChannelHandler : IW_IServerChannel, IW_LobbyConfiguration.IHandler
	{
		/// <summary>
		/// The host's SteamID is fixed at construction; ClientIsHost compares each client against
		/// it to gate the mission and game-mode changes.
		/// </summary>
		private readonly SteamID host;
		private IW_LobbyConfiguration configuration;
		private HashSet<IW_ClientProxy> connectedClients = new HashSet<IW_ClientProxy>();
		private bool keepLobbyRunning = true;
		/// <summary>
		/// Starting at MinValue makes the first Update send a keep-alive straight away.
		/// </summary>
		private DateTime timeOfLastKeepAlive = DateTime.MinValue;
		private Maybe<IW_BattleChannelHandler> battleChannelHandler = Maybe.Nothing;

		public IW_LobbyChannelHandler(SteamID host)
		{
			// No clients are connected yet, so any broadcast the configuration makes while it is
			// set up here goes to an empty set.
			this.configuration = new IW_LobbyConfiguration(this, host);
			this.host = host;
			this.configuration.SetMission(IW_MissionTypes.NewGamePlus_SeattleWA);
		}

		public void Receive(IW_ClientProxy clientProxy, IW_LobbyServerMessage messageFromClient)
		{
			// ChooseGameMode is routed to Handle_ChooseOpponent, which sets the game mode.
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.ChooseDeck x) => { this.Handle_ChooseDeck(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.ChooseSecondDeck x) => { this.Handle_ChooseSecondDeck(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.ChooseMission x) => { this.Handle_ChooseMission(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.RequestStartGame x) => { this.Handle_RequestStartGame(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.MoveToTeam x) => { this.Handle_MoveToTeam(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.SetBusiness x) => { this.Handle_SetBusiness(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.ChooseGameMode x) => { this.Handle_ChooseOpponent(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.SendChatMessage x) => { this.Handle_SendChatMessage(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.DescribeMissionsBeaten x) => { this.Handle_DescribeMissionsBeaten(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.NestedBattleServerMessage x) => { this.Handle_NestedBattleServerMessage(clientProxy, x); });
			Utility.SwitchOnType(messageFromClient, (IW_LobbyServerMessage.RequestWelcome x) => { this.Handle_RequestWelcome(clientProxy, x); });
		}

		public void LobbyCreated(Maybe<SteamLobby> steamLobby)
		{
			// Do nothing.
		}

		public void Entered(IW_ClientProxy clientProxy)
		{
			this.connectedClients.Add(clientProxy);
			// A client that has just entered gets the same welcome data it would get by sending
			// RequestWelcome.
			this.Handle_RequestWelcome(clientProxy, new IW_LobbyServerMessage.RequestWelcome());
		}

		public void Left(IW_ClientProxy clientProxy)
		{
			// The running battle, if there is one, is told first. The player is then removed from
			// the configuration, and the proxy leaves the connected set last.
			this.battleChannelHandler.Act(x => x.Left(clientProxy));
			this.configuration.RemoveHumanPlayer(clientProxy.SteamID);
			this.connectedClients.Remove(clientProxy);
		}

		public ChannelOperation Update(float seconds)
		{
			if (this.battleChannelHandler.HasValue)
			{
				var battle = this.battleChannelHandler.Value;
				// A battle that ends returns the lobby to having no battle; the lobby itself keeps
				// running.
				if (battle.Update(seconds) == ChannelOperation.Terminate)
				{
					this.battleChannelHandler = Maybe.Nothing;
				}
			}
			var timeNow = DateTime.Now;
			// The ten-second keep-alive interval is measured with the wall clock, not with the
			// seconds passed in.
			if (timeNow - this.timeOfLastKeepAlive > TimeSpan.FromSeconds(10))
			{
				this.SendToAll(new IW_LobbyClientMessage.KeepAlive());
				this.timeOfLastKeepAlive = timeNow;
			}
			// keepLobbyRunning is cleared only in OnPlayerRemoved, when the removed player is the
			// host.
			return this.keepLobbyRunning ? ChannelOperation.KeepRunning : ChannelOperation.Terminate;
		}

		private void SendToAll(IW_LobbyClientMessage message)
		{
			foreach (var client in this.connectedClients)
			{
				client.Send(message);
			}
		}

		private Maybe<IW_ClientProxy> GetClientProxy(IW_LobbyClientInfo clientInfo)
		{
			return Utility.SingleOrNothing(this.connectedClients.Where(x => clientInfo.SteamID.ValueEquals(x.SteamID)));
		}

		private void Handle_SendChatMessage(IW_ClientProxy clientProxy, IW_LobbyServerMessage.SendChatMessage message)
		{
			// Truncates the text to MaximumChatMessageLength characters; a shorter message is left
			// unchanged.
			message.Message = message.Message.Substring(0, Math.Min(message.Message.Length, IW_GameConstants.MaximumChatMessageLength));
			var finalMessage = new IW_LobbyClientMessage.ReceiveChatMessage
			{
				Sender = clientProxy.SteamID,
				Message = message.Message,
				Target = message.Target
			};
			foreach (var client in this.connectedClients)
			{
				bool send = true;
				// Team chat is filtered only while a battle exists; with no battle, a team message
				// goes to every connected client. The sender is included in both cases.
				if (this.battleChannelHandler.HasValue && message.Target == ChatTarget.Team)
				{
					var battle = this.battleChannelHandler.Value;
					send = battle.PlayersAreOnTheSameTeam(clientProxy, client);
				}
				if (send)
				{
					client.Send(finalMessage);
				}
			}
		}

		private void Handle_ChooseDeck(IW_ClientProxy clientProxy, IW_LobbyServerMessage.ChooseDeck message)
		{
			this.configuration.SetPlayerDeck(clientProxy.SteamID, message.Deck);
		}

		private void Handle_ChooseSecondDeck(IW_ClientProxy clientProxy, IW_LobbyServerMessage.ChooseSecondDeck message)
		{
			this.configuration.SetPlayerSecondDeck(clientProxy.SteamID, message.Deck);
		}

		private void Handle_ChooseMission(IW_ClientProxy clientProxy, IW_LobbyServerMessage.ChooseMission message)
		{
			// Requests from anyone but the host are ignored without a reply.
			if (!this.ClientIsHost(clientProxy))
			{
				return;
			}
			this.configuration.SetMission(message.Mission);
		}

		private void Handle_ChooseOpponent(IW_ClientProxy clientProxy, IW_LobbyServerMessage.ChooseGameMode message)
		{
			if (!this.ClientIsHost(clientProxy))
			{
				return;
			}
			this.configuration.SetGameMode(message.GameMode);
		}

		private void Handle_RequestStartGame(IW_ClientProxy clientProxy, IW_LobbyServerMessage.RequestStartGame message)
		{
			// Readiness is checked for the requesting client's SteamID; if any problem is
			// reported, the request is dropped without a reply.
			var problem = this.configuration.IsMissionReadyToStart(clientProxy.SteamID);
			if (problem != ReasonWhyMissionCannotStart.NoProblem)
			{
				return;
			}
			this.StartGame();
		}

		private void Handle_MoveToTeam(IW_ClientProxy clientProxy, IW_LobbyServerMessage.MoveToTeam message)
		{
			this.configuration.AssignPlayerToTeam(clientProxy.SteamID, message.Team);
		}

		private void Handle_SetBusiness(IW_ClientProxy clientProxy, IW_LobbyServerMessage.SetBusiness message)
		{
			this.configuration.SetPlayerBusyStatus(clientProxy.SteamID, message.BusyStatus);
		}

		private void Handle_DescribeMissionsBeaten(IW_ClientProxy clientProxy, IW_LobbyServerMessage.DescribeMissionsBeaten message)
		{
			this.configuration.SetPlayerMissionsBeaten(clientProxy.SteamID, message.MissionsBeaten, message.StoriesSeen);
		}

		private void Handle_NestedBattleServerMessage(IW_ClientProxy clientProxy, IW_LobbyServerMessage.NestedBattleServerMessage message)
		{
			if (this.battleChannelHandler.HasValue)
			{
				var battle = this.battleChannelHandler.Value;
				battle.Receive(clientProxy, message.NetworkKeyForBattle, message.BattleServerMessage);
			}
			else
			{
				// Without a battle, the message is only logged as a warning and then discarded.
				Verify.Warn("BattleServerMessage received with no battle in progress: ", message);
			}
		}

		private void Handle_RequestWelcome(IW_ClientProxy clientProxy, IW_LobbyServerMessage.RequestWelcome message)
		{
			// The welcome goes out in a fixed order: the client's host flag and lobby ID, then the
			// game description, then one message for each player.
			clientProxy.Send(new IW_LobbyClientMessage.WelcomeToLobby
			{
				YouAreHost = this.ClientIsHost(clientProxy),
				YourPlayerID = this.configuration.GetLobbyIDFromSteamID(clientProxy.SteamID)
			});
			clientProxy.Send(new IW_LobbyClientMessage.DescribeGame
			{
				GameInfo = new IW_LobbyGameInfo(this.configuration.Mission, this.configuration.GameMode)
			});
			foreach (var info in this.configuration.GetAllLobbyPlayerInfo())
			{
				clientProxy.Send(new IW_LobbyClientMessage.AddOrDescribePlayer
				{
					PlayerID = info.Key,
					PlayerInfo = info.Value
				});
			}
		}

		private void StartGame()
		{
			// Every matching client is sent StartGame in the first loop before any client is
			// joined to the battle channel in the second loop.
			var launchParameters = this.configuration.GetBattleLaunchParameters();
			var battleChannel = new IW_BattleChannelHandler(launchParameters);
			this.battleChannelHandler = Maybe.Just(battleChannel);
			foreach (var lobbyClientInfo in launchParameters.LobbyClients)
			{
				// Lobby entries with no connected client matching their SteamID are skipped in
				// both loops.
				var clientProxyMaybe = this.GetClientProxy(lobbyClientInfo);
				if (clientProxyMaybe.HasValue)
				{
					var clientProxy = clientProxyMaybe.Value;
					clientProxy.Send(new IW_LobbyClientMessage.StartGame
					{
						FixedGameInformation = battleChannel.GetFixedGameInformation(),
						YourPlayerID = lobbyClientInfo.ID,
						YourDeck = lobbyClientInfo.Deck.Or(IW_Deck.Empty)
					});
				}
			}
			foreach (var lobbyClientInfo in launchParameters.LobbyClients)
			{
				var clientProxyMaybe = this.GetClientProxy(lobbyClientInfo);
				if (clientProxyMaybe.HasValue)
				{
					var clientProxy = clientProxyMaybe.Value;
					battleChannel.Joined(clientProxy, lobbyClientInfo.IsHost);
				}
			}
		}

		private bool ClientIsHost(IW_ClientProxy clientProxy)
		{
			return clientProxy.SteamID == this.host;
		}

		public void OnGameInfoChanged(IW_MissionType mission, GameMode gameMode)
		{
			this.SendToAll(new IW_LobbyClientMessage.DescribeGame
			{
				GameInfo = new IW_LobbyGameInfo(mission, gameMode)
			});
		}

		public void OnPlayerAddedOrChanged(int lobbyID, IW_LobbyPlayerInfo playerInfo)
		{
			this.SendToAll(new IW_LobbyClientMessage.AddOrDescribePlayer
			{
				PlayerID = lobbyID,
				PlayerInfo = playerInfo
			});
		}

		public void OnPlayerRemoved(int lobbyID, IW_LobbyPlayerInfo playerInfo)
		{
			this.SendToAll(new IW_LobbyClientMessage.RemovePlayer
			{
				PlayerID = lobbyID
			});
			// Removing the host's entry ends the lobby: the next Update returns Terminate.
			if (playerInfo.IsHost)
			{
				keepLobbyRunning = false;
			}
		}

		public void OnReasonWhyMissionCannotStartChanged()
		{
			// Each client gets its own readiness result, because the check depends on the asking
			// player's SteamID.
			foreach (var client in this.connectedClients)
			{
				client.Send(new IW_LobbyClientMessage.DescribeWhyMissionCannotStart
				{
					Problem = this.configuration.IsMissionReadyToStart(client.SteamID)
				});
			}
		}
	}
}
