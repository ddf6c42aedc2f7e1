/*
 * Runs a tutorial overlay. Each step is a prefab loaded from Resources by its enum name and
 * spawned under this widget, and its NPC slides in from the side before taps are accepted. A
 * full-screen background dims the scene. A step's rectangle (FromW..ToW by FromH..ToH) is cut out
 * of a cached pixel copy by zeroing alpha, so that area shows through. Init must run first,
 * because it caches the texture, pixels and colors that the other methods use. Steps advance in
 * enum declaration order.
 */
using UnityEngine;
using System.Xml.Serialization;
using static Sounds.UI.Click;
using DG.Tweening;

namespace IroncladWar
{
	public class IroncladWar_GuideWidget : MonoBehaviour
	{
		/// <summary>
		/// Order matters: CreateNextGuide adds 1 to the value, and CreateGuide maps values 37 to 42
		/// (Guide53 through Guide58) to one shared prefab.
		/// </summary>
		public enum GuideName
		{
			None,
			Guide1Welcome,
			Guide2SelectMission1,
			Guide3StartGame1,
			Guide4MissionTarget,
			Guide10SelectPrototype,
			Guide11SelectDeployLine,
			Guide12PraiseAndTellTarget,
			Guide13SelectManeuver,
			Guide14SelectManenverTarget,
			Guide15SelectManenverLine,
			Guide16PraiseManeuverSuccessAndWait,
			Guide17DescHP,
			Guide17SelectRepair,
			Guide18SelectRepairTarget,
			Guide19PraiseRepairSuccess,
			Guide19FirstMissionAward,
			Guide20SelectMission2,
			Guide21StartGame2,
			Guide22HowToPass,
			Guide28SelectCarbineMusket,
			Guide29SelectCarbineMusketTarget,
			Guide30OurAttackRange,
			Guide31TheirAttackRange,
			Guide32StopIronclad,
			Guide32StopIronclad2,
			Guide35ContinueIronclad,
			Guide36DescContinueIcon,
			Guide37FinalHint,
			Guide38SecondMissionAward,
			Guide46SelectMission3,
			Guide47StartGame3,
			Guide48ClickCreateDeck,
			Guide49DescDeck,
			Guide50SwipeRight2Add,
			Guide51SwipeLeft2Remove,
			Guide52TellToMakeDeck,
			Guide53SwipeRight2Add,
			Guide54SwipeRight2Add,
			Guide55SwipeRight2Add,
			Guide56SwipeRight2Add,
			Guide57SwipeRight2Add,
			Guide58SwipeRight2Add,
			Guide63ClickSaveDeck,
			Guide64ClickUseDeck,
			Guide65StartGame3,
			Guide66ThirdMissionComplete,
			Guide66ThirdMissionAward,
			Guide76SelectMission4,
			Guide77DescFlag,
			Guide78ClickRecommendButton,
			Guide79UseThisDeck,
			Guide80StartGame4,
			Guide81SelectScout,
			Guide82SelectDeployLine,
			Guide83AfterSelectDeployLine,
			Guide83PraiseFlagSuccess,
			Guide84FourthMissionComplete,
			Guide84FourthMissionAward,
			Guide84SelectMission5,
			Guide86DescMortar,
			Guide87ClickRecommendButton,
			Guide88UseThisDeck,
			Guide89StartGame5,
			Guide90SelectInexpRiflemen,
			Guide91SelectDeployLine,
			Guide91AfterSelectDeployLine,
			Guide92StopInfantry,
			Guide93PraiseAndTellAnother,
			Guide93AfterPraiseAndTellAnother,
			Guide94FifthMissionComplete,
			guide95FifthMissionAward
		}
		public const int BG_MAX_WIDTH = 1024;
		[HideInInspector]public GameObject GuideWidgetGo;
		[HideInInspector]public Transform GuideWidgetTrans;
		public GameObject GuideBg;
		private UITexture _guideBgUITex;
		private Texture2D _guideBgTex2D;
		/// <summary>
		/// The spawned instance of the current step, or null when none is shown.
		/// </summary>
		public Transform _currentGuideTrans;
		[HideInInspector]public GuideName CurrentGuide;
		private Color _bgOriginalColor;
		private Color _bgAlphaIs0;
		public float OwnedAttackRangeFadeEndAddition;
		public float EnemyAttackRangeFadeEndAddition;

		/// <summary>
		/// Start has the larger x (810 against 662), so tweening in moves the target left by 148
		/// units.
		/// </summary>
		private readonly Vector3 FirstMissionTargetTwnStart = new Vector3(810f,97f,0f);
		private readonly Vector3 FirstMissionTargetTwnEnd = new Vector3(662f,97f,0f);
		[SerializeField] private float FirstMissionTargetTwnTime = 0.4f; 
		private LeanTweenType FirstMissionTargetTwnType = LeanTweenType.easeInOutQuad; 
		/// <summary>
		/// WaitTime is the pause before the target slides in, and StayTime is how long it stays
		/// before sliding back.
		/// </summary>
		[SerializeField] private float StayTime = 1f;
		[SerializeField] private float WaitTime = 7f;

		public string GuidePath = "Guide/";
		[SerializeField] private float _guideTweenDuration = 0.3f;
		[SerializeField] private Ease _guideTweenType = Ease.InOutBack;
		[SerializeField] public Transform _npcLookLeft =null;
		[SerializeField] public Transform _npcLookRight =null;
		[HideInInspector] public GameObject Button;
		public float DelayTime = 0.1f;
		public float DelayTime2 = 0.1f;
		public float DelayTime3 = 0.5f;
		public float AttackRangeFadeDuration = 0.3f;

		[SerializeField] private Transform _pivotLeft =null;
		/// <summary>
		/// Rectangle bounds are divided by this with integer division before indexing pixels, so
		/// with a divisor of 2, FromW 301 becomes column 150.
		/// </summary>
		[SerializeField] private int divisor = 1;

		/// <summary>
		/// False while the NPC slide runs, and set back to true when it completes.
		/// </summary>
		[HideInInspector] public bool Clickable;

		/// <summary>
		/// When twnIn is true, the target snaps to the start and moves to the end; when false, it
		/// runs the reverse. Returns null if the child is missing, so callers must check.
		/// </summary>
		public LTDescr FirstMissionTargetTween(bool twnIn = false){
			Transform FirstMissionTargetTrans = GuideWidgetTrans.Find ("FirstMissionTarget");
			if (FirstMissionTargetTrans != null) {
				FirstMissionTargetTrans.localPosition = twnIn ? FirstMissionTargetTwnStart : FirstMissionTargetTwnEnd;
				return LeanTween.moveLocal (FirstMissionTargetTrans.gameObject,twnIn ? FirstMissionTargetTwnEnd : FirstMissionTargetTwnStart, FirstMissionTargetTwnTime).setEase(FirstMissionTargetTwnType);
			} else {
				return null;
			}
		}


		/// <summary>
		/// A working copy of the background pixels that holds the cut-out alphas. RedrawBg pushes
		/// it into tmpTexture.
		/// </summary>
		private Color[] _pixels;

		public void Init()
		{
			GuideWidgetGo = gameObject;
			GuideWidgetTrans = transform;
			_guideBgUITex = GuideBg.GetComponent<UITexture>();
			_guideBgTex2D = _guideBgUITex.mainTexture as Texture2D; 
			_bgOriginalColor = _guideBgUITex.color;
			_bgAlphaIs0 = _bgOriginalColor;
			_bgAlphaIs0.a = 0f;
			GuideWidgetGo.SetActive (false);

			// Matching the source size lets the full pixel array be written by SetPixels in one
			// call. GetPixels needs the source texture to be readable.
			tmpTexture = new Texture2D(_guideBgTex2D.width, _guideBgTex2D.height);
			_pixels = _guideBgTex2D.GetPixels (0,0,_guideBgTex2D.width,_guideBgTex2D.height);
		}

		/// <summary>
		/// Does nothing when no step has been created.
		/// </summary>
		public void CountDown()
		{
			if (guide!=null) {
				guide.CountDown ();
			}
		}

		private Transform npc;
		private IroncladWar_Guide guide;
		public GameObject hand;

		/// <summary>
		/// Puts the NPC at the pivot's x, mirrored to the negative x when the guide does not look
		/// right, then eases it back to its own x. SetUpdate(true) makes the slide ignore
		/// Time.timeScale.
		/// </summary>
		public void NPCTween(){
			if (npc != null) {
				npc.parent = _currentGuideTrans;
				float originalX = npc.position.x;
				Vector3 pos = npc.position;
				float x = (guide._toward == IroncladWar_Guide.Toward.LookRight) ? _pivotLeft.position.x : -_pivotLeft.position.x;
				pos.x = x;
				npc.position = pos;

				Clickable = false;
				// Toggling the object off and on fires its OnDisable and OnEnable again.
				npc.gameObject.SetActive (false);
				npc.gameObject.SetActive (true);

				npc.DOMoveX (originalX, _guideTweenDuration)
					.SetEase (_guideTweenType)
					.SetUpdate (true)
					.OnComplete (() => {
					Clickable = true;
					// For this step, the cut-out is drawn only after the NPC has arrived.
					if (CurrentGuide == GuideName.Guide35ContinueIronclad) {
						RedrawBg();
					}
				});
			}
		}

		/// <summary>
		/// Resets npc and guide, resolves the prefab path, spawns the prefab from the pool under
		/// this widget, finds the NPC, optionally aligns the frame to source, slides the NPC in and
		/// records the step.
		/// </summary>
		public void CreateGuide(GuideName guideName,Transform source = null)
		{
			npc = null;
			guide = null;
			string path = GuidePath + guideName.ToString();

			// Guide53 through Guide58 are identical swipe steps, so they all load Guide53's
			// prefab.
			if (37 <= (int)guideName && (int)guideName <= 42) {
				path = GuidePath + GuideName.Guide53SwipeRight2Add.ToString();
			}

			switch (guideName) {
			case GuideName.Guide3StartGame1:
			case GuideName.Guide21StartGame2:
			case GuideName.Guide65StartGame3:
				path = GuidePath + GuideName.Guide3StartGame1.ToString();
				break;
			}

			Transform GuidePrefab = Resources.Load<Transform> (path);
			_currentGuideTrans = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName,GuidePrefab,GuideWidgetTrans);
			guide = _currentGuideTrans.GetComponent<IroncladWar_Guide> ();

			//Spawn
			Button = guide.SpawnNPC();
			if (Button != null) {
				// SpawnNPC returns the NPC's button, and the button's parent is treated as the NPC
				// to slide.
				npc = Button.transform.parent;
			}
	
			//修改其他所需位置
			if (guide.Frame != null && source != null) {
				Transform oldParent = guide.Frame.parent;
				//設置位置到source
				guide.Frame.position = source.position;
				IroncladWar_NPC npc1 = guide.Frame.GetComponentInChildren<IroncladWar_NPC>();
				if (npc1 != null) {
					npc = npc1.transform;
				}
				if (npc != null) {
					npc.parent = _currentGuideTrans;
				}
				switch (guideName) {
				case GuideName.Guide49DescDeck:
				case GuideName.Guide64ClickUseDeck:
					// Assigning parent keeps the world transform, so setting localScale to one
					// under source gives the frame source's world scale. Reparenting back then
					// keeps that scale.
					guide.Frame.parent = source;
					guide.Frame.localScale = Vector3.one;
					guide.Frame.parent = _currentGuideTrans;
					break;
				}
			}
			NPCTween();

			_currentGuideTrans.gameObject.SetActive (false);
			_currentGuideTrans.gameObject.SetActive (true);

			CurrentGuide = guideName;

			// From here on, Button refers to the background rather than the NPC button.
			Button = GuideBg;
			if (!guide._tapToContinue) {
				Destroy (Button.GetComponent<UIEventListener> ());
			}

		}

		public void CreateNextGuide(Transform source = null)
		{
			// Example: Guide2SelectMission1 (2) plus 1 gives Guide3StartGame1 (3).
			GuideName nextGuideName = (GuideName)(CurrentGuide+1);
			CreateGuide (nextGuideName,source);
		}

		public void DespawnCurrentGuideAndCreateNextGuide()
		{
			DespawnCurrentGuide ();

			CreateNextGuide ();
		}

		/// <summary>
		/// When a guide is passed, _pixels is first reloaded from the source texture, which clears
		/// earlier cut-outs. Without one, the current step is used and existing cut-outs stay. A
		/// rectangle of all zeros means nothing is cut.
		/// </summary>
		public void RedrawBg(IroncladWar_Guide guide = null)
		{
			if (guide == null) {
				guide = _currentGuideTrans.GetComponent<IroncladWar_Guide> ();
			} else {
				_pixels = _guideBgTex2D.GetPixels (0,0,_guideBgTex2D.width,_guideBgTex2D.height);
			}
			if (guide.FromW == 0 && guide.ToW == 0 && guide.FromH == 0 &&  guide.ToH == 0) {
				return;
			}
			for (int x = guide.FromW/divisor; x < guide.ToW/divisor; x++) {
				for (int y = guide.FromH/divisor; y < guide.ToH/divisor; y++) {
					// _pixels.Length divided by height is the row width, so for a width of 1024, x
					// 10 and y 2 map to index 2058.
					_pixels [x + y * (_pixels.Length / _guideBgTex2D.height)].a = 0;
				}
			}
			// Writing to tmpTexture leaves the source texture untouched so RecoverBg can restore
			// it.
			tmpTexture.SetPixels (_pixels);
			tmpTexture.Apply ();
			_guideBgUITex.mainTexture = tmpTexture;
		}

		/// <summary>
		/// Undoes RedrawBg and MakeBgTransparent. _pixels keeps whatever alpha changes it holds.
		/// </summary>
		public void RecoverBg()
		{
			_guideBgUITex.mainTexture = _guideBgTex2D;
			_guideBgUITex.color = _bgOriginalColor;
		}

		private Texture2D tmpTexture;

		/// <summary>
		/// Sets the step's rectangle back to alpha 1 in _pixels only. The visible texture changes
		/// on the next RedrawBg.
		/// </summary>
		public void DespawnCurrentGuide()
		{
			if (_currentGuideTrans != null) {
				IroncladWar_Guide guide = _currentGuideTrans.GetComponent<IroncladWar_Guide> ();
				for (int x = guide.FromW/divisor; x < guide.ToW/divisor; x++) {
					for (int y = guide.FromH/divisor; y < guide.ToH/divisor; y++) {
						_pixels [x + y * (_pixels.Length / _guideBgTex2D.height)].a = 1;
					}
				}
				if (guide._tapToContinue) {
					// The click sound plays only for tap-to-continue steps.
					Click2.Play (default(Impeller.Vector3));
				}
				guide.DespawnNPC ();
				Destroy (_currentGuideTrans.gameObject);
				_currentGuideTrans = null;
			}
		}

		public void MakeBgTransparent()
		{
			_guideBgUITex.color = _bgAlphaIs0;
		}

		/// <summary>
		/// Stays false while a slide cycle is running, so Update does not start a second one.
		/// </summary>
		private bool doUpdate = true;

		void Update(){
			// The target animates only in guide mode, after the repair-praise step has been
			// despawned.
			bool doUpdate2 = IW_Creator.Instance ().GlobalConfig.GuideMode && CurrentGuide == GuideName.Guide19PraiseRepairSuccess && _currentGuideTrans == null;

			if (!doUpdate || !doUpdate2 || GuideWidgetTrans.Find ("FirstMissionTarget") == null) {
				return;
			}

			// A cycle starts only when the target is at its start position. The cycle is a 7 s
			// wait, a 0.4 s slide in, a 1 s stay and a 0.4 s slide out, about 8.8 s in all. The
			// cycle ends back at the start, so it repeats.
			if (GuideWidgetTrans.Find("FirstMissionTarget").localPosition == FirstMissionTargetTwnStart) {
				doUpdate = false;
				LeanTween.delayedCall (WaitTime, () => {
					LTDescr action = FirstMissionTargetTween (true);
					if (action != null) {
						action.onComplete = () => {
							LeanTween.delayedCall (StayTime, () => {
								LTDescr action2 = FirstMissionTargetTween (false);
								if (action2 != null) {
									action2.onComplete = () => {
										doUpdate = true;
									};
								}
							});
						};
					}
				});
			}
		}
	}
}
