/*
 * Starts the game from new save folders and checks the start screen, the way to the map, and that
 * a saved profile is loaded on the next run.
 */
namespace IroncladWar.Tests
{
	using System.Linq;
	using Xunit;

	public class StartTests
	{
		[Fact]
		public void StartScreenLoadsAndATapReachesTheCampaignMap()
		{
			string screens = TestGame.Play(TestGame.NewSaveFolder(), "wait 8", "show", "tap _backgroundBoxCollider", "wait 3", "show");
			// Split at the first LobbyWidget: the start screen's dump lies before it, the lobby's
			// after.
			string[] parts = screens.Split("LobbyWidget", 2);
			Assert.Contains("_startMenuWidget/_tip \"", parts[0]);
			Assert.Contains("_campaignButton", parts[1]);
			Assert.Contains("MapIconPivot0/", parts[1]);
		}

		[Fact]
		public void ALaterRunLoadsTheProfileTheFirstSaved()
		{
			string save = TestGame.NewSaveFolder();
			TestGame.Play(save, TestGame.ToLobby);
			IW_Profile first = TestGame.SavedProfile(save);
			// Written between runs; the second run shows it only if it loads this profile.
			first.Slot.totalCoin["coin"] = 123;
			first.Save();
			Assert.Contains("CoinCount \"123\"", TestGame.Play(save, TestGame.ToLobby.Append("show").ToArray()));
		}
	}
}
