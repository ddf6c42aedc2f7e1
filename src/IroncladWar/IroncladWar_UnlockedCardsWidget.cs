/*
 * Keeps one spawned card widget per card type. Widgets are created on demand from the persistent
 * UI pool and moved between parents by callers.
 */
using System.Collections.Generic;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_UnlockedCardsWidget : MonoBehaviour
	{
		private Dictionary<IW_CardType, Transform> UnlockCards = new Dictionary<IW_CardType, Transform>();

		[HideInInspector] public Transform Transform;

		/// <summary>
		/// Must run before Add, because spawned cards are parented to the cached Transform.
		/// </summary>
		public void Setup()
		{
			Transform = transform;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns false and spawns nothing when the card type is already held.
		/// </summary>
		public bool Add(IW_CardType card)
		{
			if (UnlockCards.ContainsKey(card))
			{
				return false;
			}

			var template = IW_Creator.Instance()
				.GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
					IroncladWar_GlobalConfig.ResourceKey.UI_Card);
			var spawned = Utility.Spawn(IW_GameConstants._uiPersistPoolName, template, Transform);
			var component = spawned.GetComponent<IroncladWar_CardWidget>();
			component.Init(card, CardSize.Full, 0);
			UnlockCards.Add(card, spawned);
			return true;
		}

		public Transform SetParent(IW_CardType card, Transform parent, UnityEngine.Vector3 localScale, UnityEngine.Vector3 localPosition)
		{
			if (!UnlockCards.ContainsKey(card))
			{
				Add(card);
			}

			var transform = UnlockCards[card];
			// Scale and position are applied only when the parent changes, so repeated calls with
			// the same parent keep any later adjustments.
			if (transform.parent != parent)
			{
				transform.parent = parent;
				transform.localScale = localScale;
				transform.localPosition = localPosition;
			}

			return transform;
		}
	}
}
