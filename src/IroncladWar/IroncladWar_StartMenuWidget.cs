/*
 * Runs the title screen. Init slides two panels in, and when the right panel arrives,
 * OnSlideInComplete starts a staged load unless data is already loaded. Update then runs one stage
 * per frame, and each stage moves the loading bar up by 0.1. The stages create the UI widgets
 * through IW_Creator, load the type tables, register serialization surrogates, build prefabs and
 * finally read the profile in AfterLoadTypes. At 1 it shows the click prompt, starts the wheat
 * sway and lets a background click call the title state's OnPlay.
 */
using System;
using System.Collections.Generic;
using Impeller;
using UnityEngine;
using DG.Tweening;

namespace IroncladWar
{
	public class IroncladWar_StartMenuWidget : MonoBehaviour
	{
		private IW_TitleState _titleState;

		private IW_Creator _creator;

		[UnityEngine.SerializeField]
		private UnityEngine.BoxCollider _backgroundBoxCollider;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _leftTweener;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _leftTweenStart;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _rightTweener;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _rightTweenStart;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _rightTweenEnd;

		[UnityEngine.SerializeField]
		public UILabel _tip;

		/// <summary>
		/// Pool of tips not yet shown: each shown tip is removed, and the pool is refilled from
		/// IW_LoadingTips.Tips when it runs out, so no tip repeats until all have appeared.
		/// </summary>
		private List<string> myTips = new List<string>();

		/// <summary>
		/// Read before each new tip change is scheduled; setting it false stops the chain after any
		/// change that is already pending.
		/// </summary>
		public bool CallChangeTips = true;

		/// <summary>
		/// Set at the last loading stage; OnSlideInComplete checks it so the load is not started
		/// again.
		/// </summary>
		private bool _dataHasLoaded;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform[] _wheats;

		[UnityEngine.SerializeField]
		private Ease _wheatTwnType;

		[UnityEngine.SerializeField]
		private float _wheatTwnDuration;

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _clickToContinue;

		[UnityEngine.SerializeField]
		private UIProgressBar _loadingBar;

		private bool _loading;

		[UnityEngine.SerializeField]
		private float _leftRightTwnTime = 0.8f;

		[UnityEngine.SerializeField]
		private Ease _leftRightTwnType = Ease.OutBack;

		/// <summary>
		/// Chains itself through LeanTween.delayedCall, so the tip changes every 4 seconds without
		/// recursion on the call stack.
		/// </summary>
		private void ChangeTips()
		{
			if (CallChangeTips)
			{
				LeanTween.delayedCall(4f, (System.Action)delegate()
				{
					if (myTips.Count <= 0)
					{
						myTips.AddRange(IW_LoadingTips.Tips);
					}
					_tip.text = myTips[UnityEngine.Random.Range(0, myTips.Count)];
					// Remove deletes the first entry with matching text, so a tip listed twice
					// stays in the pool once more.
					myTips.Remove(_tip.text);
					ChangeTips();
				});
			}
		}

		private void Start()
		{
			IW_GameGlobal.Settings.ApplyVolume();
			IW_GameGlobal.MusicController.Play(Music.Title, true);
			myTips.AddRange(IW_LoadingTips.Tips);
			// Random.Range with int arguments excludes the upper bound, so the index is always in
			// range; if Tips were empty, indexing would throw.
			_tip.text = myTips[UnityEngine.Random.Range(0, myTips.Count)];
		}

		private void Update()
		{
			if (_loading)
			{
				_loadingBar.gameObject.SetActive(true);
				_clickToContinue.SetActive(false);
				// Each frame runs one branch, which sets the bar to the exact value the next
				// branch tests. For example, the first frame at 0 creates four widgets and sets
				// 0.1, and the next frame matches the 0.1 branch. This spreads the work so the bar
				// can redraw between stages.
				if (_loadingBar.value == 0f)
				{
					_creator.InstantiateGlobalConfig();
					_creator.InstantiateMissionPreview();
					_creator.InstantiatePlayerUIWidget();
					_creator.InstantiateRecommendDeckWidget();
					_loadingBar.value = 0.1f;
				}
				else if (_loadingBar.value == 0.1f)
				{
					_creator.InstantiateUnlockedCardsWidget();
					_creator.InstantiateGuideWidget();
					_creator.InstantiateDialog();
					_creator.InstantiateRechargeDialog();
					_loadingBar.value = 0.2f;
				}
				else if (_loadingBar.value == 0.2f)
				{
					_creator.InstantiateLobbyWidget();
					_loadingBar.value = 0.3f;
				}
				else if (_loadingBar.value == 0.3f)
				{
					_creator.InstantiateDeckEditWidget();
					_loadingBar.value = 0.4f;
				}
				else if (_loadingBar.value == 0.4f)
				{
					_creator.InstantiateDeckListWidget();
					_creator.InstantiateRechargeWidget();
					_creator.InstantiateChampionCardIntroduce();
					_loadingBar.value = 0.5f;
				}
				else if (_loadingBar.value == 0.5f)
				{
					_creator.InstantiateBattlefieldWidget();
					_creator.InstantiateCardDetailWidget();
					// The GM panel is created only when the global config enables GMMode.
					if (_creator.GlobalConfig.GMMode)
					{
						_creator.InstantiateGMPanel();
					}
					// The type tables load in the 0.5 and 0.6 stages, before the surrogates are
					// registered at 0.7 and before AfterLoadTypes at 0.9, which reads
					// IW_CampaignTypes.Main and the widgets made in earlier stages.
					IW_CardTypes.Load();
					IW_MissionTypes.Load();
					_loadingBar.value = 0.6f;
				}
				else if (_loadingBar.value == 0.6f)
				{
					IW_CampaignTypes.Load();
					IW_AuraTypes.Load();
					IW_TrapTypes.Load();
					IW_AchievementTypes.Load();
					IW_UnlockChallengeTypes.Load();
					_loadingBar.value = 0.7f;
				}
				else if (_loadingBar.value == 0.7f)
				{
					_creator.InstantiateStoreWidget();
					_creator.InstantiateGiftWidget();
					_creator.InstantiateNewGamerGiftWidget();
					AddAllTypesSurrogateToTypeModel();
					_creator.GlobalConfig.CreateAllBackgroundPrefabs();
					_loadingBar.value = 0.8f;
				}
				else if (_loadingBar.value == 0.8f)
				{
					_creator.GlobalConfig.CreateAllTrapPrefabs();
					_loadingBar.value = 0.9f;
				}
				else if (_loadingBar.value == 0.9f)
				{
					AfterLoadTypes();
					_loadingBar.value = 1f;
				}
				else if (_loadingBar.value == 1f)
				{
					// Clearing _loading makes Update do nothing from now on. The click handler is
					// attached only here, so the player cannot continue before loading ends.
					_dataHasLoaded = true;
					PlayWheatAnimation();
					_clickToContinue.SetActive(true);
					_loadingBar.gameObject.SetActive(false);
					_loading = false;
					UIEventListener.Get(_backgroundBoxCollider.gameObject).onClick = delegate(UnityEngine.GameObject a)
					{
						// The collider is disabled first so that further clicks cannot call OnPlay
						// a second time.
						SetBackgroundBoxColliderEnabled(false);
						Sounds.UI.Click.All.PlayRandom();
						_titleState.OnPlay();
					};
				}
			}
		}

		/// <summary>
		/// Starts an endless (-1 loops) yoyo rotation on every wheat transform, aiming at a z angle
		/// taken from the negated y component of its localRotation.
		/// </summary>
		private void PlayWheatAnimation()
		{
			for (int num = 0; num < _wheats.Length; num++)
			{
				_wheats[num].DORotate(new UnityEngine.Vector3(0f, 0f, _wheats[num].localRotation.y * -1f), _wheatTwnDuration).SetLoops(-1, LoopType.Yoyo).SetEase(_wheatTwnType);
			}
		}

		/// <summary>
		/// Registers serialization surrogates: an archetype surrogate for each type table, Maybe
		/// surrogates for the listed value and reference types, and a Union2 surrogate for long or
		/// Index2. It runs in the 0.7 stage, after the type tables have loaded.
		/// </summary>
		private void AddAllTypesSurrogateToTypeModel()
		{
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_CardType, IW_ArchetypeSurrogate<IW_CardType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_CampaignType, IW_ArchetypeSurrogate<IW_CampaignType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_AuraType, IW_ArchetypeSurrogate<IW_AuraType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_MissionType, IW_ArchetypeSurrogate<IW_MissionType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_TrapType, IW_ArchetypeSurrogate<IW_TrapType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_AchievementType, IW_ArchetypeSurrogate<IW_AchievementType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_UnlockChallengeType, IW_ArchetypeSurrogate<IW_UnlockChallengeType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<IW_StoryType, IW_ArchetypeSurrogate<IW_StoryType>>();
			ImpellerSerializationContext.AddTypeSurrogateToTypeModel<SteamID, SteamIDSurrogate>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<string>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<int>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<long>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<Index2>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<Impeller.Vector2>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_CardInstance>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_MissionType>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_StoryType>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<TeamChoice>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_TrapState>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_CardType>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_Deck>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<CardSortOrder>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<IW_Profile.ProfileSlot>();
			ImpellerSerializationContext.AddMaybeSurrogateToTypeModel<SteamID>();
			ImpellerSerializationContext.AddUnion2SurrogateToTypeModel<long, Index2>();
		}

		/// <summary>
		/// Both panels are snapped to their start positions before tweening, so each slide begins
		/// at the same place. Both tweens use the same duration, and only the right panel's
		/// completion starts loading.
		/// </summary>
		public void Init(IW_TitleState titleState)
		{
			_titleState = titleState;
			_creator = IW_Creator.Instance();
			_leftTweener.localPosition = _leftTweenStart.localPosition;
			_leftTweener.DOLocalMoveX(0f, _leftRightTwnTime).SetEase(_leftRightTwnType);
			_rightTweener.localPosition = _rightTweenStart.localPosition;
			_rightTweener.DOLocalMoveX(_rightTweenEnd.localPosition.x, _leftRightTwnTime).SetEase(_leftRightTwnType).OnComplete(OnSlideInComplete);
		}

		public void AfterLoadTypes()
		{
			IW_GameGlobal.CurrentProfile = IW_Profile.GetOrCreate();
			for (int i = 1; i <= 4; i++)
			{
				// Checks missions at indices 7, 15, 23 and 31 of the main campaign (8*i-1 for i
				// from 1 to 4). Each beaten one replaces the map background, so the highest beaten
				// one wins, and Campaigns needs entries up to index 4.
				IW_Profile.UnlockProgressKey key = new IW_Profile.UnlockProgressKey(IW_CampaignTypes.Main.Missions[8 * i - 1], CardUnlockEvent.BeatMission);
				if (IW_GameGlobal.CurrentProfile.Slot.UnlockProgress.Contains(key))
				{
					_creator.LobbyWidget._campaignMapUITexture.mainTexture = _creator.GlobalConfig.Campaigns[i].BackgroundSprite;
				}
			}
			// Restores the guide progress saved in the profile slot.
			_creator.GuideWidget.CurrentGuide = IW_GameGlobal.CurrentProfile.Slot.guid;
			// Adds every unlocked card type to UnlockedCardsWidget, and calls DeckEditWidget.Add
			// only when that Add returns true. The explicit enumerator disposed in finally behaves
			// like a foreach loop.
			Dictionary<IW_CardType, int>.KeyCollection.Enumerator enumerator = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.Keys.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IW_CardType current = enumerator.Current;
					if (_creator.UnlockedCardsWidget.Add(current))
					{
						_creator.DeckEditWidget.Add();
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
		}

		/// <summary>
		/// Called from the background click handler to block repeated clicks; it is public, so
		/// other code can turn the collider back on.
		/// </summary>
		public void SetBackgroundBoxColliderEnabled(bool enabled)
		{
			_backgroundBoxCollider.enabled = enabled;
		}

		private void UnusedMethod()
		{
			IW_ArchetypeSurrogate<IW_CardType> cardTypeSurrogate = new IW_ArchetypeSurrogate<IW_CardType>();
			IW_ArchetypeSurrogate<IW_CampaignType> campaignTypeSurrogate = new IW_ArchetypeSurrogate<IW_CampaignType>();
			IW_ArchetypeSurrogate<IW_AuraType> auraTypeSurrogate = new IW_ArchetypeSurrogate<IW_AuraType>();
			IW_ArchetypeSurrogate<IW_MissionType> missionTypeSurrogate = new IW_ArchetypeSurrogate<IW_MissionType>();
			IW_ArchetypeSurrogate<IW_TrapType> trapTypeSurrogate = new IW_ArchetypeSurrogate<IW_TrapType>();
			IW_ArchetypeSurrogate<IW_AchievementType> achievementTypeSurrogate = new IW_ArchetypeSurrogate<IW_AchievementType>();
			IW_ArchetypeSurrogate<IW_UnlockChallengeType> unlockChallengeTypeSurrogate = new IW_ArchetypeSurrogate<IW_UnlockChallengeType>();
			IW_ArchetypeSurrogate<IW_StoryType> storyTypeSurrogate = new IW_ArchetypeSurrogate<IW_StoryType>();
			MaybeSurrogate<string> maybeString = new MaybeSurrogate<string>();
			MaybeSurrogate<int> maybeInt = new MaybeSurrogate<int>();
			MaybeSurrogate<long> maybeLong = new MaybeSurrogate<long>();
			MaybeSurrogate<Index2> maybeIndex2 = new MaybeSurrogate<Index2>();
			MaybeSurrogate<Impeller.Vector2> maybeVector2 = new MaybeSurrogate<Impeller.Vector2>();
			MaybeSurrogate<IW_CardInstance> maybeCardInstance = new MaybeSurrogate<IW_CardInstance>();
			MaybeSurrogate<IW_MissionType> maybeMissionType = new MaybeSurrogate<IW_MissionType>();
			MaybeSurrogate<IW_StoryType> maybeStoryType = new MaybeSurrogate<IW_StoryType>();
			MaybeSurrogate<TeamChoice> maybeTeamChoice = new MaybeSurrogate<TeamChoice>();
			MaybeSurrogate<IW_TrapState> maybeTrapState = new MaybeSurrogate<IW_TrapState>();
			MaybeSurrogate<IW_CardType> maybeCardType = new MaybeSurrogate<IW_CardType>();
			MaybeSurrogate<IW_Deck> maybeDeck = new MaybeSurrogate<IW_Deck>();
			MaybeSurrogate<CardSortOrder> maybeCardSortOrder = new MaybeSurrogate<CardSortOrder>();
			MaybeSurrogate<IW_Profile.ProfileSlot> maybeProfileSlot = new MaybeSurrogate<IW_Profile.ProfileSlot>();
			MaybeSurrogate<SteamID> maybeSteamId = new MaybeSurrogate<SteamID>();
			Union2Surrogate<long, Index2> union2Surrogate = new Union2Surrogate<long, Index2>();
		}

		private void OnSlideInComplete()
		{
			// Setting the bar to 0 selects Update's first stage; if data has already loaded,
			// nothing is restarted.
			if (!_dataHasLoaded)
			{
				_loading = true;
				_loadingBar.value = 0f;
			}
		}
	}
}
