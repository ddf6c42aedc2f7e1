/*
 * Refreshes the player's tracker labels every frame from the player, battlefield and gameplay
 * settings supplied through Init. Update recomputes the base action points per turn and the
 * per-flag share, and shows the flag row only when the battlefield has flags. Whenever that row's
 * visibility changes, the table padding changes with it and the table is repositioned.
 */
using System.Collections.Generic;
using Impeller;
using PathologicalGames;
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_PlayerTrackerWidget : MonoBehaviour
    {
        public UILabel _handSize;
        public UILabel _availableActionPoints;
        public UITable _table;
        public UILabel _baseAPT;
        public GameObject _flag;
        public UILabel _flagAPT;
        public UILabel _numberOfFlagsControlled;
        public UILabel _numberOfActionPointsPerTurn;

        private static readonly Dictionary<InterfaceTheme, string> _panelSprites = new Dictionary<InterfaceTheme, string>
        {
            {InterfaceTheme.North, "UI_Top_PlayerUnion"},
            {InterfaceTheme.South, "UI_Top_PlayerConfederate"},
            {InterfaceTheme.Dmitry, "UI_Top_PlayerDmitry"},
            {InterfaceTheme.Mercenary, "UI_Top_PlayerMercenary"},
            {InterfaceTheme.Native, "UI_Top_PlayerNative"},
            {InterfaceTheme.French, "UI_Top_PlayerFrench"},
            {InterfaceTheme.German, "UI_Top_PlayerGerman"},
        };

        private IW_BattlefieldMirror battlefield;
        private IW_MissionType.GameplaySettings settings;
        private IW_PlayerMirror player;

        public Transform[] FramePivots;

        /// <summary>
        /// Update reads player, battlefield and settings without null checks, so Init must assign
        /// them before the first Update runs.
        /// </summary>
        public void Init(IW_PlayerMirror player, IW_BattlefieldMirror battlefield, IW_MissionType.GameplaySettings settings)
        {
            gameObject.SetActive(true);

            this.player = player;
            this.battlefield = battlefield;
            this.settings = settings;
        }

        private void Update()
        {
            _handSize.text = player.HandSize.ToString();
            _availableActionPoints.text = player.AvailableActionPoints.ToString();
            var baseAPT = settings.BaseAPT;
            // The stage adjustment counts as 0.0 when there is no current stage data.
            baseAPT += battlefield.CurrentStageData.ApplyOrDefault(0.0, x => x.BaseAPTAdjustment);
            // Only the mission's opponent team gets the artificial player's bonus, e.g. 2.0 base +
            // 0.5 stage + 1.0 bonus shows "+3.5 ".
            if (player.Team == battlefield.Mission.OpponentTeam)
            {
                baseAPT += battlefield.Mission.ArtificialPlayerConfiguration.BonusAPT;
            }

            _baseAPT.text = string.Format(L._("+{0} "), baseAPT.ToString("0.0"));

            if (battlefield.NumberOfFlags > 0)
            {
                _flag.SetActive(true);
                var numberOfFlagsControlled = player.NumberOfControlPointsControlled;
                // Inside this branch the flag count is positive, so FlagAPT is split evenly per
                // flag, e.g. 3 over 2 flags shows 1.5.
                var apt = battlefield.NumberOfFlags > 0 ? (float) settings.FlagAPT/battlefield.NumberOfFlags : 0.0f;

                _numberOfFlagsControlled.text = numberOfFlagsControlled.ToString();
                _flagAPT.text = apt.ToString("0.0");
                // Padding is tighter with the flag row shown and wider without it; Reposition
                // below applies the change.
                _table.padding.y = 0.5f;
            }
            else
            {
                _flag.SetActive(false);
                _table.padding.y = 2f;
            }

            _numberOfActionPointsPerTurn.text = string.Format(L._("+{0:0.0}"), player.NumberOfActionPointsPerTurn.Or(0.0f));

            _table.Reposition();
        }
    }
}
