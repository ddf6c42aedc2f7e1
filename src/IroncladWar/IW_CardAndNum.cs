/*
 * An immutable pairing of a card type with a count. ToString renders it as the card name followed
 * by "#" and the count, for example "X #3".
 */
using Impeller;

namespace IroncladWar
{
    public struct IW_CardAndNum
    {
        public readonly IW_CardType Card;
        public readonly int Num;

        public IW_CardAndNum(IW_CardType card, int count)
        {
            Card = card;
            Num = count;
        }

        public override string ToString()
        {
            return string.Format("{0} #{1}", Card.Name, Num);
        }
    }
}
