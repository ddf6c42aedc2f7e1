/*
 * Describes one tutorial step: guide text, NPC facing, whether a tap continues, a highlight
 * rectangle for the guide background and an optional countdown button. Update watches the
 * rectangle fields and asks the GuideWidget to redraw when they change. SpawnNPC and DespawnNPC
 * take an NPC from the persistent UI pool and return it, and CountDown dims the button until its
 * timer ends.
 */
using UnityEngine;
using Impeller;

namespace IroncladWar
{
	public class IroncladWar_Guide : MonoBehaviour
	{
		public enum Toward
		{
			LookLeft,
			LookRight}
		;
		
		
		[SerializeField]
		public bool _tapToContinue = true;
		
		[SerializeField]
		public Toward _toward = Toward.LookRight;
		
		public int FromW;
		public int ToW;
		
		public int FromH;
		public int ToH;
		
		private Transform _transform;
		private GameObject _tapToContinueGo;
		
		public Transform Frame;
		
		[SerializeField]
		private Transform _npcPivot;
		
		[SerializeField]
		private string _text;
		
		/// <summary>
		/// Last rectangle values handed to RedrawBg, seeded in Awake so no redraw happens until a
		/// field changes.
		/// </summary>
		private int fw;
		private int tw;
		
		private int fh;
		private int th;
		
		
		private Transform _npc;
		#region Private
		private float countdown;
		[SerializeField]
		private GameObject countdownButton;
		#endregion

		private void Awake ()
		{
			fw = FromW;
			tw = ToW;
			
			fh = FromH;
			th = ToH;
			
		}
		
		private void UpdateCountDown (float s)
		{
			// Recurses once a second through LeanTween. Example: with s = 2.5 the label shows
			// 2.5s, 1.5s and 0.5s, and at -0.5 the button is restored and wired to close the
			// guide.
			if (s > 0) {
				countdownButton.transform.Find ("Label").GetComponent <UILabel> ().text = "明白了" + s + "s";
				LeanTween.delayedCall (1, () => {
					UpdateCountDown (s - 1);
				});
			} else {
				countdownButton.GetComponent<UIButton> ().enabled = true;
				countdownButton.transform.Find ("Label").GetComponent <UILabel> ().text = "明白了！！";
				countdownButton.GetComponent <UISprite> ().alpha = 1;
				UIEventListener.Get (countdownButton).onClick = delegate(GameObject a) {
					var guideWidget = IW_Creator.Instance ().GuideWidget;
					guideWidget.MakeBgTransparent ();
					guideWidget.DespawnCurrentGuide ();
				};
			}
		}

		public void CountDown ()
		{
			countdownButton.GetComponent <UISprite> ().alpha = .15f;
			countdownButton.GetComponent<UIButton> ().enabled = false;
			UpdateCountDown (countdown);
		}
		
		void Update ()
		{
			var MaxBackgoundSize = 1024;//背景大小
			if (fw != FromW
			    || tw != ToW
			    || fh != FromH
			    || th != ToH) {
				// A change is applied only when all four values are at most 1024; otherwise the
				// cached values stay stale, so the check repeats each frame until they are back in
				// range.
				if (FromW <= MaxBackgoundSize
				    && ToW <= MaxBackgoundSize
				    && FromH <= MaxBackgoundSize
				    && ToH <= MaxBackgoundSize) {
					IW_Creator.Instance ().GuideWidget.RedrawBg (this);
					
					fw = FromW;
					
					tw = ToW;
					
					fh = FromH;
					
					th = ToH;
				}
			}
		}

		public GameObject SpawnNPC ()
		{
			if (_npcPivot) {
				Transform prefab = _toward == Toward.LookRight
                    ? IW_Creator.Instance ().GuideWidget._npcLookRight
                    : IW_Creator.Instance ().GuideWidget._npcLookLeft;
				_npc = IW_GameConstants._uiPersistPoolName.Spawn (prefab, _npcPivot);
				
				_npc.GetComponent<IroncladWar_NPC> ().Init (_text, _tapToContinue);
				
				return _npc.GetComponent<IroncladWar_NPC> ()._button;
			}
			return null;
		}
		
		public void DespawnNPC ()
		{
			// Clearing _npc after despawning makes a second call do nothing.
			if (_npc) {
				IW_GameConstants._uiPersistPoolName.Despawn (_npc);
				
				_npc = null;
			}
		}
	}
}
