using Xunit;

// The game's state is global (the engine's world, the type tables, the profile): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IroncladWar.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using Impeller;

	/// <summary>Runs the program as a person does (host/, typed commands), and boots its rules for tests that drive them directly.</summary>
	public static class TestGame
	{
		static bool booted;

		/// <summary>A new, empty save folder (the platform's save path) for one player's runs.</summary>
		public static string NewSaveFolder()
		{
			return Path.Combine(Path.GetTempPath(), "ironcladwar-tests", Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// One run of the program from its start: host/ with these commands typed in, the save path
		/// at saveFolder. Returns what it printed; fails on an error the game's scripts threw.
		/// </summary>
		public static string Play(string saveFolder, params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			start.Environment["PERSISTENT_DATA_PATH"] = saveFolder;
			using (var host = Process.Start(start))
			{
				var errors = host.StandardError.ReadToEndAsync();
				foreach (var command in commands) host.StandardInput.WriteLine(command);
				host.StandardInput.Close();
				string output = host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				Xunit.Assert.True(errors.Result.Length == 0, "the game threw:\n" + errors.Result);
				return output;
			}
		}

		/// <summary>The commands that load the start screen and tap through it to the campaign map.</summary>
		public static readonly string[] ToLobby = { "wait 8", "tap _backgroundBoxCollider", "wait 3" };

		/// <summary>
		/// What the start menu loads before the rules can run, done once in this process: the
		/// platform, the widgets the rules read, the type tables and the wire surrogates.
		/// </summary>
		public static void Boot()
		{
			if (booted) return;
			booted = true;
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", NewSaveFolder());
			Global.Platform = new IW_UnityPlatform();
			IW_GameGlobal.CurrentProfile = new IW_Profile();
			var creator = new UnityEngine.GameObject("UI Root").AddComponent<IW_Creator>();
			creator.InstantiateGlobalConfig();
			creator.InstantiateGuideWidget();
			IW_CardTypes.Load();
			IW_MissionTypes.Load();
			IW_CampaignTypes.Load();
			IW_AuraTypes.Load();
			IW_TrapTypes.Load();
			IW_AchievementTypes.Load();
			IW_UnlockChallengeTypes.Load();
			typeof(IroncladWar_StartMenuWidget).GetMethod("AddAllTypesSurrogateToTypeModel", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(RuntimeHelpers.GetUninitializedObject(typeof(IroncladWar_StartMenuWidget)), null);
		}

		/// <summary>
		/// The battlefield of a two-player skirmish launched as the lobby launches one; the battle
		/// handler owns it and keeps it private, so it is read by its type.
		/// </summary>
		public static IW_Battlefield NewBattlefield()
		{
			Boot();
			var clients = new List<IW_LobbyClientInfo> { IW_LobbyClientInfo.NewHumanPlayer(1, new SteamID(1), true), IW_LobbyClientInfo.NewHumanPlayer(2, new SteamID(2), false) };
			clients[0].Team = TeamChoice.LeftTeam;
			clients[1].Team = TeamChoice.RightTeam;
			var handler = new IW_BattleChannelHandler(new IW_BattleChannelHandler.LaunchParameters { GameInfo = new IW_LobbyGameInfo(new IW_MissionType(), GameMode.Skirmish), LobbyClients = clients });
			return (IW_Battlefield)typeof(IW_BattleChannelHandler).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(IW_Battlefield)).GetValue(handler);
		}

		/// <summary>
		/// A new player's save folder, saved as the program saves it once the guided missions and
		/// these Main missions are beaten: their cards unlocked, the guide at its last step.
		/// </summary>
		public static string PastTheTutorial(int missionsBeaten = 5, int coins = 0, IroncladWar_GuideWidget.GuideName guide = IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward, IW_Deck selectedDeck = null)
		{
			string save = NewSaveFolder();
			IW_Profile profile = SavedProfile(save);
			foreach (var mission in IW_CampaignTypes.Main.Missions.Take(missionsBeaten)) profile.Slot.UnlockCards(mission, CardUnlockEvent.BeatMission);
			profile.Slot.guid = guide;
			profile.Slot.totalCoin["coin"] = coins;
			if (selectedDeck != null)
			{
				profile.Slot.SelectedDeck = profile.Slot.CreateDeck();
				profile.Slot.UpdateDeck(profile.Slot.SelectedDeck.Value, selectedDeck);
			}
			profile.Save();
			return save;
		}

		/// <summary>The profile a run left in saveFolder, read as the program's start reads it.</summary>
		public static IW_Profile SavedProfile(string saveFolder)
		{
			Boot();
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
			return IW_Profile.GetOrCreate();
		}
	}
}
