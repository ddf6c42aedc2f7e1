/*
 * Draws a bar for how many plantation-type starting units are no longer standing on the
 * battlefield. Init must run before Update, which reads the stored battlefield.
 */
using Impeller;
using System;
using System.Linq;
using UnityEngine;

namespace IroncladWar
{
    public class PlantationCounterWidget : MonoBehaviour
    {
        public UISprite bar;

        private IW_BattlefieldMirror battlefield;

        public void Init(IW_BattlefieldMirror battlefield)
        {
            gameObject.SetActive(true);
            this.battlefield = battlefield;
        }

        /// <summary>
        /// Each frame it counts listed card types among the mission's starting units and among
        /// current square occupants; e.g. total 10, present 7, missing 3, width 27 of 90.
        /// </summary>
        private void Update()
        {
            var targets = new IW_CardType[]
            {
                IW_CardTypes.PlantationBuilding,
                IW_CardTypes.EntrenchedShell,
                IW_CardTypes.PlantationTreeA,
                IW_CardTypes.PlantationTreeB,
                IW_CardTypes.PlantationTreeC
            };

            var total = battlefield.Mission.CampaignSettings.StartingUnits.Count(x => targets.Contains(x.Value.MarcherCard));
            var ok = battlefield.Squares.Count(x => x.Square.Item.ApplyOrDefault(false, y => targets.Contains(y.Marcher.PrimaryCard)));
            var dirty = total - ok;
            bar.width = (int)(90f * Utility.Clamp(0f, 1f, (float)dirty / (float)total));
        }
    }
}
