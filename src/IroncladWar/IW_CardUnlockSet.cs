/*
 * An immutable group of cards for the unlock grid; DrawEmpty makes every card in the group render
 * as an empty placeholder thumbnail instead of a full card.
 */
using Impeller;

namespace IroncladWar
{
	public struct IW_CardUnlockSet
	{
		public readonly string Title;
		public readonly Maybe<string> Subtitle;
		public readonly bool DrawEmpty;
		public readonly IW_CardAndNum[] Cards;

		public IW_CardUnlockSet(string title, Maybe<string> subtitle, bool drawEmpty, IW_CardAndNum[] cardsUnlocked)
		{
			this.Title = title;
			this.Subtitle = subtitle;
			this.DrawEmpty = drawEmpty;
			this.Cards = cardsUnlocked;
		}
	} // end struct IW_CardUnlockSet
} // end namespace IroncladWar
