/*
 * Fades one of two label-and-icon pairs in or out. Start caches each element's TweenAlpha, and the
 * public AlphaTween picks the pair by whether the first label's GameObject is active.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_MarcherMessage : MonoBehaviour
	{
		public UILabel msg;
		public UISprite icon;
		
		public UILabel msg2;
		public UISprite icon2;	
		
		TweenAlpha msgAlphaTwn;
		TweenAlpha msg2AlphaTwn;
		TweenAlpha iconAlphaTwn;
		TweenAlpha icon2AlphaTwn;
		
		
		void Start()
		{
			msgAlphaTwn = msg.GetComponent<TweenAlpha>();
			msg2AlphaTwn = msg2.GetComponent<TweenAlpha>();
			iconAlphaTwn = icon.GetComponent<TweenAlpha>();
			icon2AlphaTwn = icon2.GetComponent<TweenAlpha>();
		}
		
		/// <summary>
		/// Only the visible pair is faded, so callers choose a pair by activating its label
		/// beforehand. Alpha is set to `from` first so nothing flashes at the old value before the
		/// tween's first frame.
		/// </summary>
		public void AlphaTween(float from, float to, float duration)
		{
			if (msg.gameObject.activeSelf)
			{
				msg.alpha = from;
				icon.alpha = from;
				AlphaTween(from, to, duration, msgAlphaTwn);
				AlphaTween(from, to, duration, iconAlphaTwn);
			}
			else
			{
				msg2.alpha = from;
				icon2.alpha = from;
				AlphaTween(from, to, duration, msg2AlphaTwn);
				AlphaTween(from, to, duration, icon2AlphaTwn);
			}
		}
		
		void AlphaTween(float from, float to, float duration, TweenAlpha twn)
		{
			twn.from = from;
			twn.to = to;
			twn.duration = duration;
			// Rewinding before PlayForward restarts the tween from `from` even if it already ran
			// to the end.
			twn.ResetToBeginning();
			twn.PlayForward();
		}
	}
}
