/*
 * Keeps one lobby's state: the chosen mission, the game mode and a list of client entries made of
 * humans, keyed by SteamID, plus an artificial opponent in some modes. Every change is reported to
 * an IHandler. Public setters look up or create the caller's entry through
 * GetOrAddClientFromSteamID, change it, and then notify the handler, mostly ending with
 * OnReasonWhyMissionCannotStartChanged. Proposed missions pass through ValidateMission, which
 * narrows them to what every human has unlocked, using two static arrays that it fills and that
 * IsPlayableByAll0 then reads. Changing mission or mode rebuilds the artificial player and
 * re-checks every human's deck, and IsMissionReadyToStart and GetBattleLaunchParameters read the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_LobbyConfiguration
    {
        /// <summary>
        /// Static, so shared by every instance, and only meaningful right after ValidateMission has
        /// filled them; IsPlayableByAll0 reads them as a method group inside Where, so they must be
        /// set before that query is enumerated.
        /// </summary>
        private static SteamID[] clientSteamIDs;
        private static IW_MissionType[] missionsBeatenByAll;

        /// <summary>
        /// Receives every lobby change; IDs passed are the lobby IDs from nextLobbyID, not
        /// SteamIDs.
        /// </summary>
        public interface IHandler
        {
            void OnGameInfoChanged(IW_MissionType mission, GameMode gameMode);
            void OnPlayerAddedOrChanged(int lobbyID, IW_LobbyPlayerInfo playerInfo);
            void OnPlayerRemoved(int lobbyID, IW_LobbyPlayerInfo playerInfo);
            void OnReasonWhyMissionCannotStartChanged();
        }

        private readonly IHandler handler;
        /// <summary>
        /// Compared with the caller in GetOrAddClientFromSteamID to mark a new client as host, and
        /// in IsMissionReadyToStart as the last check before a start is allowed.
        /// </summary>
        private readonly SteamID hostSteamID;

        // not to be confused with clientSteamIDs!
        private readonly List<IW_LobbyClientInfo> clientInfo = new List<IW_LobbyClientInfo>();

        /// <summary>
        /// Each human or artificial client takes the current value and then increments it, so IDs
        /// start at 1 and are never reused; rebuilding the artificial player takes a new ID every
        /// time.
        /// </summary>
        private int nextLobbyID = 1;

        /// <summary>
        /// The client list is still empty here, so ValidateMission returns the proposed mission
        /// unchanged, and no artificial player or handler call happens until SetMission or
        /// SetGameMode runs.
        /// </summary>
        public IW_LobbyConfiguration(IHandler handler, SteamID hostSteamID)
        {
            this.handler = handler;
            this.hostSteamID = hostSteamID;

            Mission = ValidateMission(clientInfo, IW_MissionTypes.NewGamePlus_SeattleWA);
            GameMode = GameMode.Campaign;
        }

        /// <summary>
        /// Reads the static arrays last written by ValidateMission; calling it elsewhere would test
        /// against stale or null data.
        /// </summary>
        private static bool IsPlayableByAll0(IW_MissionType x)
        {
            return x.IsPlayableByAll(clientSteamIDs, missionsBeatenByAll);
        }

        public IW_MissionType Mission { get; private set; }

        public GameMode GameMode { get; private set; }

        /// <summary>
        /// Derived from both Mission and GameMode, so its value may differ before and after either
        /// setter runs, and every notification reads it afresh.
        /// </summary>
        public bool TwoDecksRequired { get { return Mission.GetSettings(GameMode).RequiresTwoDecks; } }

        /// <summary>
        /// Is the mission ready to start? If not, the reason. If it can be started, the reason will be "no problem."
        /// </summary>
        public ReasonWhyMissionCannotStart IsMissionReadyToStart(SteamID clientRequestingToStart)
        {
            // Clients without a team are spectators here: they neither block the start nor count
            // toward a team.
            List<IW_LobbyClientInfo> teamClientInfo = clientInfo.Where(x => x.Team.HasValue).ToList();

            bool allClientsAreReady = teamClientInfo.All(x => x.IsReady(TwoDecksRequired));
            // If the requester has no team entry the filtered sequence is empty and All returns
            // true, so such a requester never reaches the First call below.
            bool isClientReady = teamClientInfo.Where(x => x.SteamID == clientRequestingToStart).All(x => x.IsReady(TwoDecksRequired));

            bool leftTeamIsEmpty = teamClientInfo.Count(x => x.Team.ValueEquals(TeamChoice.LeftTeam)) == 0;
            bool rightTeamIsEmpty = teamClientInfo.Count(x => x.Team.ValueEquals(TeamChoice.RightTeam)) == 0;

            // Checks run in a fixed order: readiness, left team, right team, host. Example: all
            // ready, both teams filled, requester not host gives YouAreNotHost; the host with an
            // empty right team gets RightTeamIsEmpty.
            if (!allClientsAreReady)
            {
                if (isClientReady)
                {
                    // The requester is ready (or not on a team) but someone else is not, so the
                    // reason is about another player.
                    return ReasonWhyMissionCannotStart.PlayerNotReady;
                }

                // Reached only when the requester is on a team and not ready, so First finds an
                // entry.
                PlayerDeckStatus status = teamClientInfo.Where(x => x.SteamID == clientRequestingToStart).First().GetDeckStatus(TwoDecksRequired);
                switch (status)
                {
                    case PlayerDeckStatus.Chosen: return ReasonWhyMissionCannotStart.YouMustChooseADeck; // Should never get here!
                    case PlayerDeckStatus.ChosenButHasInvalidFactions: return ReasonWhyMissionCannotStart.YouHaveInvalidFactions;
                    case PlayerDeckStatus.SecondDeckRequiredButNotChosen: return ReasonWhyMissionCannotStart.YouMustChooseADeck;
                    case PlayerDeckStatus.SecondDeckRequiredButMismatched: return ReasonWhyMissionCannotStart.YouHaveMismatchedDecks;
                    default: return ReasonWhyMissionCannotStart.YouAreNotReady;
                }
            }
            else if (leftTeamIsEmpty)
            {
                return ReasonWhyMissionCannotStart.LeftTeamIsEmpty;
            }
            else if (rightTeamIsEmpty)
            {
                return ReasonWhyMissionCannotStart.RightTeamIsEmpty;
            }
            else if (clientRequestingToStart != hostSteamID)
            {
                return ReasonWhyMissionCannotStart.YouAreNotHost;
            }

            return ReasonWhyMissionCannotStart.NoProblem;
        }

        /// <summary>
        /// A team is closed when only artificial players occupy it, when it holds
        /// MaximumPlayersPerTeam clients, or, in Nemesis, when it is the mission's opponent team
        /// and already has one client. Example: in Campaign the opponent team holds just the AI, so
        /// humans cannot join it.
        /// </summary>
        public bool DoesTeamHaveRoomLeft(TeamChoice team)
        {
            IW_MissionType mission = Mission;
            IW_LobbyClientInfo[] playersOnTeam = GetPlayersOnTeam(team);
            Verify.Require(playersOnTeam.Length <= 2, "too many players on team: " + team);

            // The length check matters: All on an empty array returns true, which would otherwise
            // close every empty team.
            if (playersOnTeam.Length > 0 && playersOnTeam.All(x => x.IsArtificialPlayer))
            {
                return false;
            }
            if (playersOnTeam.Length == IW_GameConstants.MaximumPlayersPerTeam)
            {
                return false;
            }
            if (GameMode == GameMode.Nemesis && team == mission.OpponentTeam)
            {
                if (playersOnTeam.Length > 1)
                {
                    Verify.Fail("too many players on Opponent team");
                }
                else if (playersOnTeam.Length == 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A lazy iterator: entries and TwoDecksRequired are read as the caller enumerates, and
        /// changing clientInfo mid-enumeration makes the List enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<int, IW_LobbyPlayerInfo>> GetAllLobbyPlayerInfo()
        {
            foreach (IW_LobbyClientInfo client in clientInfo)
            {
                yield return new KeyValuePair<int, IW_LobbyPlayerInfo>(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            }
        }

        /// <summary>
        /// Has a side effect: an unknown SteamID is added as a new human client, with its handler
        /// notification, before its ID is returned.
        /// </summary>
        public int GetLobbyIDFromSteamID(SteamID steamID)
        {
            return GetOrAddClientFromSteamID(steamID).ID;
        }

        /// <summary>
        /// Only team-assigned clients are launched; unassigned ones are left out of LobbyClients.
        /// </summary>
        public IW_BattleChannelHandler.LaunchParameters GetBattleLaunchParameters()
        {
            List<IW_LobbyClientInfo> clients = clientInfo.Where(x => x.Team.HasValue).ToList();

            return new IW_BattleChannelHandler.LaunchParameters
            {
                GameInfo = new IW_LobbyGameInfo(Mission, GameMode),
                LobbyClients = clients,
            };
        }

        /// <summary>
        /// Goes through GetOrAddClientFromSteamID, so an unknown SteamID is first added and
        /// announced, then removed; the removal notice carries the entry's last information.
        /// </summary>
        public void RemoveHumanPlayer(SteamID steamID)
        {
            Log("RemoveHumanPlayer");

            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);
            clientInfo.Remove(client);

            handler.OnPlayerRemoved(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        /// <summary>
        /// Mission is validated against all current clients before anything else changes, so the
        /// stored mission is always one ValidateMission accepted.
        /// </summary>
        public void SetMission(IW_MissionType mission)
        {
            mission = ValidateMission(clientInfo, mission);

            // The mode reset runs while Mission still holds the previous mission, so SetGameMode's
            // checks and notifications use that one.
            if (!mission.IsGameModeAllowed(GameMode))
            {
                SetGameMode(GameMode.Campaign);
            }

            Mission = mission;

            // The artificial player is rebuilt before decks are revalidated, so both reflect the
            // new mission's opponent team and settings.
            ProvideArtificialPlayerIfNecessary();
            ValidateAllPlayerDeckChoices();

            handler.OnGameInfoChanged(Mission, GameMode);
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void SetGameMode(GameMode gameMode)
        {
            Log("SetOpponent({0})", gameMode);

            // Returns without any notification when the mode is unchanged or the current mission
            // disallows it.
            if (GameMode == gameMode)
            {
                return;
            }

            if (!Mission.IsGameModeAllowed(gameMode))
            {
                return;
            }

            GameMode = gameMode;

            ProvideArtificialPlayerIfNecessary();
            ValidateAllPlayerDeckChoices();

            // Humans on the opponent side: in Campaign, Puzzle and GrudgeMatch the artificial
            // player owns that side, so they are all unassigned; in Nemesis the first one keeps
            // the seat and the rest are unassigned; Skirmish leaves them in place.
            IEnumerable<IW_LobbyClientInfo> opponentClients = clientInfo.Where(x => x.IsArtificialPlayer is false).Where(x => x.Team == Mission.OpponentTeam);

            if (gameMode == GameMode.Campaign || gameMode == GameMode.Puzzle || gameMode == GameMode.GrudgeMatch)
            {
                opponentClients.ForEach(x => AssignPlayerToTeam(x, Maybe.Nothing));
            }
            else if (gameMode == GameMode.Nemesis)
            {
                opponentClients.Skip(1).ForEach(x => AssignPlayerToTeam(x, Maybe.Nothing));
            }
            else if (gameMode == GameMode.Skirmish)
            {
                // NOP
            }
            else
            {
                Verify.UnexpectedCase();
            }

            handler.OnGameInfoChanged(Mission, GameMode);
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void SetPlayerDeck(SteamID steamID, Maybe<IW_Deck> possibleDeck)
        {
            Log("SetPlayerDeck({0}, {1})", steamID, possibleDeck);

            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);

            // A mission-specified deck (tutorial, puzzle or Nemesis opponent) cannot be replaced
            // by the player.
            if (client.DeckSpecifiedByMission)
            {
                return; // not equipped to handle this
            }

            if (possibleDeck.HasValue)
            {
                IW_Deck deck = possibleDeck.Value;

                // A deck failing validation changes nothing, yet the handler is still notified
                // below with the unchanged state.
                if (deck.Validate(steamID) == DeckValidationStatus.Valid)
                {
                    IW_MissionType.GameplaySettings gameplaySettings = Mission.GetSettings(GameMode);

                    // No AllowedDeckFactions value means any faction is allowed; otherwise every
                    // faction the deck uses must be in the set, or the deck is stored through the
                    // invalid-factions path.
                    if (!gameplaySettings.AllowedDeckFactions.HasValue ||
                        deck.GetFactionsUsed().All(x => gameplaySettings.AllowedDeckFactions.Value.Contains(x)))
                    {
                        client.ChooseDeckSpecifiedByPlayer(deck);
                    }
                    else
                    {
                        client.ChooseDeckSpecifiedByPlayerWithInvalidFactions(deck);
                    }
                }
            }
            else
            {
                client.ChooseNoDeck();
            }

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void SetPlayerSecondDeck(SteamID steamID, Maybe<IW_Deck> possibleDeck)
        {
            Log("SetPlayerSecondDeck({0}, {1})", steamID, possibleDeck);

            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);

            // Second decks are accepted only when the current mission and mode need two; unlike
            // the first deck, no faction check is made.
            if (TwoDecksRequired is false)
            {
                return; // not equipped to handle this
            }

            if (possibleDeck.HasValue)
            {
                IW_Deck deck = possibleDeck.Value;

                if (deck.Validate(steamID) == DeckValidationStatus.Valid)
                {
                    client.ChooseSecondDeckSpecifiedByPlayer(deck);
                }
            }
            else
            {
                client.ChooseNoSecondDeck();
            }

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void SetPlayerBusyStatus(SteamID steamID, PlayerBusyStatus busyStatus)
        {
            Log("SetPlayerBusyStatus({0}, {1})", steamID, busyStatus);

            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);

            client.BusyStatus = busyStatus;

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void SetPlayerMissionsBeaten(SteamID steamID, IW_MissionType[] missionsBeaten, IW_StoryType[] storiesSeen)
        {
            Log("SetPlayerMissionsBeaten({0}, missionCount={1})", steamID, missionsBeaten.Length);

            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);

            // only once can we check whether a mission has been beaten by all players, so check what are the new missions beaten
            IW_MissionType[] newMissionsBeaten = missionsBeaten.Where(x => !client.MissionsBeaten.Contains(x)).ToArray();

            client.MissionsBeaten = missionsBeaten;
            client.StoriesSeen = storiesSeen;
            client.MissionsBeatenReceived = true;

            IW_MissionType proposedMission = Mission;

            // Only exactly one new mission moves the proposal; zero or several keep the current
            // Mission as the proposal, which is still revalidated.
            if (newMissionsBeaten.Length == 1)
            {
                IW_MissionType newMissionBeaten = newMissionsBeaten[0];

                if (newMissionBeaten == IW_MissionTypes.SeattleWA)
                {
                    // This is a special case (principle of least surprise) - after beating the end of the game, the next mission that actually gets loaded is a "New Game+" mission.
                    proposedMission = IW_MissionTypes.NewGamePlus_SeattleWA;
                }
                else
                {
                    IW_CampaignType containingCampaign = newMissionBeaten.ContainingCampaign;
                    // With no following mission in the campaign, Or falls back to the current
                    // Mission.
                    proposedMission = containingCampaign.GetNextMission(newMissionBeaten).Or(Mission);
                }
            }

            // Validated against every client including this one's new list, so a mission only this
            // player has unlocked can be narrowed back.
            IW_MissionType validatedMission = ValidateMission(clientInfo, proposedMission);

            if (validatedMission != Mission)
            {
                SetMission(validatedMission);
                // SetMission will take care of informing the lobby of this change, but if no change, we must take care of informing it.
            }

            // Set after any mission change, so the automatic team choice below uses the final
            // mission's opponent team.
            client.HandshakeComplete = true;

            AttemptToAutomaticallyAssignPlayerToTeam(client);

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();
        }

        public void AssignPlayerToTeam(SteamID steamID, Maybe<TeamChoice> team)
        {
            Log("AssignPlayerToTeam({0}, {1})", steamID, team);
            IW_LobbyClientInfo client = GetOrAddClientFromSteamID(steamID);
            AssignPlayerToTeam(client, team);
        }

        /// <summary>
        /// Notifies the handler before deck validation, and ValidatePlayerDeckChoice notifies again
        /// once any mission-specified deck is set.
        /// </summary>
        private IW_LobbyClientInfo AddHumanPlayer(SteamID steamID, bool isHost)
        {
            IW_LobbyClientInfo client = IW_LobbyClientInfo.NewHumanPlayer(nextLobbyID, steamID, isHost);

            nextLobbyID++;
            clientInfo.Add(client);
            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));

            ValidatePlayerDeckChoice(client);

            return client;
        }


        /// <summary>
        /// Returns whether Team changed: clearing always succeeds, while a full team leaves Team as
        /// it was and returns false. Deck revalidation and notifications happen in both cases,
        /// since joining or leaving the Nemesis opponent side adds or drops the mission deck.
        /// </summary>
        private bool AssignPlayerToTeam(IW_LobbyClientInfo client, Maybe<TeamChoice> team)
        {
            if (client.IsArtificialPlayer)
            {
                Verify.Warn("artificial players should not be moved to different teams");
                return false;
            }

            bool success = false;

            if (team.HasValue)
            {
                TeamChoice teamChoice = team.Value;

                if (DoesTeamHaveRoomLeft(teamChoice))
                {
                    client.Team = teamChoice;
                    success = true;
                }
            }
            else
            {
                client.Team = Maybe.Nothing;
                success = true;
            }

            ValidatePlayerDeckChoice(client);

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
            handler.OnReasonWhyMissionCannotStartChanged();

            return success;
        }

        private IW_LobbyClientInfo[] GetPlayersOnTeam(TeamChoice team)
        {
            return clientInfo.Where(x => x.Team == team).ToArray();
        }

        /// <summary>
        /// Campaign, GrudgeMatch and Puzzle put the human on the side facing the mission's
        /// opponent; Nemesis tries that side and falls back to the opponent seat; Skirmish keeps
        /// any existing team.
        /// </summary>
        private void AttemptToAutomaticallyAssignPlayerToTeam(IW_LobbyClientInfo client)
        {
            TeamChoice team = Mission.OpponentTeam;
            TeamChoice player = team.Opposite();

            if (GameMode == GameMode.Campaign || GameMode == GameMode.GrudgeMatch || GameMode == GameMode.Puzzle)
            {
                AssignPlayerToTeam(client, player);
            }
            else if (GameMode == GameMode.Nemesis)
            {
                if (!AssignPlayerToTeam(client, player))
                {
                    AssignPlayerToTeam(client, team);
                }
            }
            else if (GameMode == GameMode.Skirmish)
            {
                if (client.Team.HasValue)
                {
                    return;
                }

                int leftTeamCount = GetPlayersOnTeam(TeamChoice.LeftTeam).Length;
                int rightTeamCount = GetPlayersOnTeam(TeamChoice.RightTeam).Length;

                // Ties go left. Example: left 1, right 1 gives LeftTeam; left 2, right 1 gives
                // RightTeam.
                TeamChoice emptierTeam = rightTeamCount >= leftTeamCount ? TeamChoice.LeftTeam : TeamChoice.RightTeam;
                AssignPlayerToTeam(client, emptierTeam);
            }
            else
            {
                Verify.UnexpectedCase();
            }
        }

        /// <summary>
        /// Removes every artificial client, each with a removal notice, then adds a fresh one on
        /// the opponent team only in Campaign, GrudgeMatch and Puzzle; other modes end with none.
        /// </summary>
        private void ProvideArtificialPlayerIfNecessary()
        {
            IW_LobbyClientInfo[] artificialClients = clientInfo.Where(x => x.IsArtificialPlayer).ToArray();
            Verify.Expect(artificialClients.Length < 2, "there should not be more than one artificial player");

            foreach (IW_LobbyClientInfo client in artificialClients)
            {
                RemovePlayer(client);
            }

            if (GameMode == GameMode.Campaign || GameMode == GameMode.GrudgeMatch || GameMode == GameMode.Puzzle)
            {
                // Puzzle uses the idle configuration; Campaign and GrudgeMatch use the mission's
                // own opponent configuration.
                IW_ArtificialPlayerConfiguration ai = 
                    GameMode == GameMode.Campaign || GameMode == GameMode.GrudgeMatch
                    ? Mission.ArtificialPlayerConfiguration
                    : IW_ArtificialPlayerConfigurations.Idle;

                IW_LobbyClientInfo artificialClient = IW_LobbyClientInfo.NewArtificialPlayer(nextLobbyID, ai);
                nextLobbyID++;

                TeamChoice team = Mission.OpponentTeam;
                artificialClient.Team = team;
                clientInfo.Add(artificialClient);

                handler.OnPlayerAddedOrChanged(artificialClient.ID, artificialClient.GetInformationForPlayers(TwoDecksRequired));
            }
        }

        private void RemovePlayer(IW_LobbyClientInfo client)
        {
            // Removes by lobby ID, so any entry sharing that ID goes.
            clientInfo.RemoveAll(x => x.ID == client.ID);
            handler.OnPlayerRemoved(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
        }

        private void ValidateAllPlayerDeckChoices()
        {
            // Artificial players are skipped; their setup comes from
            // ProvideArtificialPlayerIfNecessary.
            IEnumerable<IW_LobbyClientInfo> humanPlayers = clientInfo.Where(x => x.IsArtificialPlayer is false);

            foreach (IW_LobbyClientInfo humanClient in humanPlayers)
            {
                ValidatePlayerDeckChoice(humanClient);
            }
        }

        private void ValidatePlayerDeckChoice(IW_LobbyClientInfo client)
        {
            // Priority: tutorial deck first, then Puzzle's empty deck, then the Nemesis opponent's
            // mission deck; otherwise a leftover mission-specified deck is cleared so the player
            // must choose, while a player-chosen deck is kept.
            if (Mission.Tutorial.HasValue)
            {
                client.ChooseDeckSpecifiedByMission(new IW_Deck
                {
                    Name = L._("教学套牌", null),
                    Cards = Mission.Tutorial.Value.PlayerDeck.ToList()
                });
            }
            else if (GameMode == GameMode.Puzzle)
            {
                client.ChooseDeckSpecifiedByMission(new IW_Deck
                {
                    Name = L._("Puzzle Deck", null),
                    Cards = new List<IW_CardType>()
                });
            }
            else if (GameMode == GameMode.Nemesis && client.Team.ValueEquals(Mission.OpponentTeam))
            {
                client.ChooseDeckSpecifiedByMission(new IW_Deck
                {
                    Name = L._("Nemesis Deck", null),
                    Cards = Mission.ArtificialPlayerConfiguration.Deck.ToList()
                });
            }
            else if (client.DeckSpecifiedByMission)
            {
                client.ChooseNoDeck();
            }

            // Same test as TwoDecksRequired; clears any second deck once it is no longer needed.
            if (Mission.GetSettings(GameMode).RequiresTwoDecks is false)
            {
                client.ChooseNoSecondDeck();
            }

            handler.OnPlayerAddedOrChanged(client.ID, client.GetInformationForPlayers(TwoDecksRequired));
        }

        private IW_LobbyClientInfo GetOrAddClientFromSteamID(SteamID steamID)
        {
            // if it exists, return it

            return clientInfo.Where(x => x.SteamID.HasValue && x.SteamID.Value == steamID).SingleOrNothing().Switch(

                preexistingClient => preexistingClient,

                // otherwise, add, return it, and inform the handler

                () =>
                {
                    Log("add client ({0})", steamID);
                    // The host flag is fixed when the entry is created, by comparing with the
                    // hostSteamID given to the constructor.
                    return AddHumanPlayer(steamID, isHost: steamID == hostSteamID);
                }
            );
        }

        /// <summary>
        /// With no clients the proposal is returned as is. Otherwise it is kept if all can play it,
        /// else replaced by the last playable mission in its campaign, else by the last playable
        /// mission of the main campaign.
        /// </summary>
        private static IW_MissionType ValidateMission(IEnumerable<IW_LobbyClientInfo> clientInfo, IW_MissionType proposedMission)
        {
            if (clientInfo.Count() == 0)
            {
                return proposedMission;
            }

            // Clients without a SteamID add nothing here; only human entries feed the intersection
            // of beaten missions on the next line.
            clientSteamIDs = clientInfo.Select(x => x.SteamID).GetValuesFromMaybes().ToArray();
            missionsBeatenByAll = clientInfo.Where(x => x.IsArtificialPlayer is false).Select(x => x.MissionsBeaten).IntersectAll().ToArray();

            IW_MissionType validatedMission;

            IW_CampaignType campaign = proposedMission.ContainingCampaign;

            if (proposedMission.IsPlayableByAll(clientSteamIDs, missionsBeatenByAll))
            {
                validatedMission = proposedMission;
            }
            else
            {
                IW_MissionType[] playableMissionsInThisCampaign = campaign.Missions.Where(IsPlayableByAll0).ToArray();

                // if the campaign has any playable mission in it, use the highest mission among those.
                if (playableMissionsInThisCampaign.Length > 0)
                {
                    validatedMission = playableMissionsInThisCampaign.Last();
                }
                else
                {
                    // otherwise, use the highest mission playable in the main campaign
                    validatedMission = IW_CampaignTypes.Main.Missions.Where(IsPlayableByAll0).Last();
                }
            }

            if (validatedMission != proposedMission)
            {
                Log("using valid mission '{0}' instead of '{1}'", validatedMission, proposedMission);
            }

            return validatedMission;
        }

        private static void Log(string format, params object[] args)
        {
        }
    }
}
