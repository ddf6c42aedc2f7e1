using System;
using System.Collections.Generic;
using UnityEngine;

namespace IroncladWar
{
	/// <summary>
	/// One team's victory points: a row of slots, one per point of the goal, that the flying coins
	/// land on, and a label with the landed count over the goal, refreshed every frame.
	/// </summary>
	public class IroncladWar_VictoryPointsTrackerWidget : MonoBehaviour
	{
		public UILabel victoryPoints;

		public float slotDistance = 20f;

		private IW_BattlefieldMirror battlefield;

		private TeamChoice team;

		private Func<int> animatedVictoryAmount;

		private Dictionary<TeamChoice, int> amountsToLower;

		private Transform[] slots = new Transform[0];

		public void Init(IW_BattlefieldMirror battlefield, IroncladWar_TeamInfoWidget teamInfo, TeamChoice team, Func<int> animatedVictoryAmount)
		{
			gameObject.SetActive(true);
			this.battlefield = battlefield;
			this.team = team;
			this.animatedVictoryAmount = animatedVictoryAmount;
			amountsToLower = null;

			Impeller.Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, transform);
			Transform prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_VictorySlot);
			slots = new Transform[battlefield.FixedGameInformation.CalculatedVictoryPointGoal];
			for (int i = 0; i < slots.Length; i++)
			{
				// The left team's row grows rightward, the right team's leftward, from the pivot.
				slots[i] = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, transform);
				slots[i].localPosition = new UnityEngine.Vector3((team == TeamChoice.LeftTeam ? 1 : -1) * slotDistance * i, 0f, 0f);
			}
		}

		/// <summary>
		/// The slot the index-th point's coin flies to; null once the goal's slots run out.
		/// </summary>
		public Transform GetVictorySlot(int index)
		{
			return index < slots.Length ? slots[index] : null;
		}

		/// <summary>
		/// The battlefield's lowered total reaches the mirror after this message, so the landed
		/// count is brought down to it from Update on.
		/// </summary>
		public void ShowTeamLosingVictoryPoints(Dictionary<TeamChoice, int> animatedVictoryAmount, TeamChoice team)
		{
			amountsToLower = animatedVictoryAmount;
			this.team = team;
		}

		private void Update()
		{
			if (amountsToLower != null && amountsToLower[team] > battlefield.TeamVictoryPoints[team])
			{
				amountsToLower[team] = battlefield.TeamVictoryPoints[team];
			}
			victoryPoints.text = string.Format("{0}/{1}", animatedVictoryAmount(), slots.Length);
		}
	}
}
