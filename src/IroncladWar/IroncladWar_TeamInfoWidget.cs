/*
 * Builds one team's side panel for a battle. It decides whether the panel shows at all, then hides
 * every objective widget. It then starts the player tracker for that team's players and at most
 * one objective widget, chosen by the mission settings for the current game mode.
 */
using System.Collections.Generic;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TeamInfoWidget : MonoBehaviour
	{
		public IroncladWar_PlayerTrackerWidget playerTracker;

		public IroncladWar_VictoryPointsTrackerWidget victoryPointsTracker;

		public IroncladWar_UnitToKillWidget unitToKillWidget;

		public IroncladWar_TurnCounterWidget turnCounter;

		public IroncladWar_RepairCounterWidget repairCounterWidget;

		public PlantationCounterWidget plantationCounterWidget;

		private IW_BattlefieldMirror battlefield;

		/// <summary>
		/// animatedVictoryAmount is read later through a closure, so values written into it after
		/// this call still reach the victory points tracker.
		/// </summary>
		public void Init(TeamChoice team, IW_BattlefieldMirror battlefield,
			Dictionary<TeamChoice, int> animatedVictoryAmount)
		{
			this.battlefield = battlefield;

			// 是否显示敌方面板
			var shouldEnemyStatsBeVisible = !battlefield.Mission.Tutorial.HasValue ||
			                                battlefield.Mission.Tutorial.Value.ShowEnemyStats ||
			                                battlefield.FixedGameInformation.GameMode != GameMode.Campaign;


			victoryPointsTracker.gameObject.SetActive(false);
			unitToKillWidget.gameObject.SetActive(false);
			turnCounter.gameObject.SetActive(false);
			repairCounterWidget.gameObject.SetActive(false);
			plantationCounterWidget.gameObject.SetActive(false);

			// The panel is hidden only for the opponent team, and only in a campaign tutorial
			// mission that turns enemy stats off.
			if (shouldEnemyStatsBeVisible || battlefield.Mission.OpponentTeam != team)
			{
				gameObject.SetActive(true);
				var settings = battlefield.Mission
					.GetSettings(battlefield.FixedGameInformation.GameMode);

				// Init runs once for every player whose team matches this one.
				foreach (IW_PlayerMirror value in battlefield.Players.Values)
				{
					if (value.Team == team)
					{
						playerTracker.Init(value, battlefield, settings);
					}
				}

				// The branches below form a priority list, so a mission with both victory points
				// and a turn limit shows only the victory points tracker.
				if (settings.CanTeamWinWithVictoryPoints(team))
				{
					victoryPointsTracker.Init(battlefield, this, team, () => animatedVictoryAmount[team]);
				}
				else if (settings.UnitToKillForTeamToWin.HasValue &&
				         team == settings.UnitToKillForTeamToWin.Value.Item2)
				{
					string text;
					if (settings.UnitToKillForTeamToWin.Value.Item1 == IW_CardTypes.Dmitry)
					{
						text = string.Format("击败 {0}！",
							IW_CardTypes.Dmitry.Name);
					}
					else
					{
						text = string.Format("摧毁 {0}。",
							settings.UnitToKillForTeamToWin.Value.Item1
								.Name);
					}

					unitToKillWidget.Init(text);
				}
				else if (settings.TurnsBeforeTeamWins.ApplyOrDefault(false,
					         (System.Tuple<int, TeamChoice> x) => x.Item2 == team) &&
				         settings.ShowRepairCounter)
				{
					repairCounterWidget.Init(battlefield,
						settings.TurnsBeforeTeamWins.Value.Item1);
				}
				else if (settings.TurnsBeforeStalemate.HasValue)
				{
					turnCounter.Init(battlefield, L._("和局剩余"),
						settings.TurnsBeforeStalemate.Value);
				}
				else if (settings.TurnsBeforeTeamWins.HasValue &&
				         settings.TurnsBeforeTeamWins.Value.Item2.Equals(team) &&
				         !settings.ShowRepairCounter)
				{
					// The caption is picked by side: the right team sees a remaining-turns
					// caption, any other team a victory-in-sight one.
					var caption = (team == TeamChoice.RightTeam)
						? L._("剩余回合")
						: L._("胜利在望");
					turnCounter.Init(battlefield, caption,
						settings.TurnsBeforeTeamWins.Value.Item1);
				}
				else if (settings.AllowPlantationVictory.ValueEquals(team))
				{
					plantationCounterWidget.Init(battlefield);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
