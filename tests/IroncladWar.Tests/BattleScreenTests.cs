namespace IroncladWar.Tests
{
	using System.Linq;
	using System.Text.RegularExpressions;
	using Xunit;
	using C = IroncladWar.IW_CardTypes;

	public class BattleScreenTests
	{
		// Past the guide with the first ten Main missions beaten, the next one (Baton Rouge) being the eleventh icon, and a
		// deck of their units that cost at most the 3 AP a battle starts with: any card drawn deploys on a row.
		static string PastTheTutorial()
		{
			var cards = new[] { C.PrototypeChassis, C.LightChassis, C.IndustrialChassis, C.Scout, C.InexperiencedRiflemen }.SelectMany(card => Enumerable.Repeat(card, 4));
			return TestGame.PastTheTutorial(missionsBeaten: 10, selectedDeck: new IW_Deck { Name = "Units", Cards = cards.ToList() });
		}

		// From the start to the battle, past the mission's intro.
		static readonly string[] ToBattle = TestGame.ToLobby.Concat(new[] { "tap MapIconPivot10/UI_MapIconButton(Clone)", "wait 2", "tap _startMissionButton", "wait 4", "tap MissionStoryBack", "wait 4" }).ToArray();

		// Square (I, J)'s centre: x = 154 + 108 * (I + 0.5), y = 96 + 99 * (3.5 - J); row J's deploy square is (0, J).
		static readonly string[] RowY = { "442.5", "343.5", "244.5", "145.5" };
		const string TouchRow1 = "touch 208 343.5";

		static string[] Left(string screens, string tracker)
		{
			return Regex.Matches(screens, "leftTeamInfo/playerTracker/" + tracker + " \"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void ACardTappedThenPlayedOnARowLeavesTheHandAndSpendsItsActionPoints()
		{
			string screens = TestGame.Play(PastTheTutorial(), ToBattle.Concat(new[] { "show", "tap UI_Card(Clone)", TouchRow1, "wait 0.5", "show" }).ToArray());
			string before = screens.Split("menuButton [tap]")[1];
			Assert.Equal(3, Regex.Matches(before, "CardParent/UI_Card\\(Clone\\)(#\\d)? \\[tap\\]").Count);
			Assert.Equal(new[] { "3", "2" }, Left(screens, "_handSize"));
			Assert.True(int.Parse(Left(screens, "_availableActionPoints")[1]) < 3);
		}

		[Fact]
		public void APlayRefusedOnTheFieldOrByTheServerIsAnswered()
		{
			// A touch beside the rows asks for a row; with the AP recycled away the server refuses the
			// play and the card says so.
			var commands = ToBattle.Concat(new[] { "wait 12", "tap UI_Card(Clone)", "touch 640 50", "show" })
				.Concat(Enumerable.Repeat("tap RecycleButton", 8)).Concat(new[] { TouchRow1, "wait 0.5", "show" });
			string screens = TestGame.Play(PastTheTutorial(), commands.ToArray());
			Assert.Contains("battleMessageLabel \"点击选择【闪烁的白条】\"", screens);
			Assert.Equal(new[] { "5", "5" }, Left(screens, "_handSize"));
			Assert.Equal("0", Left(screens, "_availableActionPoints")[1]);
			Assert.Contains("_uiHandLabel \"无效\\n的目标\"", screens);
		}

		[Fact]
		public void UnitsPlayedOnEachRowInTurnMarchFightAndDieWithoutAScriptError()
		{
			// Deaths and crossings play effects the art leaves empty.
			var plays = Enumerable.Range(0, 40).SelectMany(i => new[] { "tap UI_Card(Clone)", "touch 208 " + RowY[i % 4], "wait 2" });
			string screens = TestGame.Play(PastTheTutorial(), ToBattle.Concat(plays).Append("show").ToArray());
			Assert.Contains("leftTeamInfo/victoryPointsTracker/victoryPoints", screens);
		}
	}
}
