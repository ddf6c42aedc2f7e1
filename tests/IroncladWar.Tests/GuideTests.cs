/*
 * Runs the game through scripted input and checks the tutorial guide from its screen dumps and
 * saved profile. TestGame.Play starts the game on a save folder, performs tap, touch, wait and
 * show commands in order and returns the dumps as text. Each run reads the profile and config that
 * the previous run, or the test itself, saved there. Several tests write a profile as the game
 * would save it at some guide step and then check that the next run goes on from that step.
 */
namespace IroncladWar.Tests
{
	using System.IO;
	using System.Linq;
	using Xunit;

	public class GuideTests
	{
		[Fact]
		public void TheGuideLeadsThroughTheFirstStepsAndItsStepSurvivesARestart()
		{
			string save = TestGame.NewSaveFolder();
			string screens = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "show", "tap GuideBg", "wait 1", "show",
				"tap GuideWidget/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 3", "tap MissionStoryBack", "wait 5", "show" }).ToArray());
			// IndexOf gives -1 for a missing line, so the check that welcome is 0 or more,
			// together with the strict order, also requires the other two to be present.
			int welcome = screens.IndexOf("GuideWidget/GuideBg [tap]");
			int firstMission = screens.IndexOf("GuideWidget/UI_MapIconButton(Clone) [tap]");
			int firstCard = screens.IndexOf("GuideWidget/UI_Card(Clone)/_chassis/name \"Prototype Chassis\"");
			Assert.True(welcome >= 0 && welcome < firstMission && firstMission < firstCard, screens);

			// As the program saves it once the first tutorial is won.
			IW_Profile won = TestGame.SavedProfile(save);
			won.Slot.UnlockCards(IW_MissionTypes.SecondTutorial, CardUnlockEvent.BeatMission);
			// The step saved at the end of the first win; closing the gift must move it on.
			won.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess;
			won.Save();
			TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap NewGamerGiftWidget/exitButton", "wait 2" }).ToArray());
			// After the gift is closed, the saved step is the award step.
			Assert.Equal(IroncladWar_GuideWidget.GuideName.Guide19FirstMissionAward, TestGame.SavedProfile(save).Slot.guid);
			// A third run from that step highlights the next tutorial.
			string next = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap GuideWidget/UI_MapIconButton(Clone)", "wait 2", "show" }).ToArray());
			Assert.Contains("_missionName \"Third Tutorial\"", next);
		}

		/// <summary>
		/// The second tutorial through the guide's steps to its win (the first is played so in
		/// CampaignTests): deploy a chassis in row 2 and arm it, stop it at column 2 before the
		/// enemy ironclad, send it on once that one is destroyed.
		/// </summary>
		[Fact]
		public void TheSecondTutorialIsPlayedThroughTheGuideToItsWin()
		{
			string save = TestGame.NewSaveFolder();
			// As the program saves it once the first tutorial is won and its gift closed.
			IW_Profile profile = TestGame.SavedProfile(save);
			profile.Slot.UnlockCards(IW_MissionTypes.SecondTutorial, CardUnlockEvent.BeatMission);
			profile.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide19FirstMissionAward;
			profile.Save();
			// The taps and waits follow the guide's steps in its order; the touches are
			// battlefield positions, and the long waits let units march and fight before the next
			// step.
			string result = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap GuideWidget/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 3", "tap MissionStoryBack", "wait 5",
				"tap countdownButton", "wait 1", "tap CardParent/UI_Card(Clone)", "wait 1", "touch 208 244.5", "wait 4", "tap GuideWidget/UI_Card(Clone)", "wait 1", "touch 208 244.5", "wait 2",
				"tap GuideBg", "wait 2", "tap GuideBg", "wait 20", "touch 424 244.5", "wait 2", "tap GuideBg", "wait 35", "touch 424 244.5", "wait 2",
				"tap GuideBg", "wait 2", "tap GuideBg", "wait 60", "show" }).ToArray());
			Assert.Contains("leftTeamInfo/victoryPointsTracker/victoryPoints \"1/1\"", result);
			Assert.Contains("missionSummaryWidget/continueButton [tap]", result);
			// The mission this guide plays is of type ThirdTutorial, so its beaten record is what
			// the win leaves.
			Assert.True(IW_MissionTypes.ThirdTutorial.MissionIsBeaten(TestGame.SavedProfile(save).Slot));
		}

		[Fact]
		public void TheThirdTutorialsHighlightedDeckButtonOpensTheDeckList()
		{
			// As the program saves it once the second tutorial is won.
			string save = TestGame.PastTheTutorial(missionsBeaten: 2, guide: IroncladWar_GuideWidget.GuideName.Guide37FinalHint);
			// The gift closes first, then the guide's highlighted map icon and deck preview are
			// tapped.
			string screen = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap NewGamerGiftWidget/exitButton", "wait 2", "tap GuideWidget/UI_MapIconButton(Clone)", "wait 2",
				"tap GuideWidget/_deckButton/_deckPreview", "wait 2", "show" }).ToArray());
			// The deck list is open, and the guide highlights its create button.
			Assert.Contains("DeckListWidget/_exitButton [tap]", screen);
			Assert.Contains("GuideWidget/CreateButtonFrame0/_createButton [tap]", screen);
		}

		[Fact]
		public void PickingTheFourthTutorialDescribesItsFlagAndGoesOnToTheRecommendedDeck()
		{
			// As the program saves it once the third tutorial is won with the deck the guide builds.
			var deck = new[] { IW_CardTypes.PrototypeChassis, IW_CardTypes.LightChassis, IW_CardTypes.Revolver, IW_CardTypes.RifledMusket }.SelectMany(card => Enumerable.Repeat(card, 4))
				.Concat(new[] { IW_CardTypes.Repair, IW_CardTypes.Repair, IW_CardTypes.Maneuver, IW_CardTypes.Maneuver });
			string save = TestGame.PastTheTutorial(missionsBeaten: 3, guide: IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionComplete, selectedDeck: new IW_Deck { Name = "Guided", Cards = deck.ToList() });
			// next is not a command, so the unknown-command line the run prints splits the output
			// into the screens before and after the guide background tap.
			string[] screens = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap NewGamerGiftWidget/exitButton", "wait 2", "tap GuideWidget/UI_MapIconButton(Clone)", "wait 2",
				"show", "next", "tap GuideWidget/GuideBg", "wait 2", "show" }).ToArray()).Split("unknown command: next");
			// Before the tap: the picked mission's name and the guide's background waiting for a
			// tap.
			Assert.Contains("_missionName \"Swamp\"", screens[0]);
			Assert.Contains("GuideWidget/GuideBg [tap]", screens[0]);
			// After it, the guide points to the recommended deck button.
			Assert.Contains("GuideWidget/RecommendButton [tap]", screens[1]);
		}

		[Fact]
		public void SoundOffInThePauseMenuIsSavedAndReadBackAtTheNextStart()
		{
			string save = TestGame.NewSaveFolder();
			TestGame.Play(save, TestGame.ToLobby);
			IW_Profile pastTheGuide = TestGame.SavedProfile(save);
			// A step past the whole guide, so the first map icon can be played without the guide
			// leading.
			pastTheGuide.Slot.guid = IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward;
			pastTheGuide.Save();
			// Reused by both runs, so the second opens the same menu to show the label.
			string[] toPauseMenu = TestGame.ToLobby.Concat(new[] { "tap MapIconPivot0/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 3", "tap menuButton", "wait 1" }).ToArray();
			TestGame.Play(save, toPauseMenu.Append("tap soundButton").ToArray());
			// The sound button's off state is written to config.txt in the save folder as volume
			// 0.
			Assert.Contains("SoundVolume = 0", File.ReadAllText(Path.Combine(save, "config.txt")));
			// The next start reads the config back, so the menu label shows the off text.
			Assert.Contains("soundLabel \"声音：关\"", TestGame.Play(save, toPauseMenu.Append("show").ToArray()));
		}
	}
}
