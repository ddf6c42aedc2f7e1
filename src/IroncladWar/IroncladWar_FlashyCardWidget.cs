/*
 * Hosts a full-size card widget under a pivot and forwards the first click on it to a
 * caller-supplied action. Init spawns the card from the temporary UI pool only while the pivot is
 * empty, so later calls reuse the same CardWidget and just refresh it with the new card and count.
 */
using Impeller;
using UnityEngine;
using System;

namespace IroncladWar
{
	public class IroncladWar_FlashyCardWidget : MonoBehaviour
	{
		[SerializeField]
		private Transform _pivot;
		[HideInInspector]
		public IroncladWar_CardWidget CardWidget;
		public GameObject Flashy;
		
		private IW_CardType cardType;
		private Action onClick;
		
		public bool EnableChainCardPreviewer { get; set; }
		
		private float startTime;
		private float lastTime;
		
		public PushpinHandle Pushpin { get; private set; }
		
		private bool isEnabled;
		public bool IsEnabled {
			// Reads false whenever JustFadeInInsteadOfFlashing is set, whatever value was
			// assigned.
			get { return isEnabled && !JustFadeInInsteadOfFlashing; }
			set { isEnabled = value; }
		}
		
		public bool JustFadeInInsteadOfFlashing { get; set; }
		
		public void Init (IW_CardType card, Action onClick, int times)
		{
			if (_pivot.childCount == 0) {
				Transform transform = IW_Creator.Instance ().GlobalConfig.GetResourceSetValue<Transform> (IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
				var instance = IW_GameConstants._uiTmpPoolName.Spawn (transform, _pivot);
				CardWidget = instance.GetComponent<IroncladWar_CardWidget> ();
				
			}
			
			var realtimeSinceStartup = 0;
			cardType = card;
			this.onClick = onClick;
			this.startTime = realtimeSinceStartup;
			Pushpin = new PushpinHandle ();
			CardWidget.Init (card, CardSize.Full, times);
			
			// After one click the handler removes itself, so the action runs once per Init;
			// calling Init again reattaches it.
			UIEventListener.VoidDelegate _clickCard = delegate (GameObject a) {
				if (this.onClick != null) {
					onClick ();
					UIEventListener.Get (CardWidget.gameObject).onClick = null;
				}
			};
			UIEventListener.Get (CardWidget.gameObject).onClick = _clickCard;
		}
	}
}
