/*
 * Checks the mission catalogue after load, and the order in which the campaign unlocks missions as
 * a profile records them won.
 */
namespace IroncladWar.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Impeller;
	using Xunit;

	public class MissionTests
	{
		[Fact]
		public void LoadRegistersEachCampaignMissionOnceWithItsOpponent()
		{
			TestGame.Boot();
			var listed = IW_Archetypes.GetByType<IW_CampaignType>().SelectMany(campaign => campaign.Missions).ToList();
			var registered = IW_Archetypes.GetByType<IW_MissionType>();
			Assert.Equal(52, listed.Count);
			// No mission appears twice across campaigns.
			Assert.Equal(listed.Count, listed.Distinct().Count());
			foreach (var mission in listed)
			{
				Assert.Single(registered, x => x == mission);
				Assert.Equal(Archetype.Mission, mission.ContentID.Archetype);
				string name = ((IW_MissionTypes.ID)mission.ContentID.Instance).ToString();
				// Each ID enum name must match a static field in IW_MissionTypes, public or not.
				Assert.Same(mission, typeof(IW_MissionTypes).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
				var opponent = typeof(IW_ArtificialPlayerConfigurations).GetField(name);
				// A configuration field with the same name is the mission's opponent; without one,
				// the opponent is Idle.
				Assert.Same(opponent != null ? opponent.GetValue(null) : IW_ArtificialPlayerConfigurations.Idle, mission.ArtificialPlayerConfiguration);
				Assert.False(string.IsNullOrEmpty(mission.Name));
				Assert.False(string.IsNullOrEmpty(mission.Location));
			}
		}

		[Fact]
		public void CampaignMissionsUnlockInOrderAsTheProfileRecordsThemBeaten()
		{
			TestGame.Boot();
			var missions = IW_CampaignTypes.Main.Missions;
			var slot = new IW_Profile.ProfileSlot();
			for (int beaten = 0; beaten < missions.Length; beaten++)
			{
				var record = slot.GetBeatenMissions();
				// With n missions beaten, only the first n + 1 are playable: with none beaten,
				// just the first.
				Assert.Equal(missions.Take(beaten + 1), missions.Where(x => x.IsPlayableBy(SteamID.CurrentPlayer, record)));
				// Beating a mission through UnlockCards with BeatMission is what records it.
				slot.UnlockCards(missions[beaten], CardUnlockEvent.BeatMission);
				Assert.True(missions[beaten].MissionIsBeaten(slot));
			}
		}
	}
}
