/*
 * Shows a panel listing every champion card type as a clickable UI card. The first Init builds the
 * cards and wires the back button to hide the panel; later calls only show it again.
 */
using System.Linq;
using UnityEngine;

namespace IroncladWar
{
    public class ChampionCardIntroduce : MonoBehaviour
    {
        [SerializeField]
        private GameObject back;

        [SerializeField]
        private UIGrid grid;

        private bool inited;

        public void Init()
        {
            if(inited)
            {
                gameObject.SetActive(true);
                return;
            }
            UIEventListener.Get(back).onClick = (a) => {
                gameObject.SetActive(false);
            };
            var cardTypes = IW_Archetypes.GetByType<IW_CardType>();
            var query2 = from l in cardTypes where l.qualityAndType == IW_CardType.QualityAndType.Champion select l;
            var prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
            foreach(var ct in query2)
            {
                // Each card is spawned through Impeller.Utility.Spawn with the UI pool name under
                // the grid's transform, then shown at full size.
                var trans = Impeller.Utility.Spawn(IW_GameConstants._uiTmpPoolName, prefab, grid.transform);
                var widget = trans.GetComponent<IroncladWar_CardWidget>();
                widget.Init(ct, CardSize.Full, 0);
                // Per-iteration copy, so each click handler selects its own card type.
                var csCopy = ct;
                UIEventListener.Get(trans.gameObject).onClick = (go) => {
                    IW_Creator.Instance().DeckEditWidget.SelectCard(trans, csCopy, null);
                };
            }
            // Set only after all cards exist, so a repeat call doesn't add duplicates.
            inited = true;
            gameObject.SetActive(true);
        }


    }
}
