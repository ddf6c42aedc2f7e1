/*
 * Shows a trap's flag as back and front sprites, each with its own animator. Callers set their
 * draw order and restart either animation by state name.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TrapFlag : MonoBehaviour
	{
		public enum AnimatorType
		{
			Back,
			Front
		}

		[SerializeField] private SpriteRenderer backSpriteRenderer;

		[SerializeField] private SpriteRenderer frontSpriteRenderer;

		[SerializeField] private Animator backAnimator;

		[SerializeField] private Animator frontAnimator;

		public void SetSortOrders(int backSortOrder, int frontSortOrder)
		{
			backSpriteRenderer.sortingOrder = backSortOrder;
			frontSpriteRenderer.sortingOrder = frontSortOrder;
			// The front sprite's first child draws one step above it: front order 10 gives the
			// child 11. The front sprite must have such a child with a SpriteRenderer.
			frontSpriteRenderer.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = frontSortOrder + 1;
		}

		public void PlayAnimator(AnimatorType type, string stateName)
		{
			switch (type)
			{
				case AnimatorType.Back:
					backAnimator.Play(stateName, 0, 0f);
					break;

				case AnimatorType.Front:
					frontAnimator.Play(stateName, 0, 0f);
					break;
			}
		}
	}
}
