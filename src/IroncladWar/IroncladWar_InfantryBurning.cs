/*
 * Restarts an infantry burning animation and can return the object to the effect pool after a
 * delay.
 */
using UnityEngine;

namespace IroncladWar
{
  public class IroncladWar_InfantryBurning : MonoBehaviour
  {
    Transform _transform;
    Animator _animator;

    [SerializeField]
    float _waitTime = 3f;

    void Awake()
    {
      _transform = transform;
      _animator = GetComponent<Animator>();
    }

    void Despawn()
    {
      LeanTween.delayedCall(_waitTime, () =>
      {
        Impeller.Utility.Despawn(IW_GameConstants._effectPoolName, _transform);
      });
    }

    public void SetOnFire()
    {
      // Layer 0 with normalized time 0 restarts the clip from its first frame, even if it is
      // already playing.
      _animator.Play(IW_AnimationVariants.Default.Name, 0, 0f);
    }
  }
}
