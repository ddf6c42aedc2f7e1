/*
 * Holds inspector-assigned references for one deck entry: its name label, edit, rename, duplicate,
 * delete and select buttons, two faction sprites, an invalid-deck message and a preview pivot,
 * with no logic.
 */
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_DeckBehaviour : MonoBehaviour
    {
        public UILabel DeckName;

        public GameObject EditButton;
        public GameObject RenameButton;
        public GameObject DuplicateButton;
        public GameObject DeleteButton;
        public GameObject SelectButton;

        public UITable Table;

        public UISprite CardFaction1;
        public UISprite CardFaction2;

        public GameObject DeckInvalidMessage;
        public UILabel Message;

        public Transform PreviewPivot;

        public Transform[ ] FramePivots;
    }
}
