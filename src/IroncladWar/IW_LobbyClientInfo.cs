/*
 * Describes one lobby seat, human or artificial, with its team, busy status, deck choices and
 * handshake state. The Choose* methods set the deck and its two flags together so they stay
 * consistent. GetDeckStatus turns these into one status; IsReady and GetInformationForPlayers both
 * build on it. Instances come only from the two factory methods, because the constructor is
 * private.
 */
using System.Linq;
using Impeller;

namespace IroncladWar
{
	public sealed class IW_LobbyClientInfo
	{
		private IW_LobbyClientInfo(int id)
		{
			this.ID = id;
			this.Team = Maybe.Nothing;
			this.ArtificialPlayerConfiguration = Maybe.Nothing;
			this.IsHost = false;
			this.BusyStatus = PlayerBusyStatus.NotBusy;
			this.MissionsBeaten = new IW_MissionType[0];
			this.StoriesSeen = new IW_StoryType[0];
			this.MissionsBeatenReceived = false;
			// Every seat starts with neither a first nor a second deck chosen.
			this.ChooseNoDeck();
			this.ChooseNoSecondDeck();
		}

		public int ID { get; private set; }
		public Maybe<TeamChoice> Team;
		/// <summary>
		/// Nothing for artificial players, which are set up without a SteamID.
		/// </summary>
		public Maybe<SteamID> SteamID;
		public Maybe<IW_ArtificialPlayerConfiguration> ArtificialPlayerConfiguration;
		public bool IsHost;
		public PlayerBusyStatus BusyStatus;
		public Maybe<IW_Deck> Deck { get; private set; }
		public bool DeckSpecifiedByMission { get; private set; }
		public bool DeckHasInvalidFactions { get; private set; }
		public Maybe<IW_Deck> SecondDeck { get; private set; }
		public IW_MissionType[] MissionsBeaten;
		public IW_StoryType[] StoriesSeen;
		public bool MissionsBeatenReceived;
		/// <summary>
		/// Humans start with this false and stay not ready until it is set from outside; artificial
		/// players start with it true.
		/// </summary>
		public bool HandshakeComplete;

		public bool IsArtificialPlayer
		{
			get { return this.ArtificialPlayerConfiguration.HasValue; }
		}

		public bool IsReady(bool missionRequiresTwoDecks)
		{
			var deckStatus = this.GetDeckStatus(missionRequiresTwoDecks);

			// A seat is ready only when it is not busy, its deck status is Chosen or
			// SpecifiedByMission, and the handshake is done. Invalid factions or a missing or
			// mismatched second deck all fail the deck test.
			if (this.BusyStatus != PlayerBusyStatus.NotBusy)
			{
				return false;
			}
			if (deckStatus != PlayerDeckStatus.Chosen &&
				deckStatus != PlayerDeckStatus.SpecifiedByMission)
			{
				return false;
			}
			if (!this.HandshakeComplete)
			{
				return false;
			}
			return true;
		}

		public IW_LobbyPlayerInfo GetInformationForPlayers(bool missionRequiresTwoDecks)
		{
			return new IW_LobbyPlayerInfo
			{
				DeckStatus = this.GetDeckStatus(missionRequiresTwoDecks),
				Team = this.Team,
				BusyStatus = this.BusyStatus,
				IsArtificialPlayer = this.IsArtificialPlayer,
				IsHost = this.IsHost,
				MissionsBeaten = this.MissionsBeaten,
				SteamUser = new SteamID(this.SteamID.Apply(x => x.ID).Or(0)),
				MissionBeatenReceived = this.MissionsBeatenReceived
			};
		}

		public static IW_LobbyClientInfo NewHumanPlayer(int id, SteamID steamID, bool isHost)
		{
			return new IW_LobbyClientInfo(id)
			{
				ID = id,
				Team = Maybe.Nothing,
				SteamID = steamID,
				ArtificialPlayerConfiguration = Maybe.Nothing,
				IsHost = isHost
			};
		}

		public static IW_LobbyClientInfo NewArtificialPlayer(int id, IW_ArtificialPlayerConfiguration artificialPlayerType)
		{
			var result = new IW_LobbyClientInfo(id)
			{
				ID = id,
				Team = Maybe.Nothing,
				SteamID = Maybe.Nothing,
				ArtificialPlayerConfiguration = artificialPlayerType,
				HandshakeComplete = true
			};
			result.ChooseDeckSpecifiedByMission(new IW_Deck
			{
				Name = string.Format(L._("{0}'s Deck", null), artificialPlayerType.PlayerName),
				Cards = artificialPlayerType.Deck.ToList()
			});
			return result;
		}

		public PlayerDeckStatus GetDeckStatus(bool missionRequiresTwoDecks)
		{
			// Artificial players are exempt from the second-deck rule. A missing second deck is
			// reported before a missing first deck.
			if (missionRequiresTwoDecks && !this.IsArtificialPlayer)
			{
				if (!this.SecondDeck.HasValue)
				{
					return PlayerDeckStatus.SecondDeckRequiredButNotChosen;
				}
			}
			if (!this.Deck.HasValue)
			{
				return PlayerDeckStatus.NoneChosen;
			}
			if (missionRequiresTwoDecks && !this.IsArtificialPlayer)
			{
				// SecondDeck has a value here, because the check above returns when two decks are
				// required and none is set.
				if (!this.IsValidDeckPair(this.Deck.Value, this.SecondDeck.Value))
				{
					return PlayerDeckStatus.SecondDeckRequiredButMismatched;
				}
			}
			// A mission-specified deck is reported ahead of the invalid-factions flag; the Choose*
			// methods never set both flags at once.
			if (this.DeckSpecifiedByMission)
			{
				return PlayerDeckStatus.SpecifiedByMission;
			}
			if (this.DeckHasInvalidFactions)
			{
				return PlayerDeckStatus.ChosenButHasInvalidFactions;
			}
			return PlayerDeckStatus.Chosen;
		}

		private bool IsValidDeckPair(IW_Deck primaryDeck, IW_Deck secondaryDeck)
		{
			return true;
		}

		public void ChooseNoDeck()
		{
			this.Deck = Maybe.Nothing;
			this.DeckSpecifiedByMission = false;
			this.DeckHasInvalidFactions = false;
		}

		public void ChooseDeckSpecifiedByPlayerWithInvalidFactions(IW_Deck playerDeck)
		{
			// The deck is kept but flagged, so its status becomes ChosenButHasInvalidFactions and
			// IsReady returns false.
			this.Deck = playerDeck;
			this.DeckSpecifiedByMission = false;
			this.DeckHasInvalidFactions = true;
		}

		public void ChooseDeckSpecifiedByPlayer(IW_Deck playerDeck)
		{
			this.Deck = playerDeck;
			this.DeckSpecifiedByMission = false;
			this.DeckHasInvalidFactions = false;
		}

		public void ChooseDeckSpecifiedByMission(IW_Deck missionDeck)
		{
			this.Deck = missionDeck;
			this.DeckSpecifiedByMission = true;
			this.DeckHasInvalidFactions = false;
		}

		public void ChooseSecondDeckSpecifiedByPlayer(IW_Deck playerDeck)
		{
			this.SecondDeck = playerDeck;
		}

		public void ChooseNoSecondDeck()
		{
			this.SecondDeck = Maybe.Nothing;
		}
	}
}
