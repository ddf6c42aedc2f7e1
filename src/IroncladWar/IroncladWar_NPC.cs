/*
 * Sets up an NPC speech display: Init writes the text, shows the continue button only when a click
 * is needed, and moves the text up to _top in that case or to _middle otherwise.
 */
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_NPC : MonoBehaviour
    {
        [SerializeField]
        private UILabel _text;
        private Transform _textTrans;
        [SerializeField]
        public GameObject _button;
        [SerializeField]
        private float _top;
        [SerializeField]
        private float _middle;
        public LeanTweenType _twnScaleType;
        public float _twnScaleTime = 0.2f;

        public void Init(string text, bool clickToContinue)
        {
            _text.text = text;
            _button.SetActive(clickToContinue);
            float top = clickToContinue ? _top : _middle;
            // The label's transform is cached on the first call; later calls change only its y,
            // keeping x and z.
            _textTrans = _textTrans ?? _text.transform;
            var textPos = _textTrans.localPosition;
            textPos.y = top;
            _textTrans.localPosition = textPos;
        }
    }
}
