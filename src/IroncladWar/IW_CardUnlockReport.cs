/*
 * Carries the outcome of one finished match into the card unlock screen: the unlock events that
 * fired, per-card upgrade counts, whether a quick skirmish card was won, and whether the match was
 * a win.
 */
using System.Collections.Generic;

namespace IroncladWar
{
	public sealed class IW_CardUnlockReport
	{
		public struct Upgrade
		{
			public readonly int TotalCardCount;
			public readonly int NewlyUnlockedCount;

			public Upgrade(int totalCount, int newlyUnlockedCount)
			{
				this.TotalCardCount = totalCount;
				this.NewlyUnlockedCount = newlyUnlockedCount;
			}
		}

		public bool NewlyCleared;
		public IW_MissionType Mission;
		public bool UnlockedQuickSkirmishCard;
		public bool IsWin;
		public List<CardUnlockEvent> Unlocks = new List<CardUnlockEvent>();
		public Dictionary<IW_CardType, Upgrade> Upgrades = new Dictionary<IW_CardType, Upgrade>();
	} // end class IW_CardUnlockReport
} // end namespace IroncladWar
