/*
 * Pairs a card a player intends to play with the player's ID and the chosen targets. GetAction
 * resolves the card's suit into the delegate that carries the play out on the battlefield.
 */
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_PendingBattlefieldAction
    {
        // Convenience wrapper around a battlefield action.
        public readonly int PlayerID;
        public IW_CardInstance PendingCard;
        public readonly IW_IBattlefieldTarget[] Targets;

        public IW_PendingBattlefieldAction(IW_CardInstance card, int playerID,
            IEnumerable<IW_IBattlefieldTarget> targets)
        {
            PendingCard = card;
            PlayerID = playerID;
            // ToArray takes a snapshot, so later changes to the caller's sequence do not alter the
            // stored targets.
            Targets = targets.ToArray();
        }

        public BattlefieldActionDelegate GetAction()
        {
            BattlefieldActionDelegate action = null;
            // Action cards supply their own PerformAction. Infantry and Ironclad cards get a
            // deploy action that honours the swapped story sprite, and Part cards get an install
            // action. Any other suit leaves the result null.
            switch (PendingCard.Type.Suit) {
                case CardSuit.Action:
                    action = PendingCard.Type.PerformAction;
                    break;
                case CardSuit.Infantry:
                case CardSuit.Ironclad:
                    action = IW_CardType.CreateDeployAction(PendingCard.Type, PendingCard.SwappedStorySprite);
                    break;
                case CardSuit.Part:
                    action = IW_CardType.CreatePartInstallAction(PendingCard.Type);
                    break;
            }
            return action;
        }
    }
}
