namespace IroncladWar.Tests
{
	using System.Linq;
	using System.Text.RegularExpressions;
	using Xunit;

	public class CampaignTests
	{
		/// <summary>
		/// A player who has been through the guide: its five missions (and, for a later player, the
		/// ones after) beaten with their cards unlocked, the guide's gifts received, its last step
		/// saved, and a deck of the unlocked units and two repairs selected.
		/// </summary>
		static string PastTheTutorial(int missionsBeaten = 5, bool deckSelected = true)
		{
			string save = TestGame.NewSaveFolder();
			IW_Profile profile = TestGame.SavedProfile(save);
			var slot = profile.Slot;
			foreach (var mission in IW_CampaignTypes.Main.Missions.Take(missionsBeaten))
			{
				slot.UnlockCards(mission, CardUnlockEvent.BeatMission);
				slot.MissionAndGetAwardTimes[mission] = 1;
			}
			foreach (var mission in IW_CampaignTypes.Main.Missions.Take(5))
			{
				slot.UnlockCards(new[] { mission.GiftCard.Value });
				slot.MissionAndGetGift.Add(mission);
			}
			slot.guid = IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward;
			long deck = slot.CreateDeck();
			var units = slot.UnlockInfo.Where(card => card.Key.Suit == CardSuit.Ironclad || card.Key.Suit == CardSuit.Infantry).SelectMany(card => Enumerable.Repeat(card.Key, card.Value));
			slot.UpdateDeck(deck, new IW_Deck { Name = "Units", Cards = units.Take(18).Concat(new[] { IW_CardTypes.Repair, IW_CardTypes.Repair }).ToList() });
			if (deckSelected) slot.SelectedDeck = deck;
			profile.Save();
			return save;
		}

		/// <summary>The screens a run showed: each "show" in commands is followed by Next, which the host answers as unknown.</summary>
		const string Next = "next";

		static string[] Screens(string output)
		{
			return output.Split("unknown command: " + Next);
		}

		/// <summary>
		/// A new player's first mission (the first tutorial) played from the start through the
		/// guide's steps to its win: deploy the chassis in row 2, maneuver it into row 3, repair it
		/// once the riflemen there have hit it, and let it cross.
		/// </summary>
		static string[] ToFirstTutorialWon()
		{
			return TestGame.ToLobby.Concat(new[] { "tap GuideBg", "wait 1", "tap GuideWidget/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 3", "tap MissionStoryBack", "wait 5",
				"tap GuideWidget/UI_Card(Clone)", "wait 1", "touch 300 240", "wait 4", "tap GuideBg", "wait 15",
				"tap GuideWidget/UI_Card(Clone)", "wait 1", "touch 424 244.5", "wait 1", "touch 300 145", "wait 2", "tap GuideBg", "wait 13",
				"tap GuideBg", "wait 2", "tap GuideWidget/UI_Card(Clone)", "wait 1", "touch 640 145.5", "wait 2", "tap GuideBg", "wait 40" }).ToArray();
		}

		[Fact]
		public void TheMapShowsTheCampaignsMissionsAndAMissionsDetails()
		{
			string[] parts = Screens(TestGame.Play(PastTheTutorial(missionsBeaten: 8), TestGame.ToLobby.Concat(new[] { "show", Next, "tap ButtonMap0", "wait 1", "show", Next, "tap MapIconPivot2/UI_MapIconButton(Clone)", "wait 2", "show" }).ToArray()));
			// The map opens on the latest campaign: its first mission (the ninth) only.
			Assert.Contains("_campaignName \"Campaign 2\"", parts[0]);
			Assert.Contains("MapIconPivot8/UI_MapIconButton(Clone) [tap]", parts[0]);
			Assert.DoesNotContain("MapIconPivot7/", parts[0]);
			// No mission is picked yet: no start button.
			Assert.DoesNotContain("_startMissionButton", parts[0]);
			// Its button brings the first campaign's eight missions back.
			Assert.Contains("_campaignName \"Campaign 1\"", parts[1]);
			Assert.Equal(8, parts[1].Split("/UI_MapIconButton(Clone) [tap]").Length - 1);
			Assert.DoesNotContain("MapIconPivot8/", parts[1]);
			// A beaten mission: its name, place, description, the cards it unlocked and its coins.
			Assert.Contains("_missionName \"Washington\"", parts[2]);
			Assert.Contains("_missionLocation \"District of Columbia\"", parts[2]);
			Assert.Contains("_missionDescription \"Win against Confederate Army at Washington.\"", parts[2]);
			Assert.Equal(4, Regex.Matches(parts[2], "CardUnlockGrid/UI_Card\\(Clone\\)/_infantry/name(#\\d)? \"Scout\"").Count);
			Assert.Contains("BasicAward0 \"+30\"", parts[2]);
			Assert.Contains("GetAwardTimes0 \"1/3\"", parts[2]);
		}

		[Fact]
		public void TheStartButtonStartsTheMissionWithTheSelectedDeck()
		{
			string save = PastTheTutorial(deckSelected: false);
			string[] pickSavannah = TestGame.ToLobby.Concat(new[] { "tap MapIconPivot5/UI_MapIconButton(Clone)", "wait 2", "show" }).ToArray();
			string noDeck = TestGame.Play(save, pickSavannah);
			Assert.Contains("_reason1 \"不能开始游戏\"", noDeck);
			Assert.Contains("_reason2 \"你还没有准备好\"", noDeck);
			Assert.DoesNotContain("_startMissionButton", noDeck);

			IW_Profile profile = TestGame.SavedProfile(save);
			profile.Slot.SelectedDeck = profile.Slot.GetDeckIDs("Units")[0];
			profile.Save();
			string battle = Screens(TestGame.Play(save, pickSavannah.Concat(new[] { Next, "tap _startMissionButton", "wait 3", "tap MissionStoryBack", "wait 4", "show" }).ToArray()))[1];
			Assert.DoesNotContain("LobbyWidget", battle);
			Assert.Contains("PlayerUIWidget/menuButton [tap]", battle);
			Assert.Equal(3, Regex.Matches(battle, "CardParent/UI_Card\\(Clone\\)(#\\d)? \\[tap\\]").Count);
		}

		[Fact]
		public void AWonBattleShowsTheResultAndItsCoinsGoToTheProfile()
		{
			string save = TestGame.NewSaveFolder();
			string result = TestGame.Play(save, ToFirstTutorialWon().Append("show").ToArray());
			Assert.Contains("leftTeamInfo/victoryPointsTracker/victoryPoints \"1/1\"", result);
			Assert.Contains("missionSummaryWidget/awardTimes \"第1/3次过关\"", result);
			Assert.Contains("missionSummaryWidget/_coinNoLabel \"+30\"", result);
			Assert.Contains("missionSummaryWidget/_extraNoLabel \"+10\"", result);
			Assert.Contains("missionSummaryWidget/continueButton [tap]", result);
			var slot = TestGame.SavedProfile(save).Slot;
			Assert.Equal(40, slot.totalCoin["coin"]);
			Assert.Equal(1, slot.MissionAndGetAwardTimes[IW_MissionTypes.SecondTutorial]);
		}

		[Fact]
		public void AfterContinueTheUnlockedCardsAreShownAndSavedAndTheNextMissionAppears()
		{
			string save = TestGame.NewSaveFolder();
			var commands = ToFirstTutorialWon().Concat(new[] { "tap continueButton", "wait 5", "show", Next })
				.Concat(new[] { 0, 0, 0, 0, 1, 1, 2, 2 }.Select(pivot => "tap Pivot" + pivot + "/UI_FlashyCard(Clone)/_pivot/UI_Card(Clone)")).Concat(new[] { "wait 4", "show" });
			string[] screens = Screens(TestGame.Play(save, commands.ToArray()));
			string page = screens[0], map = screens[1];
			Assert.Contains("UnlockPageWidget/Title \"恭喜您过关了!\"", page);
			Assert.Equal(4, Regex.Matches(page, "UnlockPageWidget/Pivot0/UI_FlashyCard\\(Clone\\)/_pivot/UI_Card\\(Clone\\)/_chassis/name(#\\d)? \"Prototype Chassis\"").Count);
			Assert.DoesNotContain("MapIconPivot1/", page);
			Assert.DoesNotContain("UnlockPageWidget", map);
			Assert.Contains("MapIconPivot1/UI_MapIconButton(Clone) [tap]", map);
			var slot = TestGame.SavedProfile(save).Slot;
			Assert.True(IW_MissionTypes.SecondTutorial.MissionIsBeaten(slot));
			Assert.Equal(4, slot.UnlockInfo[IW_CardTypes.PrototypeChassis]);
		}
	}
}
