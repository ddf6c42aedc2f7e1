/*
 * Sets draw order for a shield generator's animated back sprite and its front sprite, and restarts
 * the animator by state name.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TrapShieldGenerator : MonoBehaviour
	{
		private SpriteRenderer _spriteRenderer;
		[SerializeField] private SpriteRenderer _frontSpriteRenderer;
		[SerializeField] private Animator _animator;

		private void Awake()
		{
			// The back renderer is the one on the animator's own object, so SetSortOrders only
			// works once Awake has run.
			_spriteRenderer = _animator.GetComponent<SpriteRenderer>();
		}

		public void SetSortOrders(int backSortOrder, int frontSortOrder)
		{
			_spriteRenderer.sortingOrder = backSortOrder;
			_frontSpriteRenderer.sortingOrder = frontSortOrder;
		}

		public void PlayAnimator(string stateName)
		{
			_animator.Play(stateName, 0, 0f);
		}
	}
}
