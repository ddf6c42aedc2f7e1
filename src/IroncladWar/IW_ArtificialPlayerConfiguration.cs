/*
 * Holds the settings for one artificial player: name, deck, a factory that creates its player
 * object (a new IW_SmartPlayer by default), bonus values, interface theme, and nemesis name and
 * optional preview deck.
 */
using System;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_ArtificialPlayerConfiguration
    {
        public string PlayerName = "Default";
        public IW_CardType[] Deck = new IW_CardType[0];
        public Func<IW_IArtificialPlayer> Create = () => new IW_SmartPlayer();
        public int BonusStartingAP;
        public float BonusAPT;
        public InterfaceTheme FactionUI = InterfaceTheme.South;
        public string NemesisName = "Deck Name";
        public Maybe<IW_CardType[]> NemesisPreview = Maybe.Nothing;
    }
}
