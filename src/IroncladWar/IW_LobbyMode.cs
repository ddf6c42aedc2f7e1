/*
 * Runs the lobby screen as a program state. It talks to the lobby server through the server proxy,
 * keeps a local copy of the players and the chosen game, and redraws the lobby widget from that
 * copy. On each frame, Update lets the proxy run and passes incoming server messages to
 * HandleMessage until one of them picks a next state, then returns that state as a transition.
 * User actions from the widget become outgoing server messages, but the local mission and game
 * mode change only when the server sends DescribeGame. The welcome reply supplies the local player
 * id and the host flag, and both the map and the tile flags depend on them.
 */
using System.Collections.Generic;
using System.Linq;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
    public sealed class IW_LobbyMode : IProgramState, IW_IClientChannel
    {
        private IW_IServerProxy _serverProxy;
        private IW_PartyState _partyState;

        /// <summary>
        /// Set by leaving, by choosing a deck or by a StartGame message. Once it has a value,
        /// Update stops handling messages and returns a transition to it on that frame.
        /// </summary>
        private Maybe<IProgramState> _nextProgramState = Maybe.Nothing;

        /// <summary>
        /// Stays at -1 until WelcomeToLobby stores the id the server gave this client.
        /// ShowCampaignMap and RefreshPreviewedDeck look up the local player in _knownPlayers under
        /// this key.
        /// </summary>
        private int _localPlayerID = -1;
        private bool _localPlayerIsHost;
        /// <summary>
        /// Player descriptions keyed by server player id. AddOrDescribePlayer adds or overwrites an
        /// entry, and RemovePlayer drops one.
        /// </summary>
        private Dictionary<int, IW_LobbyPlayerInfo> _knownPlayers = new Dictionary<int, IW_LobbyPlayerInfo>();
        /// <summary>
        /// A placeholder until the first DescribeGame message replaces it as a whole. It starts on
        /// the second tutorial, not on the first tutorial that the default constructor uses.
        /// </summary>
        private IW_LobbyGameInfo _gameInfo = new IW_LobbyGameInfo(IW_MissionTypes.SecondTutorial, GameMode.Campaign);

        /// <summary>
        /// Seconds left on the kiosk countdown. While it has a value, StartMission sends nothing.
        /// </summary>
        private Maybe<float> _pendingDialogCountdown = Maybe.Nothing;

        /// <summary>
        /// The campaign most recently drawn on the map. It is reused in place of the current
        /// mission's campaign while the user is browsing campaigns by hand.
        /// </summary>
        private IW_CampaignType _campaignShown = IW_CampaignTypes.Main;
        private bool _userIsManuallySelectingWhichCampaignToShow;

        private IroncladWar_LobbyWidget _lobbyWidget;
        private IroncladWar_GlobalConfig _globalConfig;

        /// <summary>
        /// The order matters. The widget is initialised with this mode first, then the busy status
        /// is sent, then the welcome is requested. An unlock report marks the player as returned
        /// from a mission and starts the unlock display; MissionCompleteFirst also stops
        /// RefreshPreviewedDeck from changing the deck preview.
        /// </summary>
        public IW_LobbyMode(IW_IServerProxy serverProxy, IW_PartyState partyState, bool connecting, Maybe<IW_CardUnlockReport> cardUnlockReport)
        {
            _serverProxy = serverProxy;
            _partyState = partyState;

            _lobbyWidget = IW_Creator.Instance().LobbyWidget;
            _globalConfig = IW_Creator.Instance().GlobalConfig;

            _lobbyWidget.Init(this);

            Send_Business(cardUnlockReport.HasValue ? PlayerBusyStatus.ReturnedFromMission : PlayerBusyStatus.NotBusy);

            _serverProxy.Send(new IW_LobbyServerMessage.RequestWelcome());

            if (cardUnlockReport.HasValue)
            {
                _lobbyWidget.MissionCompleteFirst = true;
                _lobbyWidget.Unlock(cardUnlockReport.Value);
            }
        }

        ProgramStateCommand IProgramState.Update(double elapsedSeconds)
        {
            var elapsed = (float)elapsedSeconds;

            // The proxy receives this mode as its client channel, so it can call HostLeft and
            // LocalPlayerWantsToJoinLobby during this update.
            _serverProxy.Update(elapsedSeconds, this, _partyState);

            var keepHandling = true;
            // Keeps handling messages until the proxy returns false or a handler picks a next
            // state. Messages that arrive after that are not handled by this mode.
            while (keepHandling && !_nextProgramState.HasValue)
            {
                keepHandling = _serverProxy.HandleNextMessage(HandleMessage);
            }

            // The countdown runs only while the widget is not showing unlocks. For example, 3.0
            // seconds at 0.5 seconds per counted frame reaches 0 on the sixth such frame and is
            // cleared, after which StartMission sends again.
            if (_pendingDialogCountdown.HasValue && !IW_Creator.Instance().LobbyWidget.IsViewingUnlocks)
            {
                _pendingDialogCountdown = _pendingDialogCountdown.Value - elapsed;
                if (_pendingDialogCountdown.Value <= 0.0f)
                {
                    _pendingDialogCountdown = Maybe.Nothing;
                }
            }

            // The purchase flag is consumed once here and the map and mission details are redrawn,
            // because IsOwned feeds the campaignIsActive value passed to the widget.
            if (IW_GameGlobal.SomethingWasPurchased)
            {
                IW_GameGlobal.SomethingWasPurchased = false;
                ShowSelectedCampaignAndMission();
            }

            if (_nextProgramState.HasValue)
            {
                // The widget is hidden before control passes to the next state.
                _lobbyWidget.gameObject.SetActive(false);
                return ProgramStateCommand.TransitionTo(_nextProgramState.Value);
            }

            return ProgramStateCommand.Continue();
        }

        void IProgramState.BuildScene()
        {
        }

        void IW_IClientChannel.HostLeft()
        {
            // Does nothing if a transition is already pending, so the first way of leaving wins.
            if (_nextProgramState.HasValue)
            {
                return;
            }

            Maybe<string> leaveReason = Maybe.Nothing;
            // A reason is built only when the lobby host is someone other than the current Steam
            // player.
            if (_serverProxy.GetLobbyHost() != SteamID.CurrentPlayer)
            {
                leaveReason = "The host disconnected.";
            }

            ActuallyLeaveTheLobby(leaveReason);
        }

        void IW_IClientChannel.LocalPlayerWantsToJoinLobby(SteamLobby lobby)
        {
            _serverProxy.Leave();
        }

        public void SetBusiness(PlayerBusyStatus status)
        {
            Send_Business(status);
        }

        public void LeavePartyAndExit(bool askForConfirmation)
        {
            ActuallyLeaveTheLobby(Maybe.Nothing);
        }

        public void EndKioskDemo()
        {
            // Update counts this value down. While it runs, the widget cannot start a mission.
            _pendingDialogCountdown = 3.0f;
        }

        public void ChooseDeck()
        {
            // EditingDeck is reported first. The deck list state then gets the factions allowed by
            // the current mission in the current mode, and the next Update returns the transition
            // to it.
            Send_Business(PlayerBusyStatus.EditingDeck);

            var settings = _gameInfo.Mission.GetSettings(_gameInfo.GameMode);
            _nextProgramState = new IW_DeckListInLobbyMode(_serverProxy, _partyState, settings.AllowedDeckFactions, _lobbyWidget.ChooseSecondaryDeck);
        }

        public void ChooseGameMode(GameMode gameMode)
        {
            // Only a request to the server. _gameInfo.GameMode changes only when a DescribeGame
            // message arrives.
            _serverProxy.Send(new IW_LobbyServerMessage.ChooseGameMode {GameMode = gameMode});
        }

        public void ShowCampaign(IW_CampaignType campaign)
        {
            // Picking the campaign of the current mission ends manual browsing. A host also
            // requests that campaign's last mission, which throws if the campaign has no missions.
            // Non-hosts only change what they see.
            if (campaign == _gameInfo.Mission.ContainingCampaign)
            {
                _userIsManuallySelectingWhichCampaignToShow = false;
            }

            if (_localPlayerIsHost)
            {
                ChooseCampaignAndMission(campaign.Missions.Last());
            }

            _lobbyWidget.DoNotPlayAnyMoreUnlockOrClearAnimations();

            ShowCampaignMap(campaign);
        }

        public void ChooseMission(IW_MissionType mission)
        {
            ChooseCampaignAndMission(mission);
        }

        public void StartMission()
        {
            if (_pendingDialogCountdown.HasValue)
            {
                return;
            }

            // Only a request. This client enters a battle only in Handle_StartGame, and a refusal
            // shows up through Handle_DescribeWhyMissionCannotStart.
            _serverProxy.Send(new IW_LobbyServerMessage.RequestStartGame());
        }

        public void UserIsManuallySelectingWhichCampaignToShow(bool value)
        {
            _userIsManuallySelectingWhichCampaignToShow = value;
        }

        private IW_MissionType[] GetMissionsPlayableByAllPartyMembers()
        {
            // Returns all IW_MissionType archetypes. ShowCampaignMap tests each campaign mission
            // for membership in this array.
            return IW_Archetypes.GetByType<IW_MissionType>().ToArray();
        }

        private void ShowCampaignMap(IW_CampaignType campaign)
        {
            IW_LobbyPlayerInfo localPlayerInfo;
            // Draws nothing until the local player's own description is in _knownPlayers. In that
            // case _campaignShown also stays unchanged.
            if (!_knownPlayers.TryGetValue(_localPlayerID, out localPlayerInfo))
            {
                return;
            }

            var campaignIsActive = campaign.IsOwned();

            var missionsPlayableByAllPartyMembers = GetMissionsPlayableByAllPartyMembers();

            var missionTiles = new List<IroncladWar_LobbyWidget.MissionTile>();
            foreach (var mission in campaign.Missions)
            {
                // The flags are combined with OR. Unlocked means the local player can play the
                // mission given their beaten list; Available means the mission is in the playable
                // array; Enabled requires Available and host status. FullyCleared is set when the
                // filled count equals the total, so a mission with 0 of 0 unlocks counts as
                // cleared.
                var tileState = IroncladWar_LobbyWidget.MissionTileState.None;

                var missionIsPlayableByAllPartyMembers = missionsPlayableByAllPartyMembers.Contains(mission);
                if (mission.IsPlayableBy(localPlayerInfo.SteamUser, localPlayerInfo.MissionsBeaten))
                {
                    tileState = tileState | IroncladWar_LobbyWidget.MissionTileState.Unlocked;
                }
                if (missionIsPlayableByAllPartyMembers)
                {
                    tileState = tileState | IroncladWar_LobbyWidget.MissionTileState.Available;
                }
                if (_localPlayerIsHost && missionIsPlayableByAllPartyMembers)
                {
                    tileState = tileState | IroncladWar_LobbyWidget.MissionTileState.Enabled;
                }

                int numbFilled;
                int totalNumb;
                mission.CountUnlocks(IW_GameGlobal.CurrentProfile.Slot, out numbFilled, out totalNumb);
                if (numbFilled == totalNumb)
                {
                    tileState = tileState | IroncladWar_LobbyWidget.MissionTileState.FullyCleared;
                }

                missionTiles.Add(new IroncladWar_LobbyWidget.MissionTile {State = tileState, Mission = mission});
            }

            _lobbyWidget.SetMapContents(_localPlayerIsHost, campaign, campaignIsActive, campaign.IsUnlockedByLocalPlayer(), missionTiles, _gameInfo.Mission);
            // Recorded only after the widget has the new contents, so that manual browsing returns
            // to this campaign.
            _campaignShown = campaign;
        }

        private void ChooseCampaignAndMission(IW_MissionType mission)
        {
            // Non-hosts never send a mission choice. For every client, the chosen mission reaches
            // _gameInfo only through DescribeGame.
            if (!_localPlayerIsHost)
            {
                return;
            }

            _serverProxy.Send(new IW_LobbyServerMessage.ChooseMission {Mission = mission});
        }

        private void ShowSelectedCampaignAndMission()
        {
            // During manual browsing the map stays on the campaign the user picked; otherwise it
            // follows the campaign of the selected mission.
            var campaign = _userIsManuallySelectingWhichCampaignToShow ? _campaignShown : _gameInfo.Mission.ContainingCampaign;
            ShowCampaignMap(campaign);

            RefreshPreviewedDeck();

            var mission = _gameInfo.Mission;
            _lobbyWidget.SetMissionDetails(mission, _gameInfo.GameMode);
        }

        public IEnumerable<IW_MissionType> GetMissionsBeatenByAllPartyMembers()
        {
            // Collects the beaten-mission arrays of human players only, leaving out artificial
            // players, and intersects them, which gives the missions that every known human has
            // beaten.
            var beatenMissionsPerPlayer =
                from player in _knownPlayers.Values
                where !player.IsArtificialPlayer
                select player.MissionsBeaten;

            var beatenMissionsByAllPlayer = Utility.IntersectAll(beatenMissionsPerPlayer.ToArray());

            return beatenMissionsByAllPlayer;
        }

        private void RebuildHostAndMissionDependentWidgets()
        {
            ShowSelectedCampaignAndMission();
        }

        private void TellServerAboutSelectedDecks()
        {
            // Both selections come from the current profile slot and are sent as Maybe values, so
            // an empty selection is sent too.
            _serverProxy.Send(new IW_LobbyServerMessage.ChooseDeck {Deck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedDeck()});
            _serverProxy.Send(new IW_LobbyServerMessage.ChooseSecondDeck {Deck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedSecondDeck()});
        }

        public void HandleMessage(IW_LobbyClientMessage messageFromServer)
        {
            // SwitchOnType is called once for each known message type, each time with that type's
            // handler.
            Utility.SwitchOnType<IW_LobbyClientMessage.WelcomeToLobby>(messageFromServer, Handle_WelcomeToLobby);
            Utility.SwitchOnType<IW_LobbyClientMessage.AddOrDescribePlayer>(messageFromServer, Handle_AddOrDescribePlayer);
            Utility.SwitchOnType<IW_LobbyClientMessage.RemovePlayer>(messageFromServer, Handle_RemovePlayer);
            Utility.SwitchOnType<IW_LobbyClientMessage.DescribeGame>(messageFromServer, Handle_DescribeGame);
            Utility.SwitchOnType<IW_LobbyClientMessage.StartGame>(messageFromServer, Handle_StartGame);
            Utility.SwitchOnType<IW_LobbyClientMessage.DescribeWhyMissionCannotStart>(messageFromServer, Handle_DescribeWhyMissionCannotStart);
            Utility.SwitchOnType<IW_LobbyClientMessage.NestedBattleClientMessage>(messageFromServer, Handle_NestedBattleClientMessage);
        }

        private void Handle_WelcomeToLobby(IW_LobbyClientMessage.WelcomeToLobby message)
        {
            // The id and the host flag are stored before the redraw, because the map lookup and
            // the Enabled tile flag depend on them. After the redraw, the client reports its
            // beaten missions and its selected decks.
            _localPlayerID = message.YourPlayerID;
            _localPlayerIsHost = message.YouAreHost;

            RebuildHostAndMissionDependentWidgets();
            Send_DescribeMissionsBeaten();
            TellServerAboutSelectedDecks();
        }

        private void Handle_AddOrDescribePlayer(IW_LobbyClientMessage.AddOrDescribePlayer message)
        {
            // The indexer adds a new player or replaces the description of a known one.
            _knownPlayers[message.PlayerID] = message.PlayerInfo;

            RebuildHostAndMissionDependentWidgets();
        }

        private void Handle_RemovePlayer(IW_LobbyClientMessage.RemovePlayer message)
        {
            _knownPlayers.Remove(message.PlayerID);

            RebuildHostAndMissionDependentWidgets();
        }

        private void Handle_DescribeGame(IW_LobbyClientMessage.DescribeGame message)
        {
            // The server's copy replaces both the mission and the game mode, and the client then
            // resends both deck selections.
            _gameInfo = message.GameInfo;

            ShowSelectedCampaignAndMission();
            TellServerAboutSelectedDecks();
        }

        private void Handle_StartGame(IW_LobbyClientMessage.StartGame message)
        {
            Send_Business(PlayerBusyStatus.PlayingAMission);

            // The battle state takes over the same proxy and party state, and the next Update
            // switches to it.
            _nextProgramState = new IW_BattleMode(
                message.FixedGameInformation,
                message.YourPlayerID,
                message.YourDeck,
                _serverProxy,
                _partyState,
                returnToQuickSkirmish: false);

            _partyState.HostIsTryingToStartTheGame = false;
        }

        private void Handle_DescribeWhyMissionCannotStart(IW_LobbyClientMessage.DescribeWhyMissionCannotStart message)
        {
            _lobbyWidget.SetReasonWhyMissionCannotStart(message.Problem);
        }

        private void Handle_NestedBattleClientMessage(IW_LobbyClientMessage.NestedBattleClientMessage message)
        {
            // Battle messages are handled only inside IW_BattleMode, so here they only produce a
            // warning.
            Verify.Warn("BattleClientMessage received with no battle in progress: ", message);
        }

        private void Send_DescribeMissionsBeaten()
        {
            _serverProxy.Send(new IW_LobbyServerMessage.DescribeMissionsBeaten
            {
                MissionsBeaten = IW_GameGlobal.CurrentProfile.Slot.GetBeatenMissions(),
                StoriesSeen = IW_GameGlobal.CurrentProfile.Slot.GetStoriesSeen()
            });
        }

        private void Send_Business(PlayerBusyStatus status)
        {
            _serverProxy.Send(new IW_LobbyServerMessage.SetBusiness {BusyStatus = status});
        }

        private void RefreshPreviewedDeck()
        {
            // Once a mission-complete unlock report has been shown, the deck preview is left
            // unchanged.
            if (_lobbyWidget.MissionCompleteFirst)
            {
                return;
            }

            var abstractDeck = false;
            var isTheNemesisDeck = false;
            Maybe<IW_Deck> primaryDeck = Maybe.Nothing;
            var localPlayerInfo = _knownPlayers.Get(_localPlayerID);
            var playerDeck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedDeck();
            var settings = _gameInfo.Mission.GetSettings(_gameInfo.GameMode);
            // When the server marks the local player's deck as specified by the mission, a deck is
            // built from mission data and flagged as abstract. Otherwise the selected deck, or no
            // deck, is shown.
            if (localPlayerInfo.HasValue && localPlayerInfo.Value.DeckStatus == PlayerDeckStatus.SpecifiedByMission)
            {
                abstractDeck = true;

                if (_gameInfo.GameMode == IroncladWar.GameMode.Nemesis)
                {
                    // Nemesis mode uses the nemesis preview cards when there are any, otherwise
                    // the nemesis deck itself, and flags the result as the nemesis deck.
                    primaryDeck = new IW_Deck
                    {
                        Name = _gameInfo.Mission.ArtificialPlayerConfiguration.NemesisName,
                        Cards = _gameInfo.Mission.ArtificialPlayerConfiguration.NemesisPreview.Or(_gameInfo.Mission.ArtificialPlayerConfiguration.Deck).ToList(),
                    };
                    isTheNemesisDeck = true;
                }
                else if (_gameInfo.GameMode == IroncladWar.GameMode.Campaign &&
                         _gameInfo.Mission.Tutorial.HasValue)
                {
                    var tutorialInfo = _gameInfo.Mission.Tutorial.Value;
                    // A campaign tutorial uses its own player deck, and its name when it has one.
                    primaryDeck = new IW_Deck
                    {
                        Name = tutorialInfo.DeckName.Or("教学套牌"._()),
                        Cards = tutorialInfo.PlayerDeck.ToList(),
                    };
                }
                else if (_gameInfo.GameMode == IroncladWar.GameMode.Puzzle)
                {
                    // Puzzle mode takes the single-player deck from the mission's puzzle settings.
                    var puzzleSettings = _gameInfo.Mission.PuzzleSettings.Value;
                    primaryDeck = new IW_Deck
                    {
                        Name = "Puzzle Deck"._(),
                        Cards = puzzleSettings.SinglePlayerDeck.ToList(),
                    };
                }
                else
                {
                    // Any other mode with a deck set by the mission shows an empty, named deck.
                    primaryDeck = new IW_Deck
                    {
                        Name = "Unknown Deck"._(),
                        Cards = new List<IW_CardType>(),
                    };
                }
            }
            else if (playerDeck.HasValue)
            {
                primaryDeck = playerDeck.Value;
            }
            else
            {
                primaryDeck = Maybe.Nothing;
            }

            Maybe<IW_Deck> secondDeck = Maybe.Nothing;
            // A second deck is previewed only when the mission's settings for this mode require
            // two decks.
            if (_gameInfo.Mission.GetSettings(_gameInfo.GameMode).RequiresTwoDecks)
            {
                secondDeck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedSecondDeck();
            }

            _lobbyWidget.SetPreviewedDecks(primaryDeck, secondDeck, abstractDeck, isTheNemesisDeck, settings.RequiresTwoDecks, settings.AllowedDeckFactions);
        }

        private void ActuallyLeaveTheLobby(Maybe<string> errorMessage)
        {
            // Leaving always leads back to the title state, and the next Update performs the
            // switch.
            _nextProgramState = new IW_TitleState();
        }
    }
}
