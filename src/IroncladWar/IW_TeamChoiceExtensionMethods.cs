/*
 * Maps a team to its opponent and its facing direction: the left team faces right, and any other
 * value is treated as the right team, which faces left.
 */
using Impeller;

namespace IroncladWar
{
	public static class IW_TeamChoiceExtensionMethods
	{
		public static TeamChoice Opposite(this TeamChoice value)
		{
			return value == TeamChoice.LeftTeam ? TeamChoice.RightTeam : TeamChoice.LeftTeam;
		}

		public static Direction Facing(this TeamChoice value)
		{
			return value == TeamChoice.LeftTeam ? Direction.Right : Direction.Left;
		}
	}
}
