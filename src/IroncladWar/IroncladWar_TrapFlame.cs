/*
 * Drives a set of flame animators together: each takes its sorting order from a matching layer
 * entry, and all restart the same state at once.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TrapFlame : MonoBehaviour
	{
		[SerializeField] private Animator[] _animators;

		public void SetSortingLayers(OrderInSquare[] layers, Impeller.Index2 square)
		{
			for (int i = 0; i < _animators.Length; i++)
			{
				SpriteRenderer spriteRenderer = _animators[i].GetComponent<SpriteRenderer>();
				// layers is indexed in step with _animators, so it needs at least as many entries.
				IroncladWar_Marcher.SetSpriteSortingOrder(layers[i], square, spriteRenderer, 0);
			}
		}

		public void PlayAnimator(string stateName)
		{
			for (int i = 0; i < _animators.Length; i++)
			{
				_animators[i].Play(stateName, 0, 0f);
			}
		}
	}
}
