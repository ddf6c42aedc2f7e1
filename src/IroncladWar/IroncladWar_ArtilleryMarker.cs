using UnityEngine;

using IroncladWar;
using Impeller;

namespace IroncladWar
{
    /// <summary>
    /// Pooled marker that plays Appear on each spawn and, if _autoDisappear is set, Disappear after
    /// _playDisappearTime seconds.
    /// </summary>
    public class IroncladWar_ArtilleryMarker : MonoBehaviour
    {
        Transform _transform;
        Animator _animator;
        LTDescr _LTDescr;
        float _delayTime;

        [SerializeField]
        float _playDisappearTime = 0;
        [SerializeField]
        bool _autoDisappear = true;

        private void Awake()
        {
            _transform = transform;
            _animator = GetComponent<Animator> ();
        }
        private void OnEnable()
        {
            _animator.Play ("Appear", 0, 0);
            _delayTime = _playDisappearTime;

            // The handle is kept so OnDisable can cancel this call when the marker returns to the
            // pool before the delay ends.
            _LTDescr = LeanTween.delayedCall (_delayTime, () => {
                if(_autoDisappear)
                {
                    _animator.Play ("Disappear", 0, 0); 
                }
            });
        }
        private void OnDisable()
        {
            // Runs on every disable; Awake has already set _animator, but OnEnable must have set
            // _LTDescr first.
            LeanTween.cancel (_LTDescr.uniqueId);
            _animator.Play ("Disappear", 0, 0);
        }
        // just for reset the pool. called function name by Animator
        void Despawn()
        {
            Utility.Despawn (IW_GameConstants._effectPoolName, _transform);
        }
    }
}
