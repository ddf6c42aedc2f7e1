/*
 * Describes one campaign as an archetype: a display name, an optional DLC package, an optional
 * prerequisite mission and an ordered mission array. Next and previous lookups find a mission's
 * position in that array. They warn and yield Nothing when the mission is absent. Unlocking
 * depends on the current profile's beaten missions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using ProtoBuf;
using UnityEngine;

namespace IroncladWar
{
	public sealed class IW_CampaignType : IW_IArchetype
	{
		public IW_ContentID ContentID { get; set; }
		public string Name;

		public void CalculateDerivedValues()
		{
		}

		public void Validate()
		{
		}

		public Maybe<IW_MissionType> GetNextMission(IW_MissionType mission)
		{
			var missionList = this.Missions.ToList();

			// IndexOf finds the first equal entry, so a mission listed twice always resolves from
			// its first position.
			int index = missionList.IndexOf(mission);
			if(index == -1)
			{
				Verify.Warn("cannot find next mission; specified mission is not part of this campaign");
				return Maybe.Nothing;
			}
			else
			{
				// The result is Get(index + 1) on the list, and the return type shows it yields a
				// Maybe rather than a bare element.
				return missionList.Get(index + 1);
			}
		}

		public Maybe<IW_MissionType> GetPreviousMission(IW_MissionType mission)
		{
			var missionList = this.Missions.ToList();

			int index = missionList.IndexOf(mission);
			if(index == -1)
			{
				Verify.Warn("cannot find previous mission; specified mission is not part of this campaign");
				return Maybe.Nothing;
			}
			else
			{
				// For the first mission this asks for index -1, which is left to Get.
				return missionList.Get(index - 1);
			}
		}

		public bool IsOwned()
		{
			return true;
		}

		public IEnumerable<IW_CardType> GetAllCardsUnlockedByCampaign()
		{
			var result = new List<IW_CardType>();
			foreach(var mission in Missions)
			{
			}

			return result;
		}

		public float IconColorSaturation = 1.0f;

		public bool IsUnlockedByLocalPlayer()
		{
			var beatenMissions = IW_GameGlobal.CurrentProfile.Slot.GetBeatenMissions();
			// A campaign with no prerequisite is always unlocked; otherwise its prerequisite must
			// appear among the profile's beaten missions.
			return !PrerequisiteMission.HasValue || beatenMissions.Contains(PrerequisiteMission.Value);
		}

		public Maybe<string> DlcPackage = Maybe.Nothing;
		public Maybe<IW_MissionType> PrerequisiteMission = Maybe.Nothing;
		/// <summary>
		/// Starts as an empty array, so lookups on an unloaded campaign warn instead of throwing.
		/// </summary>
		public IW_MissionType[] Missions = new IW_MissionType[0];
	}
}
