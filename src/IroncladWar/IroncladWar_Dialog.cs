/*
 * Shows a modal dialog with a title, body text and one or two buttons, and runs a callback once
 * the window's hide animation ends. Setup must run before Show: it caches the GameObject, hides it
 * and wires the confirm button once. Each Show then rewrites the texts, callbacks, cancel button
 * and background handler.
 */
using DG.Tweening;
using Impeller;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;

namespace IroncladWar
{
	public class IroncladWar_Dialog : MonoBehaviour
	{
		#region Private
		
		private GameObject _gameObject;
		private Action _action;
		
		private Action _cancelAction;
		
		#endregion
		
		#region SerializeField

		[SerializeField]
		private GameObject _background;
		
		[SerializeField]
		private GameObject _buttonSure;
		
		[SerializeField]
		private GameObject _buttonCancel;
		
		[SerializeField]
		private UILabel _title;
		
		[SerializeField]
		private UILabel _content;
		
		[SerializeField]
		private UITable _table;
		
		#endregion
		
		#region Public
		
		public GameObject window;
		public enum ButtonType
		{
			Yes,
			YesNo
		}
		
		#endregion

		public void Setup ()
		{
			_gameObject = gameObject;
			_gameObject.SetActive (false);
			
			// The confirm handler reads _action only when the hide completes, so it runs whatever
			// callback the latest Show stored, or nothing if that was null.
			UIEventListener.VoidDelegate voidDelegate0 = delegate (GameObject a) {
				Sounds.UI.Click.All.PlayRandom ();
				window.HideDialog ().onComplete = delegate {
					_gameObject.SetActive (false);
					if (_action != null)
						_action ();
				};
			};
			
			UIEventListener.Get (_buttonSure).onClick = voidDelegate0;
		}
		
		#region Public Function
		
		public void Show (
			string title,
			string content,
			ButtonType buttonType,
			bool clickBackCancel,
			Action action = null,
			string sureName = "确 定",
			string cancelName = "取 消",
			Action cancelAction = null,
			int contentFontSize = 30,
			int contentSpaceX = 0)
		{
			UISprite spSure = _buttonSure.transform.GetChild (1).GetComponent<UISprite> ();
			spSure.enabled = false;
			_buttonSure.transform.Find ("Label").GetComponent<UILabel> ().text = sureName;
			_buttonCancel.transform.Find ("Label").GetComponent<UILabel> ().text = cancelName;
			
			_title.text = title;
			_content.text = content;
			_content.fontSize = contentFontSize;
			_content.spacingX = contentSpaceX;
			_action = action;
			_cancelAction = cancelAction;
			window.transform.localScale = Vector3.one;
			_gameObject.SetActive (true);
			if (buttonType == ButtonType.YesNo) {
				_buttonCancel.SetActive (true);
				// The cancel handler is replaced on every YesNo Show. With Yes the button is only
				// hidden and keeps its earlier handler.
				UIEventListener.VoidDelegate voidDelegate0 = delegate (GameObject a) {
					Sounds.UI.Click.All.PlayRandom ();
					window.HideDialog ().onComplete = delegate {
						_gameObject.SetActive (false);
						if (_cancelAction != null)
							_cancelAction ();
					};
				};
				UIEventListener.Get (_buttonCancel).onClick = voidDelegate0;
			} else {
				_buttonCancel.SetActive (false);
			}
			
			_table.Reposition ();
			if (clickBackCancel) {
				// A background click only hides the dialog and does not run _cancelAction. When
				// clickBackCancel is false the handler is cleared, so a handler left by an earlier
				// Show cannot close it.
				UIEventListener.VoidDelegate voidDelegate = delegate (GameObject a) {
					Sounds.UI.Click.All.PlayRandom ();
					window.HideDialog ().onComplete = delegate {
						_gameObject.SetActive (false);
					};
				};
				UIEventListener.Get (_background).onClick = voidDelegate;
			} else {
				UIEventListener.Get (_background).onClick = null;
			}
			
			window.ShowDialog ();
		}
		
		public void SetButtonSureParent (Transform parent = null)
		{
			if (parent == null) {
				parent = this.transform;
			}
			window.transform.parent = parent;
			// Toggling the confirm button off and on reruns its disable and enable handling after
			// the window moves. With no parent given, the window goes back under this transform.
			_buttonSure.SetActive (false);
			_buttonSure.SetActive (true);
		}
		
		#endregion
		
	}
}
