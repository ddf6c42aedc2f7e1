/*
 * Holds inspector-assigned NGUI labels, sprites, a table and pivots for one card's detail panel,
 * with no logic of its own; IroncladWar_CardWidget keeps one per card category, toggles their
 * objects in SetDetailActive and clears rangePivot children in Reset.
 */
using UnityEngine;

using PathologicalGames;

namespace IroncladWar
{
    public class IroncladWar_CardDetail : MonoBehaviour
    {
        public UILabel name;
        public UILabel description;
        public UILabel property;
        public UILabel cardSuit;
        public UILabel cardQuality;
		public UITable table;
        public UISprite back;
        public Transform auraPivot;

        public UISprite image1;
        public UISprite faction;
        public UISprite box;
        public UILabel health;
        public UILabel healthValue;
        public UILabel victory;
        public UILabel victoryValue;

        public UILabel damage;
        public UILabel damageValue;
        public UILabel range;

        public Transform rangePivot;
        public UISprite highLine;
        public UISprite lowLine;
    }
}
