/*
 * Checks the store's coin purchases end to end: packs, single cards, recommended decks, gifts and
 * the payment service that recharges coins. Most tests start from a profile past the tutorial with
 * a set coin count, play scripted input from the lobby, and check the dumps and the profile the
 * game saved. FromLobby puts the commands that reach the lobby before a test's own.
 */
namespace IroncladWar.Tests
{
	using System.Linq;
	using UnityEngine;
	using Xunit;
	using Guide = IroncladWar_GuideWidget.GuideName;

	public class StoreTests
	{
		static string[] FromLobby(params string[] commands)
		{
			return TestGame.ToLobby.Concat(commands).ToArray();
		}

		[Fact]
		public void PacksAreBoughtWithCoinsAndRefusedWithoutThem()
		{
			string save = TestGame.PastTheTutorial(coins: 1000);
			int owned = TestGame.SavedProfile(save).Slot.UnlockInfo.Count;
			// An eight-card pack, then a one-card pack the remaining coins can't pay for, which
			// opens the recharge dialog; sure and then cancel close it with no payment confirmed.
			string screens = TestGame.Play(save, FromLobby("tap StoreButton", "wait 2", "tap _buttonBuy8", "wait 1", "tap Dialog/_buttonSure", "wait 11", "show",
				"tap _unlockPage", "wait 1", "tap _buttonBuy1", "wait 1", "tap Dialog/_buttonSure", "wait 2", "show",
				"tap RechargeDialog/buttonSure", "wait 2", "tap RechargeDialog/buttonCancel", "wait 1", "show"));
			Assert.Contains("_unlockPage/_table/Pivot7/UI_FlashyCard", screens);
			Assert.Contains("RechargeDialog/content1", screens);
			string afterRecharge = screens.Split("RechargeDialog/content1").Last();
			// 1000 − 40 = 960 went to the eight-card pack; the refused buy spent nothing.
			Assert.Contains("CoinNumber \"40\"", afterRecharge);
			Assert.Contains("_buttonBuy1 [tap]", afterRecharge);
			IW_Profile saved = TestGame.SavedProfile(save);
			Assert.Equal(40, saved.Slot.totalCoin["coin"]);
			// The pack added eight cards the profile had no entry for.
			Assert.Equal(owned + 8, saved.Slot.UnlockInfo.Count);
		}

		[Fact]
		public void ACardIsCompletedWithCoins()
		{
			string save = TestGame.PastTheTutorial(coins: 1000);
			// The profile starts with two Maneuver.
			Assert.Equal(2, TestGame.SavedProfile(save).Slot.UnlockInfo[IW_CardTypes.Maneuver]);
			// Complete, then minus: the count shown before sure is one card at 30 coins.
			string screens = TestGame.Play(save, FromLobby("tap StoreButton", "wait 2", "tap Tab1/TabButton", "wait 1", "tap _completeButton", "wait 1",
				"tap _minusButton", "show", "tap _sureButton", "wait 3", "tap _unlockPage", "wait 1"));
			Assert.Contains("_cardName \"Maneuver\"", screens);
			Assert.Contains("_costLabel \"30\"", screens);
			IW_Profile saved = TestGame.SavedProfile(save);
			// One more card for 30 coins: 2 up to 3, 1000 down to 970.
			Assert.Equal(3, saved.Slot.UnlockInfo[IW_CardTypes.Maneuver]);
			Assert.Equal(970, saved.Slot.totalCoin["coin"]);
		}

		[Fact]
		public void OnlyAPaymentTheServiceConfirmsCreditsCoinsAndTheWaitingPurchaseGoesOn()
		{
			// In this process: the payment service answers through Pay.message, which only the test can call.
			TestGame.Boot();
			IW_Creator creator = IW_Creator.Instance();
			creator.InstantiateRechargeDialog();
			// Coins below the 120 the dialog is opened for.
			IW_GameGlobal.CurrentProfile.Slot.totalCoin["coin"] = 100;
			bool purchased = false;
			// 120 is the price waiting on the recharge; the callback marks the waiting purchase
			// done.
			creator.RechargeDialog.Init(120, () => purchased = true);
			// Tapping sure asks the payment service to pay; two seconds of frames then pass with
			// no answer.
			Assert.True(NGUIInput.Tap(creator.RechargeDialog.transform.Find("buttonSure").gameObject));
			for (int i = 0; i < 60; i++) EngineLoop.Tick(1f / 30f);
			// Without a confirmation, no coins are credited and the purchase does not go on.
			Assert.Equal(100, creator.GlobalConfig.GetCoin());
			Assert.False(purchased);
			Pay pay = Camera.main.GetComponent<Pay>();
			// Success answers from the payment service, delivered the way Pay receives them.
			pay.message("GAMECENTER_SUCCESS");
			pay.message("MI_XIAOMI_GAMECENTER_SUCCESS");
			for (int i = 0; i < 60; i++) EngineLoop.Tick(1f / 30f);
			// 100 held + 300 credited − 120 for the waiting purchase = 280.
			Assert.Equal(100 + 300 - 120, creator.GlobalConfig.GetCoin());
			Assert.True(purchased);
		}

		[Fact]
		public void ARecommendedDeckIsBoughtAndUsed()
		{
			string save = TestGame.PastTheTutorial(coins: 1000);
			IW_Profile profile = TestGame.SavedProfile(save);
			// A player without the card the sixth mission's deck adds.
			profile.Slot.UnlockInfo.Remove(IW_CardTypes.CarbineMusket);
			profile.Save();
			string screens = TestGame.Play(save, FromLobby("tap MapIconPivot5/UI_MapIconButton(Clone)", "wait 2", "tap RecommendButton", "wait 2", "show",
				"tap buyAllButton", "wait 1", "tap Dialog/_buttonSure", "wait 3", "tap _unlockPage", "wait 1", "tap useThisDeck", "wait 2", "show"));
			// The buy-all button's label shows the missing cards' price of 500.
			Assert.Contains("_completeButton/Label \"购买：500  \"", screens);
			Assert.Contains("_startMissionButton", screens.Split("useThisDeck").Last());
			IW_Profile saved = TestGame.SavedProfile(save);
			// 1000 − 500 leaves 500.
			Assert.Equal(500, saved.Slot.totalCoin["coin"]);
			// Buying fills the card up to 4.
			Assert.Equal(4, saved.Slot.UnlockInfo[IW_CardTypes.CarbineMusket]);
			// useThisDeck made the recommended deck the selected one: 20 cards, including the
			// bought card.
			IW_Deck deck = saved.Slot.GetDeck(saved.Slot.SelectedDeck.Value).Value;
			Assert.Equal(20, deck.Cards.Count());
			Assert.Contains(IW_CardTypes.CarbineMusket, deck.Cards);
		}

		[Fact]
		public void TheGiftAfterTheTutorialIsTakenOnce()
		{
			// The step right after the fifth mission, where the lobby offers the gift.
			string save = TestGame.PastTheTutorial(coins: 1000, guide: Guide.Guide94FifthMissionComplete);
			string screens = TestGame.Play(save, FromLobby("wait 2", "show", "tap drawButton", "wait 3", "tap _unlockPage", "wait 1"));
			// The gift shows two cards and 300 coins.
			Assert.Contains("NewGamerGiftWidget/cardCoin1/CardCount \"X2\"", screens);
			Assert.Contains("NewGamerGiftWidget/cardCoin1/Coin/CoinCount \"X300\"", screens);
			IW_Profile saved = TestGame.SavedProfile(save);
			// 1000 + 300 coins, and the two cards are ArmorChassis.
			Assert.Equal(1300, saved.Slot.totalCoin["coin"]);
			Assert.Equal(2, saved.Slot.UnlockInfo[IW_CardTypes.ArmorChassis]);
			// The mission is recorded with its gift taken, so the next run does not offer it
			// again.
			Assert.Contains(IW_MissionTypes.CharlestonSC, saved.Slot.MissionAndGetGift);
			Assert.DoesNotContain("NewGamerGiftWidget", TestGame.Play(save, FromLobby("wait 2", "show")));
			// Coins stay at 1300.
			Assert.Equal(1300, TestGame.SavedProfile(save).Slot.totalCoin["coin"]);
		}

		[Fact]
		public void TheGiftAfterALostMissionIsBoughtWithCoinsOnce()
		{
			// Five unit cards four times each, a 20-card deck.
			var units = new[] { IW_CardTypes.PrototypeChassis, IW_CardTypes.LightChassis, IW_CardTypes.Scout, IW_CardTypes.InexperiencedRiflemen, IW_CardTypes.ArmorChassis }.SelectMany(card => Enumerable.Repeat(card, 4));
			string save = TestGame.PastTheTutorial(missionsBeaten: 6, coins: 1000, selectedDeck: new IW_Deck { Name = "Units", Cards = units.ToList() });
			// Talladega, lost by waiting while its opponent plays; its gift is offered on the loss screen.
			string screens = TestGame.Play(save, FromLobby("tap MapIconPivot6/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 3", "tap MissionStoryBack", "wait 300", "show", "tap GiftWidget/drawButton", "wait 3", "tap _unlockPage", "wait 1"));
			Assert.Contains("GiftWidget/drawButton", screens);
			IW_Profile saved = TestGame.SavedProfile(save);
			Assert.Contains(IW_MissionTypes.TalladegaAL, saved.Slot.MissionAndGetGift);
			// The gift gives two copies of the mission's gift card.
			Assert.Equal(2, saved.Slot.UnlockInfo[IW_MissionTypes.TalladegaAL.GiftCard.Value.Card]);
		}
	}
}
