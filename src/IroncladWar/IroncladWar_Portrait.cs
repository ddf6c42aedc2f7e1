/*
 * Shows one story character's portrait during a dialogue scene and plays that character's lines.
 * Awake caches the components and the opaque and transparent versions of the texture colour, so it
 * must run before Init. Init loads the portrait texture, turns it to face left or right, places it
 * at its pivot and then calls Talk. Talk brings the portrait to full colour at speaker size,
 * queues the character's lines and starts ShowDialogue, while Listen darkens and shrinks it.
 * ShowDialogue types each line into the shared dialogue label, uses clicks on MissionStoryBack to
 * speed up or advance, and calls Init's callback once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_Portrait : MonoBehaviour
	{
		private UnityEngine.Transform _transform;

		private UnityEngine.GameObject _gameObject;

		private UITexture _uiTexture;

		private UIWidget _uiWidget;

		private UnityEngine.Color _originalColor;

		private UnityEngine.Color _originalColorAlphaIs0;

		[UnityEngine.SerializeField]
		private UnityEngine.Color _darkColor;

		[UnityEngine.SerializeField]
		private LeanTweenType _tweenType = LeanTweenType.linear;

		private System.Action _action;

		private StoryCharacter _character;

		/// <summary>
		/// Lines still to be shown for the current Talk; ShowDialogue takes one per click and Talk
		/// clears it before refilling.
		/// </summary>
		private Queue<string> _dialoguesQueue = new Queue<string>();

		[UnityEngine.SerializeField]
		private float _tweenTime = 0.3f;

		[UnityEngine.SerializeField]
		private float _initTweenTime = 0.6f;

		[UnityEngine.SerializeField]
		private UnityEngine.Vector3 _speakerScale = UnityEngine.Vector3.one;

		[UnityEngine.SerializeField]
		private UnityEngine.Vector3 _listenerScale = UnityEngine.Vector3.one * 0.5f;

		private void Awake()
		{
			_transform = base.transform;
			_gameObject = base.gameObject;
			_uiTexture = base.GetComponent<UITexture>();
			_uiWidget = base.GetComponent<UIWidget>();
			_originalColor = _uiTexture.color;
			_originalColorAlphaIs0 = _originalColor;
			_originalColorAlphaIs0.a = 0f;
		}

		/// <summary>
		/// Sets the typing speed and leaves exactly one onFinished handler, because Clear drops any
		/// earlier one. When typing ends, that handler rewires the back-panel click to advance to
		/// the next line.
		/// </summary>
		private void TypewriterFinish(int charsPerSecond, TypewriterEffect typewriter, UnityEngine.GameObject missionStoryBack)
		{
			typewriter.charsPerSecond = charsPerSecond;
			typewriter.onFinished.Clear();
			typewriter.onFinished.Add(new EventDelegate(delegate()
			{
				UIEventListener.Get(missionStoryBack).onClick = (delegate(UnityEngine.GameObject a)
				{
					this.ShowDialogue();
				});
			}));
		}

		private void ShowDialogue()
		{
			// Each line goes through two clicks: a click while typing calls TypewriterFinish at
			// MaxCharsPerSecond to finish fast, and a click after typing ends calls ShowDialogue
			// again.
			if (_dialoguesQueue.Count > 0)
			{
				string text = _dialoguesQueue.Dequeue();
				UILabel characterDialogue = IW_Creator.Instance().PlayerUIWidget.CharacterDialogue;
				characterDialogue.text = text;
				TypewriterEffect typewriter = characterDialogue.GetComponent<TypewriterEffect>();
				IroncladWar_PlayerUIWidget playerUIWidget = IW_Creator.Instance().PlayerUIWidget;
				typewriter.charsPerSecond = playerUIWidget.NormalCharsPerSecond;
				typewriter.ResetToBeginning();
				UnityEngine.GameObject missionStoryBack = playerUIWidget.MissionStoryBack;
				this.TypewriterFinish(playerUIWidget.NormalCharsPerSecond, typewriter, missionStoryBack);
				// Replaces any earlier click handler, so while a line is typing a click only
				// speeds it up and cannot skip to the next line.
				UIEventListener.Get(missionStoryBack).onClick = (delegate(UnityEngine.GameObject a)
				{
					this.TypewriterFinish(playerUIWidget.MaxCharsPerSecond, typewriter, missionStoryBack);
				});
			}
			else
			{
				// After the last queued line, control goes back to the callback passed to Init.
				_action();
			}
		}

		public void Init(IW_MissionType.CharacterIntro storyIntro, UnityEngine.Vector3[] pivots, System.Action action)
		{
			// Taking the absolute value first lets Init run more than once without flipping twice:
			// a right-facing -1 becomes 1 and then -1 again instead of 1.
			_speakerScale.x = UnityEngine.Mathf.Abs(_speakerScale.x);
			_listenerScale.x = UnityEngine.Mathf.Abs(_listenerScale.x);
			_action = action;
			_character = storyIntro.Character;
			_uiTexture.mainTexture = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Texture>(IroncladWar_GlobalConfig.ResourcePath.Portrait, _character.CharacterTexture);
			_uiWidget.MakePixelPerfect();
			switch (storyIntro.Direction)
			{
			case IW_MissionType.CharacterIntro.CharacterDirection.Left1:
			case IW_MissionType.CharacterIntro.CharacterDirection.Left2:
				// Left directions keep the positive x scale; multiplying by 1 leaves it unchanged.
				_speakerScale.x *= 1f;
				_listenerScale.x *= 1f;
				break;
			case IW_MissionType.CharacterIntro.CharacterDirection.Right1:
			case IW_MissionType.CharacterIntro.CharacterDirection.Right2:
				_speakerScale.x *= -1f;
				_listenerScale.x *= -1f;
				break;
			}
			// The pivot array is indexed by the direction's integer value, so it needs an entry
			// for every direction used.
			_transform.localPosition = pivots[(int)storyIntro.Direction];
			// Combines the speaker scale with the character's own scale per axis, e.g. speaker
			// (-1, 1, 1) times character (1.2, 1.2, 1) gives (-1.2, 1.2, 1), a mirrored, enlarged
			// portrait.
			_transform.localScale = new UnityEngine.Vector3(_speakerScale.x * _character.Scale.x, _speakerScale.y * _character.Scale.y, _speakerScale.z * _character.Scale.z);
			this.Talk(storyIntro, true);
		}

		public void Talk(IW_MissionType.CharacterIntro storyIntro, bool isInit = false)
		{
			Sounds.UI.PaperShuffle.v03.Play(default(Impeller.Vector3));
			// Depth 2 draws the speaker above listeners, which Listen sets to depth 1.
			_uiWidget.depth = 2;
			if (isInit)
			{
				// On first appearance the portrait fades in from fully transparent; on later turns
				// it brightens from the dark colour and grows back to speaker size.
				_uiTexture.color = _originalColorAlphaIs0;
				LeanTween.value(_gameObject, delegate(UnityEngine.Color color)
				{
					_uiTexture.color = color;
				}, _originalColorAlphaIs0, _originalColor, _initTweenTime).setEase(_tweenType);
			}
			else
			{
				LeanTween.value(_gameObject, delegate(UnityEngine.Color color)
				{
					_uiTexture.color = color;
				}, _darkColor, _originalColor, _tweenTime).setEase(_tweenType);
				UnityEngine.Vector3 vector = new UnityEngine.Vector3(_speakerScale.x * _character.Scale.x, _speakerScale.y * _character.Scale.y, _speakerScale.z * _character.Scale.z);
				LeanTween.scale(base.gameObject, vector, _tweenTime).setEase(_tweenType);
			}
			// Clearing drops any lines left over from an earlier turn that was not finished.
			_dialoguesQueue.Clear();
			// Appends a full-width colon after the speaker's name.
			IW_Creator.Instance().PlayerUIWidget.CharacterName.text = _character.CharacterName + "：";
			string[] dialogues = storyIntro.Dialogues;
			foreach (string dialogue in dialogues)
			{
				_dialoguesQueue.Enqueue(dialogue);
			}
			this.ShowDialogue();
		}

		public void Listen()
		{
			_uiWidget.depth = 1;
			// The fade runs only if the portrait is not already dark, so a listener that stays
			// listening does not replay the fade from full colour.
			if (_uiTexture.color != _darkColor)
			{
				LeanTween.value(_gameObject, delegate(UnityEngine.Color color)
				{
					_uiTexture.color = color;
				}, _originalColor, _darkColor, _tweenTime).setEase(_tweenType);
			}
			// The listener scale keeps the sign set in Init, so a shrunken portrait still faces
			// the same way; the default 0.5 halves its size.
			UnityEngine.Vector3 vector = new UnityEngine.Vector3(_listenerScale.x * _character.Scale.x, _listenerScale.y * _character.Scale.y, _listenerScale.z * _character.Scale.z);
			LeanTween.scale(base.gameObject, vector, _tweenTime).setEase(_tweenType);
		}
	}
}
