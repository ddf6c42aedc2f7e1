/*
 * Sets draw order for a gold vein trap's back, front and drill sprites, and restarts its single
 * animator by state name.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TrapGoldVein : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer _backSpriteRenderer;

		[SerializeField] private SpriteRenderer _frontSpriteRenderer;

		[SerializeField] private SpriteRenderer _drillSpriteRenderer;

		[SerializeField] private Animator _animator;

		public void SetSortOrders(int backSortOrder, int frontSortOrder)
		{
			_backSpriteRenderer.sortingOrder = backSortOrder;
			_frontSpriteRenderer.sortingOrder = frontSortOrder;
			// The integer midpoint keeps the drill between the two layers: back 10 and front 15
			// give 12.
			_drillSpriteRenderer.sortingOrder = (backSortOrder + frontSortOrder) / 2;
		}

		public void PlayAnimator(string stateName)
		{
			_animator.Play(stateName, 0, 0f);
		}
	}
}
