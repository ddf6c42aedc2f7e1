/*
 * Drives a whole battle through the lobby channel as one local client would. The constructor plays
 * the lobby handshake up to the start, and each test then advances the lobby with Update or feeds
 * it battle messages through send. Battle messages for the client arrive wrapped in lobby messages
 * and are unwrapped into received in arrival order, so the tests read the battle's output from
 * that list.
 */
namespace IroncladWar.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using Impeller;
	using Xunit;

	public class BattleHostTests
	{
		readonly IW_MissionType mission;
		readonly IW_LobbyChannelHandler lobby;
		/// <summary>
		/// Filled by the client callback in the constructor with every battle message the lobby
		/// delivers, in order; the tests only read it.
		/// </summary>
		readonly List<IW_BattleClientMessage> received = new List<IW_BattleClientMessage>();
		readonly IW_LobbyClientMessage.StartGame start;
		/// <summary>
		/// Wraps a battle message with this battle's network key from the start message, so the
		/// lobby routes it to the battle it launched.
		/// </summary>
		readonly Action<IW_BattleServerMessage> send;

		// The program's way in: the client enters the lobby channel, reports its progress, picks a
		// campaign mission and a deck and asks to start; the lobby launches the battle from its
		// configuration. The client gets every message cloned, as the offline proxy does.
		public BattleHostTests()
		{
			TestGame.Boot();
			var me = SteamID.CurrentPlayer;
			var lobbyMessages = new List<IW_LobbyClientMessage>();
			var client = new IW_ClientProxy(me, m =>
			{
				var copy = ImpellerSerializationContext.Clone(m);
				lobbyMessages.Add(copy);
				if (copy is IW_LobbyClientMessage.NestedBattleClientMessage nested) received.Add(nested.BattleClientMessage);
			});
			mission = IW_MissionTypes.WashingtonDC;
			lobby = new IW_LobbyChannelHandler(me);
			lobby.Entered(client);
			lobby.Receive(client, new IW_LobbyServerMessage.DescribeMissionsBeaten { MissionsBeaten = new[] { IW_MissionTypes.SecondTutorial, IW_MissionTypes.ThirdTutorial }, StoriesSeen = new IW_StoryType[0] });
			lobby.Receive(client, new IW_LobbyServerMessage.ChooseMission { Mission = mission });
			// Each distinct card of the opponent's deck is repeated up to the unlocked maximum and
			// then cut to the required size; with too few distinct cards, Take yields a short
			// deck.
			var cards = mission.ArtificialPlayerConfiguration.Deck.Distinct().SelectMany(c => Enumerable.Repeat(c, IW_GameConstants.MaximumCardQuantityUnlocked));
			lobby.Receive(client, new IW_LobbyServerMessage.ChooseDeck { Deck = new IW_Deck { Name = "test", Cards = cards.Take(IW_GameConstants.RequiredDeckSize).ToList() } });
			lobby.Receive(client, new IW_LobbyServerMessage.RequestStartGame());

			// Exactly one start message proves the lobby launched one battle from the steps above;
			// it carries the key and player table the tests use.
			start = Assert.Single(lobbyMessages.OfType<IW_LobbyClientMessage.StartGame>());
			Assert.Equal(mission, start.FixedGameInformation.Mission);
			send = m => lobby.Receive(client, new IW_LobbyServerMessage.NestedBattleServerMessage { NetworkKeyForBattle = start.FixedGameInformation.NetworkKeyForBattle, BattleServerMessage = m });
			// Sent before any Update, so the battle does not wait on the intro.
			send(new IW_BattleServerMessage.SkipMissionIntro());
		}

		[Fact]
		public void CampaignBattleRunsToAnEndWithTheArtificialPlayer()
		{
			// At most three hours of game time, in frames of a tenth of a second.
			for (int frame = 0; frame < 108000 && !received.OfType<IW_BattleClientMessage.EndGameInformation>().Any(); frame++)
			{
				lobby.Update(0.1f);
			}

			// Exactly one player in the start table is artificial; its ID is the one the
			// opponent's AddUnit messages carry.
			int artificialPlayerID = start.FixedGameInformation.PlayerInformation.Single(x => x.Value.IsArtificialPlayer).Key;
			Assert.Contains(received, m => m is IW_BattleClientMessage.AddUnit a && a.PlayerID == artificialPlayerID);
			Assert.Contains(received, m => m is IW_BattleClientMessage.DescribeTurnProgress);
			Assert.Contains(received, m => m is IW_BattleClientMessage.DescribeStatus);
			var end = Assert.Single(received.OfType<IW_BattleClientMessage.EndGameInformation>());
			// The report is addressed to this client, so its team is the side facing the mission's
			// opponent.
			Assert.Equal(mission.OpponentTeam.Opposite(), end.Report.YourTeam);
		}

		[Fact]
		public void RefusedCardGetsARefusedPlayCardResponse()
		{
			// Three seconds of game time, so a hand has been dealt and described.
			for (int frame = 0; frame < 30; frame++) lobby.Update(0.1f);
			var card = received.OfType<IW_BattleClientMessage.DescribeHand>().Last().Cards.First(x => x.HasValue).Value;
			// One target more than the card has enumerators, so the count can't match; every
			// target is of the Everything kind.
			var oneTargetTooMany = Enumerable.Range(0, card.Type.TargetEnumerators.Length + 1).Select(_ => new IW_PackedBattlefieldTarget { Type = PackedBattlefieldTargetType.Everything });

			// A real card with a wrong target count, and a handle no card has with no targets;
			// both must be refused.
			foreach (var play in new[] {
				new IW_BattleServerMessage.PlayCard { CardHandle = card.CardHandle, Targets = oneTargetTooMany.ToArray() },
				new IW_BattleServerMessage.PlayCard { CardHandle = -12345 } })
			{
				send(play);
				// Read right after send with no Update between, so the lobby must answer a play
				// within Receive.
				var response = received.OfType<IW_BattleClientMessage.PlayCardResponse>().Last();
				// The response echoes the handle, which is how the client matches it to its
				// request.
				Assert.Equal(play.CardHandle, response.CardHandle);
				Assert.False(response.Success);
			}
		}
	}
}
