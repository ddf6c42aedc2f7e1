/*
 * Runs the campaign lobby screen. It shows a map of mission icons grouped into switchable big
 * maps, a zoomed mission detail view, two side panels for card unlocks and gold bonuses, and
 * store, recharge and deck-list buttons around the edges. The lobby mode object passed to Init
 * holds party and mission state: it pushes data in through SetMapContents, SetMissionDetails,
 * SetPreviewedDecks and SetReasonWhyMissionCannotStart, and receives ChooseMission, ChooseDeck and
 * StartMission calls back. Selecting a map icon zooms and pans the map, hides the edge icons and
 * slides in the detail panel, and deselecting reverses this; CanSelectOrDeslect blocks input while
 * these tweens run. Unlock reports record which missions were newly unlocked or cleared, so the
 * next map composition can flag and animate their icons, while the tutorial guide widget gates
 * clicks by its current step and lifts buttons onto its overlay.
 */
using DG.Tweening;
using Impeller;
using PathologicalGames;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
    /// <summary>
    /// Awake leaves this object inactive, so Init must run each time the lobby is entered; Init
    /// activates the object and binds the click handlers that depend on the lobby mode.
    /// </summary>
    public sealed class IroncladWar_LobbyWidget : MonoBehaviour
    {
		/// <summary>
		/// Cached in Awake so later handlers can toggle the lobby root without repeated component
		/// lookups.
		/// </summary>
		GameObject _gameObject;

		[SerializeField]
		UILabel _campaignName;

		[SerializeField]
		GameObject _campaignButton;

		[SerializeField]
		public	Transform _campaignMapTrans;
		GameObject _campaignMapGameObject;
		/// <summary>
		/// Awake overwrites this with the UITexture found on _campaignMapTrans, so any value
		/// assigned in the inspector is replaced at startup.
		/// </summary>
		public	UITexture _campaignMapUITexture;

		[SerializeField]
		Transform _topIcons;

		[SerializeField]
		Transform _bottomIcons;

		[SerializeField]
		Transform _rightIcons;

		/// <summary>
		/// Off-screen and on-screen anchors for the right-hand icon column; ShowArroundIcons slides
		/// _rightIcons from the out x to the in x, and HideArroundIcons slides it back to the out
		/// x.
		/// </summary>
		[SerializeField]
		Transform _rightIconsTwnOutPos;

		[SerializeField]
		Transform _rightIconsTwnInPos;

		[SerializeField]
		Transform _iconsPanel;

        public IW_CardUnlockWidget CardUnlockWidget;
		/// <summary>
		/// Cached from CardUnlockWidget in Awake; its x position is moved between
		/// _cardUnlockWidgetTwnStart and _cardUnlockWidgetTwnEnd.
		/// </summary>
		Transform _cardUnlockWidgetTrans;

        [SerializeField]
        Transform GoldBonusWidget;
        GameObject _cardUnlockWidgetGameObject;

		[SerializeField]
		Transform _cardUnlockWidgetTwnStart;

		[SerializeField]
		Transform _cardUnlockWidgetTwnEnd;

        /// <summary>
        /// The card unlock panel and the gold bonus panel occupy the same slot. The Init handlers
        /// close whichever one is open, by invoking its button's click handler, before opening the
        /// other.
        /// </summary>
        bool _cardUnlockWidgetOpen;
        bool giveCoinsOpen;

		[SerializeField]
		GameObject _missionText;
		Transform _missionTextTrans;

		[SerializeField]
		Transform _missionTextTwnStart;

		[SerializeField]
		Transform _missionTextTwnEnd;

		[SerializeField]
		UILabel _missionName;

		[SerializeField]
		UILabel _missionDescription;

		[SerializeField]
		UILabel _missionLocation;

		[SerializeField]
		Transform _missionDetail;
		UIWidget _missionDetailUIWidget;

		[SerializeField]
		Transform _missionDetailTwnStart;

		[SerializeField]
		Transform _missionDetailTwnEnd;

		[SerializeField]
		GameObject _missionDetailRight;

		[SerializeField]
		GameObject _missionDetailPanel;

		[SerializeField]
		GameObject _cardUnlocksButton;

		[SerializeField]
		GameObject _startMissionButton;

		/// <summary>
		/// Shown only when SetReasonWhyMissionCannotStart gets NoProblem; otherwise the two reason
		/// labels take its place.
		/// </summary>
		public GameObject _startMission;

		[SerializeField]
		UILabel _reason1;
		GameObject _reason1GameObject;

		[SerializeField]
		UILabel _reason2;
		GameObject _reason2GameObject;

		[SerializeField]
		UILabel _deckName;

		[SerializeField]
		GameObject _deckPreview;

		[SerializeField]
		GameObject _deckPreviewShadow;

		[SerializeField]
		UITable _cardUnlocksTable;
		Transform _cardUnlocksTableTrans;

		[HideInInspector]
		public bool ChooseSecondaryDeck;

		IW_LobbyMode _lobbyMode;
		/// <summary>
		/// Maps a map icon transform to the path pip transforms drawn toward it. ShowOrHideMapIcon
		/// toggles each key and its pips together, and ClearPath empties the dictionary after
		/// despawning the pips.
		/// </summary>
		public Dictionary<Transform, List<Transform>> PathPips = new Dictionary<Transform, List<Transform>>();
		/// <summary>
		/// One widget per unlocked mission, reused across ComposeMap calls. Its count is also the
		/// index of the next free entry in MapIconPivots, so new icons fill the pivots in the order
		/// they are added.
		/// </summary>
		List<IroncladWar_MapIconWidget> _mapIcons = new List<IroncladWar_MapIconWidget>();
		Maybe<IW_MissionType> _missionNewlyUnlocked = Maybe.Nothing;
		Maybe<IW_MissionType> _missionNewlyCleared = Maybe.Nothing;

		[HideInInspector]
		public bool CanSelectOrDeslect = true;

        public Vector3 ButtonTwnScale = new Vector3(0.8f, 0.8f, 1f);
        public float ButtonTwnTime = 0.3f;
        public LeanTweenType ButtonTwnType = LeanTweenType.easeInOutQuad;
        public float StoreButtonTwnTime = 0.15f;
        public LeanTweenType StoreButtonTwnType = LeanTweenType.linear;
        /// <summary>
        /// Timings for the campaign dropdown. It opens by scaling Y to 1 with an overshooting ease
        /// and closes by scaling Y to 0 linearly.
        /// </summary>
        public float CampainListTwnDownTime = 0.2f;
        public float CampainListTwnUpTime = 0.1f;
        public LeanTweenType CampainListTwnDownType = LeanTweenType.easeOutBack;
        public LeanTweenType CampainListTwnUpType = LeanTweenType.linear;
        public float promtTime = 2f;

        /// <summary>
        /// Gates the GM-only menu button handler in Awake; HideStartMenuWidget sets it back to
        /// true.
        /// </summary>
        bool _buttonMenuCanClick = true;
        /// <summary>
        /// Filled by Unlock from the latest card unlock report and read by ComposeMap, which adds
        /// the NewlyUnlocked and NewlyCleared flags to the matching tiles. Init and
        /// DoNotPlayAnyMoreUnlockOrClearAnimations clear them.
        /// </summary>
        Maybe<IW_MissionType> missionNewlyUnlocked = Maybe.Nothing;
        Maybe<IW_MissionType> missionNewlyCleared = Maybe.Nothing;
        /// <summary>
        /// False while an unlock report is being shown, so ComposeMap flags newly cleared icons but
        /// holds their animations; OnUnlocksComplete sets it back to true and starts all icon
        /// animations.
        /// </summary>
        bool startUnlockAnimations = true;

        [SerializeField]
        float _transitionTime = 0.5f;

        public enum TeamSlotState
        {
            Closed,
            JoinButton,
            Open,
            Occupied,
        }

        public enum PlayerReadiness
        {
            Ready,
            Busy,
            NotOnTeam,
            NoDeckSelected,
        }

        /// <summary>
        /// Bit flags combined with | and &amp;, and tested with HasFlag. For example,
        /// Unlocked|Available|Enabled is 0x07, and ComposeMap clearing Enabled for a disabled UI
        /// leaves 0x03.
        /// </summary>
        public enum MissionTileState
        {
            None = 0x00,
            Unlocked = 0x01,
            Available = 0x02,
            Enabled = 0x04,
            FullyCleared = 0x08,
            NewlyUnlocked = 0x10,
            NewlyCleared = 0x20,
        }

        /// <summary>
        /// Value-style description of one lobby team slot. Equality compares State, Team,
        /// PlayerReadiness, Name, IsTheLocalPlayer and ShowHostButtons, but ignores Slot and
        /// IsArtificialPlayer.
        /// </summary>
        public sealed class TeamSlot : IEquatable<TeamSlot>
        {
            public TeamSlotState State;
            public Maybe<TeamChoice> Team;
            public int Slot;
            public PlayerReadiness PlayerReadiness;
            public string Name;
            public bool IsTheLocalPlayer;
            public bool ShowHostButtons;
            public bool IsArtificialPlayer;

            /// <summary>
            /// A new slot starts with no team, Busy readiness and a placeholder name.
            /// IsArtificialPlayer is not assigned, so it keeps the bool default of false.
            /// </summary>
            public TeamSlot(TeamSlotState state, int slot)
            {
                State = state;
                Team = Maybe.Nothing;
                Slot = slot;
                PlayerReadiness = IroncladWar_LobbyWidget.PlayerReadiness.Busy;
                Name = "Unknown Player";
                IsTheLocalPlayer = false;
                ShowHostButtons = false;
            }

            /// <summary>
            /// A null argument yields false; otherwise every compared field must match, so two
            /// slots at different indices with the same content are equal.
            /// </summary>
            public bool Equals(TeamSlot other)
            {
                return !ReferenceEquals(other, null) && this.State == other.State &&
                    this.Team == other.Team &&
                    this.PlayerReadiness == other.PlayerReadiness &&
                    this.Name == other.Name &&
                    this.IsTheLocalPlayer == other.IsTheLocalPlayer &&
                    this.ShowHostButtons == other.ShowHostButtons;
            }
            
            /// <summary>
            /// A non-TeamSlot object becomes null through 'as', which the typed Equals treats as
            /// not equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return this.Equals(obj as TeamSlot);
            }
            
            /// <summary>
            /// Always throws, so TeamSlot instances cannot be used as keys in dictionaries or hash
            /// sets.
            /// </summary>
            public override int GetHashCode()
            {
                throw new NotSupportedException();
            }

            public static bool operator ==(TeamSlot left, TeamSlot right)
            {
                // Two nulls are equal, and a null with a non-null is not; otherwise the comparison
                // defers to Equals.
                return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
            }
            
            public static bool operator !=(TeamSlot left, TeamSlot right)
            {
                return !(left == right);
            }
        }

        /// <summary>
        /// Input record for SetMapContents that pairs a mission with its state flags. A fresh tile
        /// has no flags and no mission.
        /// </summary>
        public sealed class MissionTile
        {
            public MissionTileState State;
            public IW_MissionType Mission;

            public MissionTile()
            {
                State = MissionTileState.None;
                Mission = null;
            }
        }

        public static float HorizontalRuleWidth = 330;    // pixels
        public static int MaxWidthOfUnlockLabel = 260;  // pixels

        public static int TileWidth = 330;  // pixels
        public static int SlotWidth = 112; // pixels
        /// <summary>
        /// Evaluated once when static fields are initialised: 330 - 22 gives 308. Changing
        /// TileWidth later does not update this value.
        /// </summary>
        public static int TileWidthMinusArrow = TileWidth - 22;

        /// <summary>
        /// Builds the award-count tip, with {0} taking the maximum number of rewarded clears and
        /// {1} the clears so far. SetMissionDetails feeds it mission.MaxAwardTimes and the
        /// profile's count.
        /// </summary>
        private string TimeTips(int maxAwardTimes, int getAwardTimes)
        {
            return string.Format("只有前{0}次过关才奖励金币，现在已过关{1}次。",
                maxAwardTimes,
                getAwardTimes);
        }

        /// <summary>
        /// Builds the bonus tip, with {0} as the turn threshold and {1} as the extra gold. The [b]
        /// tags are NGUI bold markup and render as formatting, not text.
        /// </summary>
        private string GoldTips(int extraAwardTriggerCondition, int extraAward)
        {
            return string.Format("这是基础奖励。过关所用回合少于[b]{0}[/b]，将获得[b]{1}[/b]金币额外奖励哦。",
                extraAwardTriggerCondition,
                extraAward);
        }

        /// <summary>
        /// Full zoom duration. The detail panel, mission text and view hint tweens use this minus
        /// _iconsTwnTime; with the defaults, 1 - 0.1 gives 0.9 seconds.
        /// </summary>
        public float _campainMapTweenDuration = 1; // seconds
		[SerializeField]
		Vector3 _campainMapTweenScaleFrom = new Vector3(1, 1, 1);
		[SerializeField]
		Vector3 _campainMapTweenScaleTo = new Vector3(3, 3, 1);
		[SerializeField]
        DG.Tweening.Ease _campainMapTweenType = DG.Tweening.Ease.InOutQuad;

        [SerializeField]
        float _iconsTweenY = 200; // pixels

        [SerializeField]
        float _iconsTwnTime = 0.1f; // seconds

        /// <summary>
        /// Slower slide-in used only by InitIcons for the first appearance of the edge icons on
        /// entering the lobby.
        /// </summary>
        public float _iconsInitTwnTime = 0.5f; // seconds

        [SerializeField]
        DG.Tweening.Ease _iconsTwnType = DG.Tweening.Ease.InOutQuad;

        [SerializeField]
        float _cardUnlockWidgetTwnTime = 0.3f; // seconds

        [SerializeField]
        DG.Tweening.Ease _cardUnlockWidgetTwnType = DG.Tweening.Ease.InOutQuad;

        [SerializeField]
        DG.Tweening.Ease _missionDetailTwnInType = DG.Tweening.Ease.OutQuad;

        [SerializeField]
        DG.Tweening.Ease _missionDetailTwnOutType = DG.Tweening.Ease.InQuad;

        [HideInInspector]
        public bool IsViewingUnlocks;
        [HideInInspector]
        public bool MapIconClicked;

        /// <summary>
        /// Hides the start menu, stops its tip rotation and re-enables the GM menu button.
        /// </summary>
        void HideStartMenuWidget()
        {
            IW_Creator.Instance().StartMenuWidget.gameObject.SetActive(false);
            IW_Creator.Instance().StartMenuWidget.CallChangeTips = false;

            _buttonMenuCanClick = true;
        }

        /// <summary>
        /// The pivot is shown or hidden even when it has no pips registered in PathPips.
        /// </summary>
        void ShowOrHideMapIcon(Transform key, bool visible)
        {
            key.gameObject.SetActive(visible);
            if (PathPips.ContainsKey(key))
            {
                List<Transform> items = PathPips[key];
                for (int j = 0; j < items.Count; j++)
                {
                    items[j].gameObject.SetActive(visible);
                }
            }
        }

        /// <summary>
        /// Hides every pivot first and then shows only those listed by the big map, so pivots
        /// shared between big maps end up visible.
        /// </summary>
        void ShowCampaign(BigMap bigMap)
        {
            for (int i = 0; i < MapIconPivots.Length; i++)
            {
                ShowOrHideMapIcon(MapIconPivots[i], false);
            }
            foreach (int pivotId in bigMap.MapIconPivotsIds)
            {
                ShowOrHideMapIcon(MapIconPivots[pivotId], true);
            }
        }

        /// <summary>
        /// Applies the campaign's name and background from GlobalConfig.Campaigns at the same index
        /// as the big map.
        /// </summary>
        void ConfigCampaign(int id)
        {
            var campaign = IW_Creator.Instance().GlobalConfig.Campaigns[id];
            _campaignName.text = campaign.CampaignName;
            _campaignMapUITexture.mainTexture = campaign.BackgroundSprite;
            // Campaign index 3 alone gets a horizontally mirrored background and the _dlc1Photos
            // overlays. Every other index clears the mirroring and hides those photos.
            if (id == 3)
            {
                _campaignMapUITexture.flip = UIBasicSprite.Flip.Horizontally;
                for (int i = 0; i < _dlc1Photos.Length; i++)
                {
                    _dlc1Photos[i].gameObject.SetActive(true);
                }
            }
            else
            {
                _campaignMapUITexture.flip = UIBasicSprite.Flip.Nothing;
                for (int i = 0; i < _dlc1Photos.Length; i++)
                {
                    _dlc1Photos[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// All icon slots across every big map. BigMap.MapIconPivotsIds holds indices into this
        /// array, and ComposeMap spawns icons into it in order.
        /// </summary>
        public Transform[] MapIconPivots;

        /// <summary>
        /// Set by ComposeMap when a tile is newly unlocked. The unlocked icon is stored alongside
        /// the icon of the unlocked tile before it, so the later path and sprite steps know both
        /// ends of the new path.
        /// </summary>
        Transform _newlyClearedMapIcon;
        Transform _newlyUnlockedMapIcon;

        /// <summary>
        /// World-space target for the selected icon: SelectMission pans the zoomed map so the
        /// chosen icon's pivot lands here.
        /// </summary>
        public Transform RightContainer;

        /// <summary>
        /// Snaps the detail panel to its on-screen position without tweening.
        /// </summary>
        public void SetMissionDetailToTwnEnd()
        {
            _missionDetail.localPosition = _missionDetailTwnEnd.localPosition;
        }

        public void SetDeckNameAndShowHideDeckPreviewShadow(string deckName, bool clickable)
        {
            _deckName.text = deckName;
            _deckPreviewShadow.SetActive(clickable);
        }

        /// <summary>
        /// Replaces any earlier handler rather than adding to it; passing null leaves the deck
        /// preview with no click action.
        /// </summary>
        public void DeckPreviewOnClickBind(UIEventListener.VoidDelegate onClick)
        {
            UIEventListener.Get(_deckPreview).onClick = onClick;
        }

        /// <summary>
        /// Changes the sprite of the icon before the newly unlocked one; it does nothing if no
        /// mission was newly unlocked in the last ComposeMap.
        /// </summary>
        public void SetNewlyClearedMapIconSprite()
        {
            if (_newlyClearedMapIcon != null)
            {
                _newlyClearedMapIcon.GetComponent<UISprite>().spriteName = "UI_Map_Icon_Base_Star_00001";
            }
        }

        /// <summary>
        /// Builds the path that ComposeMap deferred for the newly unlocked icon, starting from the
        /// previously unlocked icon. The second argument is the negation of IsTheLastOfBigMap for
        /// the icon's pivot.
        /// </summary>
        public void BuildNewlyUnlockedMapIconPathScene()
        {
            if (_newlyUnlockedMapIcon != null)
            {
                bool isTheLastOfBigMap = IsTheLastOfBigMap(_newlyUnlockedMapIcon.parent);
                _newlyUnlockedMapIcon.GetComponent<IroncladWar_MapIconWidget>().BuildUnlockPathScene(_newlyClearedMapIcon, !isTheLastOfBigMap);
            }
        }

        /// <summary>
        /// Passing true unbinds the store button; otherwise a handler is bound that passes the
        /// tutorial and input checks before opening the store with the edge icons hidden.
        /// </summary>
        void StoreButtonOnClick(bool isNull = false)
        {
            if (isNull)
            {
                UIEventListener.Get(StoreButton).onClick = null;
            }
            else
            {
                UIEventListener.Get(StoreButton).onClick = (go) =>
                {
                    if (!CheckTutorialPass())
                        return;
                    if (!CanSelectOrDeslect)
                        return;

                    Sounds.UI.Click.All.PlayRandom();
                    // Hiding with true unbinds the recharge button and moves it out of the right
                    // column, so it stays on screen while the store is open.
                    HideArroundIcons(_iconsTwnTime, true);
                    // HideArroundIcons has just unbound recharge, so it is bound again here to
                    // keep it usable inside the store.
                    RechargeButtonOnClick(false);
                    IW_Creator.Instance().StoreWidget.ShowBuyPage(0, () =>
                    {
                        ShowArroundIcons(_iconsTwnTime).OnComplete(() =>
                        {
                            // Once the icons are back, the recharge button returns to the right
                            // column and all three edge buttons get their handlers again.
                            rechargeButton.transform.parent = _rightIcons;
                            RechargeButtonOnClick(false);
                            DeckListButtonOnClick(false);
                            StoreButtonOnClick(false);
                        });
                    }, false, false);
                };
            }
        }

        /// <summary>
        /// One delegate is bound to both the store's own recharge button and the lobby's, so either
        /// one opens the recharge page; passing true unbinds both.
        /// </summary>
        public void RechargeButtonOnClick(bool isNull = false)
        {
            if (isNull)
            {
                UIEventListener.Get(IW_Creator.Instance().StoreWidget.RechargeButton).onClick = null;
                UIEventListener.Get(rechargeButton).onClick = null;
            }
            else
            {
                UIEventListener.Get(IW_Creator.Instance().StoreWidget.RechargeButton).onClick = UIEventListener.Get(rechargeButton).onClick = (go) =>
                {
                    Sounds.UI.Click.All.PlayRandom();
                    HideArroundIcons(_iconsTwnTime, true);
                    IW_Creator.Instance().RechargeWidget.Show(() =>
                    {
                        // When recharge was opened from inside the store, closing it only rebinds
                        // the button and leaves the edge icons hidden, because the store still
                        // owns the screen.
                        if (IW_Creator.Instance().StoreWidget.gameObject.activeSelf)
                        {
                            RechargeButtonOnClick(false);
                            return;
                        }
                        ShowArroundIcons(_iconsTwnTime).OnComplete(() =>
                        {
                            RechargeButtonOnClick(false);
                            rechargeButton.transform.parent = _rightIcons;
                        });
                    }, IW_Creator.Instance().StoreWidget.gameObject.activeSelf, false);
                };
            }
        }

        /// <summary>
        /// Passing true unbinds the deck-list button; otherwise it opens deck choice for the
        /// primary deck, but only after the tutorial missions are beaten and while input is
        /// allowed.
        /// </summary>
        void DeckListButtonOnClick(bool isNull = false)
        {
            if (isNull)
            {
                UIEventListener.Get(DeckListButton).onClick = null;
            }
            else
            {
                UIEventListener.Get(DeckListButton).onClick = (go) =>
                {
                    if (!CheckTutorialPass())
                        return;
                    if (!CanSelectOrDeslect)
                        return;

                    ChooseSecondaryDeck = false;
                    _lobbyMode.ChooseDeck();
                };
            }
        }

        /// <summary>
        /// After the guide delay, resolves entry index of the first big map to a pivot, takes that
        /// pivot's first child as the icon button, and lifts it onto the guide overlay so it sits
        /// above the dimmed background. For example, index 1 uses BigMaps[0].MapIconPivotsIds[1].
        /// SelectMission later puts the button back under MapIconPivotForGuide.
        /// </summary>
        public void ResetMapIconButtonParent(int index)
        {
            LeanTween.delayedCall(_guideWidget.DelayTime, () =>
            {
                int iconPivotIndex = BigMaps[0].MapIconPivotsIds[index];
                MapIconPivotForGuide = MapIconPivots[iconPivotIndex];
                MapIconButtonForGuide = MapIconPivotForGuide.GetChild(0);
                IroncladWar_MapIconWidget isw = MapIconButtonForGuide.GetComponent<IroncladWar_MapIconWidget>();
                _guideWidget.RecoverBg();
                _guideWidget.CreateNextGuide(isw.FramePivot);
                _guideWidget.RedrawBg();
                SetParentAndSetActive(MapIconButtonForGuide, _guideWidget.GuideWidgetTrans);
            });
        }

        /// <summary>
        /// Shows the overlay at once, then after the guide delay highlights the first frame pivot
        /// and lifts the store button onto the overlay.
        /// </summary>
        public void ResetStoreButtonParent()
        {
            ShowGuideWidget();

            LeanTween.delayedCall(_guideWidget.DelayTime, () =>
            {
                _guideWidget.CreateNextGuide(_framePivots[0]);
                _guideWidget.RecoverBg();
                _guideWidget.RedrawBg();
                SetParentAndSetActive(StoreButton.transform, _guideWidget.GuideWidgetTrans);
            });
        }

        public void ShowGuideWidget()
        {
            _guideWidget.GuideWidgetGo.SetActive(true);
            _guideWidget.MakeBgTransparent();
        }


        /// <summary>
        /// Parallel arrays: ButtonMaps[i] selects BigMaps[i], Awake indexes both by the same i, and
        /// ComposeMap enables or disables ButtonMaps[i] according to BigMaps[i].
        /// </summary>
        public BigMap[] BigMaps;
        public GameObject[] ButtonMaps;

        [SerializeField] GameObject _buttonMenu;

        public UILabel DeckPreviewText;

        public Transform MissionPreviewPivot;
        public Transform DeckPreviewPivot;
        /// <summary>
        /// When true and the mission needs only one deck, SetMissionDetails stops before filling
        /// unlock icons and award labels; OnUnlocksComplete clears it.
        /// </summary>
        public bool MissionCompleteFirst;

        public Transform PathPipsPivot;

        public GameObject ColorEgg;

        [SerializeField]
        GameObject DeckListButton;

        [SerializeField]
        Transform _deckToUse;

        [SerializeField]
        Transform _deckButton;

        public GameObject CampainList;

        /// <summary>
        /// Tracks whether the campaign dropdown is open; only ToggleCampainList changes it.
        /// </summary>
        bool ShowCampainList;

        /// <summary>
        /// Awake caches components, binds the big-map buttons and the GM menu button, parks the
        /// detail panel off-screen, and deactivates the lobby until Init runs.
        /// </summary>
        public void Awake()
        {
            _gameObject = gameObject;
            _campaignMapGameObject = _campaignMapTrans.gameObject;
            _campaignMapUITexture = _campaignMapTrans.GetComponent<UITexture>();
            
            _cardUnlockWidgetTrans = CardUnlockWidget.transform;
            _cardUnlockWidgetGameObject = CardUnlockWidget.gameObject;

            _missionTextTrans = _missionText.transform;
            
            _cardUnlocksTableTrans = _cardUnlocksTable.transform;

            _reason1GameObject = _reason1.gameObject;
            _reason2GameObject = _reason2.gameObject;

            _missionDetailUIWidget = _missionDetail.GetComponent<UIWidget>();

            // Cached because SelectMission turns this frame sprite on during one guide step.
            FramePivots1UISprite = _framePivots[1].GetComponent<UISprite>();

            for (int i = 0; i < ButtonMaps.Length; i++)
            {
                GameObject buttonMap = ButtonMaps[i];
                BigMap campaign = BigMaps[i];
                // The for loop variable is shared by every closure, so each iteration copies it to
                // give every button its own index.
                int index = i;
                UIEventListener.Get(buttonMap).onClick = (go) =>
                {
                    ToggleCampainList(false);
                    
                    ConfigCampaign(index);
                    ShowCampaign(campaign);

                    // The first switch falls back to the mission chosen by the last ComposeMap.
                    if (_selectionMissionAfterClick == null)
                    {
                        _selectionMissionAfterClick = _selectionMission;
                    }

                    // Each button index covers main-campaign missions from index*8 to (index+1)*8
                    // inclusive. For button 1, a remembered mission at index 12 is reopened, while
                    // one at index 3 is replaced by mission 8, the first of that range.
                    int missionIndex = IW_CampaignTypes.Main.Missions.IndexOf(_selectionMissionAfterClick).Value;
                    if (missionIndex >= index * 8 && missionIndex <= (index + 1) * 8)
                    {
                        MapIconClicked = true;
                        ChooseMission(_selectionMissionAfterClick);
                    }
                    else
                    {
                        MapIconClicked = true;
                        ChooseMission(IW_CampaignTypes.Main.Missions[index * 8]);
                    }
                };
            }

            // Leaving to the start menu works only in GM mode and only while _buttonMenuCanClick
            // is set; it leaves the party, hides the lobby and shows the start menu.
            UIEventListener.Get(_buttonMenu).onClick = (go) =>
            {
                if (!IW_Creator.Instance().GlobalConfig.GMMode)
                    return;
                if (!_buttonMenuCanClick)
                    return;
                _lobbyMode.LeavePartyAndExit(true);
                _gameObject.SetActive(false);
				IW_Creator.Instance().StartMenuWidget.SetBackgroundBoxColliderEnabled(true);
                IW_Creator.Instance().StartMenuWidget.gameObject.SetActive(true);
            };

            // Forces the NGUI anchor to recalculate so the start position read on the next line is
            // current before the panel is parked there.
            _missionDetailTwnStart.GetComponent<UIRect>().Update();
            _missionDetail.localPosition = _missionDetailTwnStart.localPosition;
            _missionDetailPanel.SetActive(false);
            _gameObject.SetActive(false);
        }

        /// <summary>
        /// Snaps both side panels to open or closed without tweening. Only _cardUnlockWidgetOpen is
        /// updated, and the gold panel keeps its own y, changing only x.
        /// </summary>
        public void QuickToggleCardUnlcokWidget(bool toggle)
        {
            _cardUnlockWidgetOpen = toggle;
            _cardUnlockWidgetTrans.localPosition = toggle ? _cardUnlockWidgetTwnEnd.localPosition : _cardUnlockWidgetTwnStart.localPosition;

            Vector3 position = GoldBonusWidget.localPosition;
            position.x = toggle ? _cardUnlockWidgetTwnEnd.localPosition.x : _cardUnlockWidgetTwnStart.localPosition.x;
            GoldBonusWidget.localPosition = position;
        }
        
        /// <summary>
        /// Entry point each time the lobby opens. It caches the guide widget and global config that
        /// InitIcons and later handlers read, resets the unlock flags, binds every lobby button,
        /// collapses the campaign list and starts the icon entrance.
        /// </summary>
        public void Init(IW_LobbyMode handlers)	
        {
            IW_GameGlobal.MusicController.Play(Music.Title, true);
            gameObject.SetActive(true);
            
            // Starting height for the view hint: half the NGUI screen height plus the icon travel,
            // which puts it just above the top edge.
            float YOff = Utility.GetNGUIScreenHeight() / 2 + _iconsTweenY;

            // When returning to a zoomed mission, the view hint keeps the position set by the
            // zoom.
            if (!MapIconClicked)
                viewHint.localPosition = new Vector3(_rightIconsTwnOutPos.localPosition.x, YOff, 0);
            
            Utility.SetCoinText();

            _guideWidget = IW_Creator.Instance().GuideWidget;
            _globalConfig = IW_Creator.Instance().GlobalConfig;

            _buttonMenuCanClick = false;
            HideStartMenuWidget();

            // New unlock and clear marks come only from Unlock calls made after this point.
            missionNewlyUnlocked = Maybe.Nothing;
            missionNewlyCleared = Maybe.Nothing;
            startUnlockAnimations = true;
            
            _lobbyMode = handlers;
            // OnUnlocksComplete is registered here as the card unlock widget's completion
            // callback.
            CardUnlockWidget.Init(OnUnlocksComplete, false);
            QuickToggleCardUnlcokWidget(false);
            transitionBack.gameObject.SetActive(false);
            transitionBack.alpha = 0;

            // Clicking the map background closes whichever side panel is open and zooms back out;
            // DeselectMission itself returns early unless a mission is zoomed in.
            UIEventListener.Get(_campaignMapGameObject).onClick = (go) =>
            {
                if (giveCoinsOpen)
                {
                    UIEventListener.Get(giveCoins).onClick(null);
                }
                ShowCardUnlockWidge();
                DeselectMission();
            };

            // Toggles the card unlock panel, closing the gold bonus panel first when it is open.
            // The grid is repositioned after the slide starts so its layout matches the now-active
            // widget.
            UIEventListener.Get(_cardUnlocksButton).onClick = (go) =>
            {
                if (!CanSelectOrDeslect)
                    return;

                if (_cardUnlockWidgetOpen)
                {
                    ShowCardUnlockWidge();
                }
                else
                {
                    if (giveCoinsOpen)
                    {
                        UIEventListener.Get(giveCoins).onClick(null);
                    }
                    _cardUnlockWidgetGameObject.SetActive(true);
                    _cardUnlockWidgetOpen = true;
                    _cardUnlockWidgetTrans.DOLocalMoveX(_cardUnlockWidgetTwnEnd.localPosition.x, _cardUnlockWidgetTwnTime)
                        .SetEase(_cardUnlockWidgetTwnType);

                    CardUnlockWidget.CardUnlockGrid.Reposition();
                }
            };

            // Toggles the gold bonus panel. Opening it closes the card unlock panel through that
            // button's own handler and activates the shared panel object.
            UIEventListener.Get(giveCoins).onClick = (go) =>
            {
                if (giveCoinsOpen)
                {
                    giveCoinsOpen = false;
                    GoldBonusWidget.DOLocalMoveX(_cardUnlockWidgetTwnStart.localPosition.x, _cardUnlockWidgetTwnTime)
                        .SetEase(_cardUnlockWidgetTwnType);
                }
                else
                {
                    if (_cardUnlockWidgetOpen)
                    {
                        UIEventListener.Get(_cardUnlocksButton).onClick(null);
                    }
                    giveCoinsOpen = true;
                    _cardUnlockWidgetGameObject.SetActive(true);
                    GoldBonusWidget.DOLocalMoveX(_cardUnlockWidgetTwnEnd.localPosition.x, _cardUnlockWidgetTwnTime)
                        .SetEase(_cardUnlockWidgetTwnType);
                }
            };
			DeckListButtonOnClick();
            
            // The campaign dropdown is ignored while a zoom tween is running.
            UIEventListener.Get(_campaignButton).onClick = go =>
            {
                if (!CanSelectOrDeslect)
                    return;

                Sounds.UI.Click.All.PlayRandom();

                ToggleCampainList(!ShowCampainList);
            };

			StoreButtonOnClick();
            RechargeButtonOnClick();

            // A Y scale of 0 keeps the dropdown collapsed until the campaign button opens it.
            CampainList.transform.localScale = new Vector3(1f, 0f, 1f);
            InitIcons();
        }

        /// <summary>
        /// Despite its name, this closes the card unlock panel: it marks it closed and slides it
        /// back to its start x.
        /// </summary>
        void ShowCardUnlockWidge()
        {
            _cardUnlockWidgetOpen = false;
            _cardUnlockWidgetTrans.DOLocalMoveX(_cardUnlockWidgetTwnStart.localPosition.x, _cardUnlockWidgetTwnTime)
                .SetEase(_cardUnlockWidgetTwnType);
        }


        /// <summary>
        /// Runs the slow edge-icon entrance unless returning to a zoomed mission. When the slide
        /// finishes it rebinds the buttons and, in guide mode, starts the tutorial step that
        /// matches CurrentGuide.
        /// </summary>
        public void InitIcons()
        {
            if (!MapIconClicked)
            {
                // The overlay is turned on before the slide for the first guide step and for the
                // repair-praise step, which later goes through ShowGuideGift.
                if (_globalConfig.GuideMode)
                {
                    switch (_guideWidget.CurrentGuide)
                    {
                        case IroncladWar_GuideWidget.GuideName.None:
                        case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
                            ShowGuideWidget();
                            break;
                    }
                }

                ShowArroundIcons(_iconsInitTwnTime).OnComplete(() =>
                {
                    DeckListButtonOnClick();
                    StoreButtonOnClick();

                    if (_globalConfig.GuideMode)
                    {
                        switch (_guideWidget.CurrentGuide)
                        {
                            // First step: after the guide delay a full-screen guide is shown, and
                            // its one-shot click handler dismisses it and points at the first map
                            // icon.
                            case IroncladWar_GuideWidget.GuideName.None:

                                LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                {
                                    _guideWidget.RecoverBg();
                                    _guideWidget.CreateNextGuide(null);
                                    UIEventListener.Get(_guideWidget.Button).onClick = (a) =>
                                    {
                                        if (_guideWidget.Clickable == false)
                                            return;
                                        // Removing the listener component makes this click handler
                                        // run only once.
                                        Destroy(_guideWidget.Button.GetComponent<UIEventListener>());

                                        _guideWidget.MakeBgTransparent();
                                        _guideWidget.DespawnCurrentGuide();
                                        
                                        ResetMapIconButtonParent(0);
                                    };
                                });
                                
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide19FirstMissionAward:
                                _guideWidget.GuideWidgetGo.SetActive(true);
                                ResetMapIconButtonParent(1);
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionComplete:
                            // Each of these steps grants a tutorial gift first; ShowGuideGift
                            // advances the guide and then points at the next map icon.
                            case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
                            case IroncladWar_GuideWidget.GuideName.Guide37FinalHint:
                            case IroncladWar_GuideWidget.GuideName.Guide84FourthMissionComplete:
                            case IroncladWar_GuideWidget.GuideName.Guide94FifthMissionComplete:
                            	ShowGuideGift();
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide63ClickSaveDeck:
                            case IroncladWar_GuideWidget.GuideName.Guide38SecondMissionAward:
                                // Both steps continue as the second mission award step and point
                                // at the third map icon entry.
                                _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide38SecondMissionAward;
                                _guideWidget.GuideWidgetGo.SetActive(true);
                                ResetMapIconButtonParent(2);
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionAward:
                                _guideWidget.GuideWidgetGo.SetActive(true);
                                ResetMapIconButtonParent(3);
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide84FourthMissionAward:
                                _guideWidget.GuideWidgetGo.SetActive(true);
                                ResetMapIconButtonParent(4);
                                break;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// For each tutorial completion step, advances CurrentGuide, shows the new-player gift for
        /// the next mission, and on closing saves the step to the profile and highlights the next
        /// map icon. The last branch hides the guide instead. Steps not listed here do nothing.
        /// </summary>
        public void ShowGuideGift()
        {
            if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess)
            {
                _guideWidget.GuideBg.SetActive(true);
                _guideWidget.CreateNextGuide(null);
                _guideWidget.RecoverBg();

                IW_Creator.Instance().NewGamerGiftWidget.Show(IW_MissionTypes.SecondTutorial, () =>
                {
                    _guideWidget.GuideWidgetGo.SetActive(true);

                    // The guide step is written to the profile slot and saved, so tutorial
                    // progress survives a restart.
                    IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                    IW_GameGlobal.CurrentProfile.Save();

                    _guideWidget.GuideBg.SetActive(true);
                    _guideWidget.DespawnCurrentGuide();
                    ResetMapIconButtonParent(1);
                });
            }
            else if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide37FinalHint)
            {
                _guideWidget.GuideWidgetGo.SetActive(true);
                _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide38SecondMissionAward;
                _guideWidget.RecoverBg();

                IW_Creator.Instance().NewGamerGiftWidget.Show(IW_MissionTypes.ThirdTutorial, () =>
                {
                    _guideWidget.GuideBg.SetActive(true);

                    IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                    IW_GameGlobal.CurrentProfile.Save();

                    _guideWidget.GuideBg.SetActive(true);
                    _guideWidget.DespawnCurrentGuide();

                    ResetMapIconButtonParent(2);
                });
            }
            else if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionComplete)
            {
                _guideWidget.GuideWidgetGo.SetActive(true);
                _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionAward;
                _guideWidget.RecoverBg();

                IW_Creator.Instance().NewGamerGiftWidget.Show(IW_MissionTypes.WashingtonDC, () =>
                {
                    _guideWidget.GuideBg.SetActive(true);

                    IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                    IW_GameGlobal.CurrentProfile.Save();

                    _guideWidget.GuideBg.SetActive(true);
                    _guideWidget.DespawnCurrentGuide();

                    ResetMapIconButtonParent(3);
                });
            }
            else if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide84FourthMissionComplete)
            {
                _guideWidget.GuideWidgetGo.SetActive(true);
                _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide84FourthMissionAward;
                _guideWidget.RecoverBg();

                IW_Creator.Instance().NewGamerGiftWidget.Show(IW_MissionTypes.SwampVA, () =>
                {
                    _guideWidget.GuideBg.SetActive(true);

                    IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                    IW_GameGlobal.CurrentProfile.Save();

                    _guideWidget.GuideBg.SetActive(true);
                    _guideWidget.DespawnCurrentGuide();

                    ResetMapIconButtonParent(4);
                });
            }
            else if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide94FifthMissionComplete)
            {
                _guideWidget.GuideWidgetGo.SetActive(true);
                // After the fifth mission there is no next icon to point at, so the guide overlay
                // is closed.
                _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward;
                _guideWidget.RecoverBg();

                IW_Creator.Instance().NewGamerGiftWidget.Show(IW_MissionTypes.CharlestonSC, () =>
                {
                    IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                    IW_GameGlobal.CurrentProfile.Save();

                    _guideWidget.DespawnCurrentGuide();
                    _guideWidget.GuideWidgetGo.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Reparents the target, then turns its object off and on again so its enable logic runs
        /// under the new parent and its widgets redraw there.
        /// </summary>
        public void SetParentAndSetActive(Transform target, Transform parent)
        {
            target.parent = parent;
            target.gameObject.SetActive(false);
            target.gameObject.SetActive(true);
        }

        /// <summary>
        /// Counts the leading main-campaign missions that have a Tutorial value and stops at the
        /// first one without. If the party has beaten fewer missions than that, a prompt is shown
        /// and false is returned; for example, 3 tutorials with 2 beaten blocks the action.
        /// </summary>
        bool CheckTutorialPass()
        {
            int tutorialCount = 0;
            foreach (var item in IW_CampaignTypes.Main.Missions)
            {
                if (item.Tutorial == Maybe.Nothing)
                    break;
                tutorialCount++;
            }
            var missionBeaten = _lobbyMode.GetMissionsBeatenByAllPartyMembers();
            if (missionBeaten.Count() < tutorialCount)
            {
                Utility.ShowPrompt("完成教学关卡再开放", _iconsPanel, promtTime, IroncladWar_GlobalConfig.ResourceKey.UI_Promt);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Animates only the Y scale, opening to 1 or closing to 0; the state flag changes
        /// immediately, before the tween finishes.
        /// </summary>
        void ToggleCampainList(bool toggle)
        {
			ShowCampainList = toggle;
            if (ShowCampainList)
            {
                LeanTween.scaleY(CampainList, 1, CampainListTwnDownTime).setEase(CampainListTwnDownType);
            }
            else
            {
                LeanTween.scaleY(CampainList, 0, CampainListTwnUpTime).setEase(CampainListTwnUpType);
            }
        }

        /// <summary>
        /// Hides the mission text and snaps the card unlock panel open while the unlock page is
        /// shown.
        /// </summary>
        public void OnEnterUnlockPage()
        {
            _missionText.SetActive(false);

            QuickToggleCardUnlcokWidget(true);
        }

        /// <summary>
        /// Reverses OnEnterUnlockPage, then zooms out with MapIconClicked cleared so the lobby
        /// returns to the plain map.
        /// </summary>
        public void OnExitUnlockPage()
        {
            _missionText.SetActive(true);

            QuickToggleCardUnlcokWidget(false);

            DeselectMission(true);
        }

        /// <summary>
        /// Clears the map icon guide references, then lifts the start/cannot-start block onto the
        /// guide overlay.
        /// </summary>
        public void SetStartOrCannotParent()
        {
            SetForGuideNull();

            SetParentAndSetActive(_startOrCannot, _guideWidget.GuideWidgetTrans);
        }

        public void SetDeckButtonParent()
        {
            SetForGuideNull();

            SetParentAndSetActive(_deckButton, _guideWidget.GuideWidgetTrans);
        }

        /// <summary>
        /// Guide highlight frames: index 0 is used for the store button step, 1 for the deck button
        /// step, and 2 for the start button step.
        /// </summary>
        [SerializeField]
        public Transform[] _framePivots;

        [HideInInspector]
        public UISprite FramePivots1UISprite;

        Transform MapIconButtonForGuide;
        Transform MapIconPivotForGuide;

        /// <summary>
        /// Shows the start-button frame sprite and drops the map icon references, so later guide
        /// steps no longer reparent a map icon.
        /// </summary>
        void SetForGuideNull()
        {
            _guideWidget.RecoverBg();
            var ui = _framePivots[2].GetComponent<UISprite>();
            ui.enabled = true;
            MapIconButtonForGuide = null;
            MapIconPivotForGuide = null;
        }

        public UILabel CoinCount;

        public GameObject RecommendButton;
        public UILabel _recommendTitle;

        public UITexture[] _dlc1Photos;

        [SerializeField]
        GameObject rechargeButton;

        [SerializeField]
        GameObject StoreButton;

		[SerializeField]
		GameObject giveCoins;

		[SerializeField]
		Transform viewHint;

        [SerializeField]
        UILabel[] GetAwardTimes;
        [SerializeField]
        UILabel[] BasicAward;

        [SerializeField]
        UILabel _timeTips;

        [SerializeField]
        UILabel _goldTips;

        /// <summary>
        /// The mission to reopen after returning from elsewhere; SelectMission sets it, and the
        /// big-map buttons and ComposeMap read it.
        /// </summary>
        public IW_MissionType _selectionMissionAfterClick;
        /// <summary>
        /// Set by callers before the lobby is rebuilt after deck selection. ComposeMap consumes it
        /// once to reopen _selectionMissionAfterClick instead of resetting the map.
        /// </summary>
        public bool FromDeckListWidget;

        /// <summary>
        /// Binds one handler to both the view hint's child and the recommend button, so either one
        /// opens the recommended decks for this mission. It runs on every selection so the captured
        /// mission stays current.
        /// </summary>
        public void ShowRecommendButton(IW_MissionType Mission)
        {
            RecommendButton.gameObject.SetActive(true);
            viewHint.gameObject.SetActive(true);

            UIEventListener.Get(viewHint.Find("ViewHint").gameObject).onClick = UIEventListener.Get(RecommendButton.gameObject).onClick = (go) =>
            {
                // Outside the listed guide steps, any guide value below 61 ignores the click; this
                // compares the enum's underlying number.
                if ((int)_guideWidget.CurrentGuide < 61 && _guideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck
                    && _guideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide65StartGame3
                    && _guideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess
                    && _guideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide78ClickRecommendButton)
                    return;

                // If a guide step lifted the button onto the overlay, the first click puts it back
                // under its stored parent, hides its backing and dismisses the guide before
                // opening the recommendations.
                if (RecommendButtonParent != null)
                {
                    RecommendButton.transform.parent = RecommendButtonParent;
                    RecommendButton.transform.Find("Back").gameObject.SetActive(false);
                    RecommendButtonParent = null;

                    RecommendButton.SetActive(false);
                    RecommendButton.SetActive(true);
                    _guideWidget.DespawnCurrentGuide();
                    _guideWidget.RecoverBg();
                    _guideWidget.MakeBgTransparent();
                }

                Sounds.UI.Click.All.PlayRandom();
                IW_Creator.Instance().RecommendDeckWidget.Init(Mission);
            };

            // Tutorial missions hide the recommend button, while the view hint stays active with
            // the same handler.
            if (Mission.Tutorial != Maybe.Nothing)
            {
                RecommendButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Holds the recommend button's original parent while a guide step has it on the overlay;
        /// null means it is in place.
        /// </summary>
        Transform RecommendButtonParent;

        public IW_MissionType _selectionMission;

        /// <summary>
        /// Guide cleanup runs first, even when input is blocked. Then, only if the map is at its
        /// unzoomed scale, it zooms and pans the map onto the icon, hides the edge icons, slides in
        /// the detail panel and mission text, and chooses the mission through the lobby mode.
        /// </summary>
        public void SelectMission(IW_MissionType Mission, Transform mapIconTrans)
        {
            ShowRecommendButton(Mission);
            var _guideWidget = IW_Creator.Instance().GuideWidget;
            // At the select-mission guide steps, the icon button that was lifted onto the overlay
            // is returned to its pivot and the guide is dismissed.
            switch (_guideWidget.CurrentGuide)
            {
                case IroncladWar_GuideWidget.GuideName.Guide2SelectMission1:
                case IroncladWar_GuideWidget.GuideName.Guide20SelectMission2:
                case IroncladWar_GuideWidget.GuideName.Guide46SelectMission3:
                case IroncladWar_GuideWidget.GuideName.Guide76SelectMission4:
                case IroncladWar_GuideWidget.GuideName.Guide84SelectMission5:
                    SetParentAndSetActive(MapIconButtonForGuide, MapIconPivotForGuide);
                    _guideWidget.DespawnCurrentGuide();
                    _guideWidget.RecoverBg();
                    _guideWidget.MakeBgTransparent();
                    break;
            }
            
            
            if (!CanSelectOrDeslect)
                return;

            MapIconClicked = true;
            
            // An exact scale comparison: if the map is already zoomed, or is mid-tween, the
            // selection stops here but MapIconClicked stays set.
            if (_campaignMapTrans.localScale != _campainMapTweenScaleFrom)
                return;

            if (ShowCampainList)
            {
                ToggleCampainList(false);
            }
            
            CanSelectOrDeslect = false;

            // The map is briefly set to its zoomed scale so the icon's world position reflects the
            // zoomed layout. The offset to RightContainer is measured, the scale restored, and
            // that offset becomes the pan target that runs alongside the scale tween.
            _campaignMapTrans.localScale = _campainMapTweenScaleTo;
            Vector3 diff = RightContainer.position - mapIconTrans.parent.position;
            _campaignMapTrans.localScale = _campainMapTweenScaleFrom;
            // Input is re-enabled only when the scale tween ends; the move tween uses the same
            // duration and ease, so both finish together.
            _campaignMapTrans.DOScale(_campainMapTweenScaleTo, _campainMapTweenDuration)
                .SetEase(_campainMapTweenType)
                .OnComplete(() =>
                {
                    CanSelectOrDeslect = true;
                });
            _campaignMapTrans.DOMove(_campaignMapTrans.position + diff, _campainMapTweenDuration)
                .SetEase(_campainMapTweenType);
            // The view hint slides down by the icon travel and into the right column's on-screen x
            // while the map zooms.
            viewHint.DOLocalMove(new Vector3(_rightIconsTwnInPos.localPosition.x, viewHint.localPosition.y - _iconsTweenY, 0), _campainMapTweenDuration - _iconsTwnTime);

            // Everything below waits for the right icon column to finish hiding, which is the
            // tween HideArroundIcons returns.
            HideArroundIcons(_iconsTwnTime)
                .OnComplete(() =>
                {
                    Sounds.UI.PaperShuffle.All.PlayRandom();

                    DeckListButtonOnClick(false);
                    StoreButtonOnClick(false);

                    _missionDetailPanel.SetActive(true);
                    _missionDetail.localPosition = _missionDetailTwnStart.localPosition;
                    // Once the detail panel has arrived, guide steps for mission selection move on
                    // to the start button, deck button or mission preview.
                    _missionDetail.DOLocalMoveX(_missionDetailTwnEnd.localPosition.x, _campainMapTweenDuration - _iconsTwnTime)
                        .SetEase(_missionDetailTwnInType)
                        .OnComplete(() =>
                        {
                            switch (_guideWidget.CurrentGuide)
                            {
                                case IroncladWar_GuideWidget.GuideName.Guide2SelectMission1:
                                case IroncladWar_GuideWidget.GuideName.Guide20SelectMission2:
                                    _guideWidget.CreateNextGuide(_framePivots[2].GetChild(0));
                                    _guideWidget.RecoverBg();
                                    SetStartOrCannotParent();
                                    break;
                                case IroncladWar_GuideWidget.GuideName.Guide46SelectMission3:
                                    _guideWidget.RecoverBg();

                                    // If the saved profile is already at the use-deck step, the
                                    // guide skips straight to the start button; otherwise it
                                    // highlights the deck button.
                                    if (IW_GameGlobal.CurrentProfile.Slot.guid == IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck)
                                    {
                                        _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck;
                                        _guideWidget.CreateNextGuide(_framePivots[2].GetChild(0));
                                        _guideWidget.RedrawBg();
                                        SetStartOrCannotParent();
                                    }
                                    else
                                    {
                                        FramePivots1UISprite.enabled = true;
                                        _guideWidget.CreateNextGuide(_framePivots[1].GetChild(0));
                                        SetDeckButtonParent();
                                    }
                                    break;
                                case IroncladWar_GuideWidget.GuideName.Guide76SelectMission4:
                                    // The preview sprites are raised by 100 sorting orders so they
                                    // draw above the guide overlay while it points at them, and
                                    // they are lowered again when the guide is clicked.
                                    var dp = IW_Creator.Instance().MissionPreview.BackgroundPivot;
                                    _guideWidget.CreateNextGuide(dp);
                                    ResetMissionPreviewDepth(true);
                                    _guideWidget.RecoverBg();

                                    UIEventListener.Get(_guideWidget.Button).onClick = a =>
                                    {
                                        if (!_guideWidget.Clickable)
                                            return;
                                        ResetMissionPreviewDepth(false);
                                        Destroy(_guideWidget.Button.GetComponent<UIEventListener>());

                                        _guideWidget.MakeBgTransparent();
                                        _guideWidget.DespawnCurrentGuide();
                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                        {
                                            _guideWidget.CreateNextGuide(RecommendButton.transform);
                                            _guideWidget.RecoverBg();
                                            // The original parent is stored so the recommend
                                            // button's own click handler can put it back after the
                                            // guide lifts it onto the overlay.
                                            RecommendButtonParent = RecommendButton.transform.parent;
                                            RecommendButton.transform.parent = _guideWidget.GuideWidgetTrans;
                                            RecommendButton.transform.Find("Back").gameObject.SetActive(true);
                                            RecommendButton.SetActive(false);
                                            RecommendButton.SetActive(true);
                                        });
                                    };
                                    break;
                                case IroncladWar_GuideWidget.GuideName.Guide84SelectMission5:
                                    var pp = IW_Creator.Instance().MissionPreview.BackgroundPivot;
                                    _guideWidget.CreateNextGuide(pp);
                                    ResetMissionPreviewDepth(true);
                                    _guideWidget.RecoverBg();

                                    UIEventListener.Get(_guideWidget.Button).onClick = a =>
                                    {
                                        if (!_guideWidget.Clickable)
                                            return;
                                        ResetMissionPreviewDepth(false);
                                        Destroy(_guideWidget.Button.GetComponent<UIEventListener>());

                                        _guideWidget.MakeBgTransparent();
                                        _guideWidget.DespawnCurrentGuide();
                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                        {
                                            // Shows the click-recommend guide visuals but records
                                            // a different step value as CurrentGuide.
                                            _guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide78ClickRecommendButton, RecommendButton.transform);
                                            _guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide87ClickRecommendButton;
                                            _guideWidget.RecoverBg();
                                            
                                            RecommendButtonParent = RecommendButton.transform.parent;
                                            RecommendButton.transform.parent = _guideWidget.GuideWidgetTrans;
                                            RecommendButton.transform.Find("Back").gameObject.SetActive(true);
                                            RecommendButton.SetActive(false);
                                            RecommendButton.SetActive(true);
                                        });
                                    };
                                    break;
                            }
                        });
                    // The mission text restarts from its off-screen anchor and then tweens in over
                    // the same time as the detail panel.
                    _missionTextTrans.localPosition = _missionTextTwnStart.transform.localPosition;
                    _missionTextTrans.DOLocalMove(_missionTextTwnEnd.localPosition, _campainMapTweenDuration - _iconsTwnTime)
                        .SetEase(_missionDetailTwnInType);
                    
                    // Remembered so the big-map buttons and ComposeMap can return to this mission
                    // later.
                    _selectionMissionAfterClick = Mission;
                    ChooseMission(Mission);
                });
        }

        /// <summary>
        /// Shifts every SpriteRenderer under the first preview child, including inactive ones, by
        /// 100 sorting orders. Calls must come in true/false pairs: for example, an order of 5 goes
        /// to 105 and back to 5.
        /// </summary>
        void ResetMissionPreviewDepth(bool add)
        {
            var sprites = MissionPreviewPivot.GetChild(0).GetComponentsInChildren<SpriteRenderer>(true);
            if (add)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    var s = sprites[i];
                    s.sortingOrder += 100;
                }
            }
            else
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    var s = sprites[i];
                    s.sortingOrder -= 100;
                }
            }
        }

        public void ChooseMission(IW_MissionType mission)
        {
            _lobbyMode.ChooseMission(mission);
        }

        /// <summary>
        /// Zooms the map back out, slides the detail panel and mission text away, and then brings
        /// the edge icons back. It does nothing while a tween is running or when no mission is
        /// zoomed in.
        /// </summary>
        public void DeselectMission(bool fromOnExitUnlockPage = false)
        {
            if (!CanSelectOrDeslect)
                return;

            if (!MapIconClicked)
                return;

            // A map already at unit scale is not zoomed, so only the flag is cleared. This matches
            // the default unzoomed scale of (1, 1, 1).
            if (_campaignMapTrans.localScale == Vector3.one)
            {
                MapIconClicked = false;
                return;
            }
            
            Sounds.UI.PaperShuffle.All.PlayRandom();

            CanSelectOrDeslect = false;

            // Only the unlock-page exit clears MapIconClicked here; other callers leave it set
            // after zooming out.
            if (fromOnExitUnlockPage)
            {
                MapIconClicked = false;
            }

            _campaignMapTrans.DOScale(_campainMapTweenScaleFrom, _campainMapTweenDuration)
                .SetEase(_campainMapTweenType)
                .OnComplete(() =>
                {
                    CanSelectOrDeslect = true;
                });

            // The unzoomed map rests at its local origin, so the pan simply returns there.
            _campaignMapTrans.DOLocalMove(Vector3.zero, _campainMapTweenDuration)
                .SetEase(_campainMapTweenType);

            // The panel is snapped to its on-screen spot first so the slide-out always starts from
            // the same place.
            _missionDetail.localPosition = _missionDetailTwnEnd.localPosition;
            viewHint.DOLocalMove(new Vector3(_rightIconsTwnOutPos.localPosition.x, viewHint.localPosition.y + _iconsTweenY, 0), _campainMapTweenDuration - _iconsTwnTime);
            _missionDetail.DOLocalMoveX(_missionDetailTwnStart.localPosition.x, _campainMapTweenDuration - _iconsTwnTime)
                .SetEase(_missionDetailTwnOutType)
                .OnComplete(() =>
                {
                    _missionDetailPanel.SetActive(false);

                    ShowArroundIcons(_iconsTwnTime)
                        .OnComplete(() =>
                        {
                            DeckListButtonOnClick();
                            StoreButtonOnClick();
                        });
                });
            
            _missionTextTrans.DOLocalMove(_missionTextTwnStart.localPosition, _campainMapTweenDuration - _iconsTwnTime)
                .SetEase(_missionDetailTwnOutType);
        }

        /// <summary>
        /// Snaps the top, bottom and right icon groups to their off-screen spots and tweens them
        /// in, after rebinding the deck-list and store buttons. It returns the right column's
        /// tweener for callers to chain OnComplete.
        /// </summary>
        public Tweener ShowArroundIcons(float twnTime)
        {
            DeckListButtonOnClick();
            StoreButtonOnClick();

            // Top icons start half the screen height plus the travel above centre and end at
            // exactly half the screen height; bottom icons mirror this below centre.
            float YOff = NGUITools.screenSize.y / 2 + _iconsTweenY;
            _topIcons.localPosition = new Vector3(0, YOff, 0);
            _topIcons.DOLocalMoveY(_topIcons.localPosition.y - _iconsTweenY, twnTime)
                .SetEase(_iconsTwnType);

            _bottomIcons.localPosition = new Vector3(0, -YOff, 0);
            _bottomIcons.DOLocalMoveY(_bottomIcons.localPosition.y + _iconsTweenY, twnTime)
                .SetEase(_iconsTwnType);

            // NGUI anchors are refreshed so the out and in positions read next match the current
            // screen layout.
            _rightIconsTwnOutPos.GetComponent<UIRect>().Update();
            _rightIconsTwnInPos.GetComponent<UIRect>().Update();
            _rightIcons.transform.localPosition = _rightIconsTwnOutPos.localPosition;
            DG.Tweening.Tweener twner = _rightIcons.DOLocalMoveX(_rightIconsTwnInPos.localPosition.x, twnTime)
                .SetEase(_iconsTwnType);
            return twner;
        }

        /// <summary>
        /// Unbinds the edge buttons, closes the campaign list and slides the icons outward by the
        /// travel distance from where they are now. It returns the right column's tweener; with
        /// true it also unbinds recharge and moves it out of the right column.
        /// </summary>
        public Tweener HideArroundIcons(float twnTime, bool resetrRechargeButtonParent = false)
        {
            if (resetrRechargeButtonParent)
            {
                RechargeButtonOnClick(true);
                // The recharge button is reparented only while the lobby object is active.
                if (gameObject.activeSelf)
                {
                    rechargeButton.transform.parent = _rightIcons.parent;
                }
            }

            DeckListButtonOnClick(true);
            StoreButtonOnClick(true);
            ToggleCampainList(false);

            // These moves are relative to the current position, so two hides in a row push the
            // icons out twice; ShowArroundIcons resets absolute positions before moving them in.
            _topIcons.DOLocalMoveY(_topIcons.localPosition.y + _iconsTweenY, twnTime)
                .SetEase(_iconsTwnType);

            _bottomIcons.DOLocalMoveY(_bottomIcons.localPosition.y - _iconsTweenY, twnTime)
                .SetEase(_iconsTwnType);
            
            DG.Tweening.Tweener twner = _rightIcons.DOLocalMoveX(_rightIconsTwnOutPos.localPosition.x, twnTime)
                .SetEase(_iconsTwnType);
            return twner;
        }

        /// <summary>
        /// Finds the pivot's index in MapIconPivots and returns true only if that index is the
        /// first entry of some big map's list. A pivot that is not in MapIconPivots, or that
        /// appears later in every list, gives false.
        /// </summary>
        public bool IsTheLastOfBigMap(Transform mapIconPivot)
        {
            int mapIconPivotIndex = -1;
            bool isTheLastMapIcon = false;
            for (int i = 0; i < MapIconPivots.Length; i++)
            {
                if (MapIconPivots[i] == mapIconPivot)
                {
                    mapIconPivotIndex = i;
                    break;
                }
            }
            if (mapIconPivotIndex >= 0)
            {
                for (int j = 0; j < BigMaps.Length; j++)
                {
                    int mapIconIndexOfBigMap = -1;
                    for (int k = 0; k < BigMaps[j].MapIconPivotsIds.Length; k++)
                    {
                        if (BigMaps[j].MapIconPivotsIds[k] == mapIconPivotIndex)
                        {
                            mapIconIndexOfBigMap = k;
                            break;
                        }
                    }
                    if (mapIconIndexOfBigMap == 0)
                    {
                        isTheLastMapIcon = true;
                        break;
                    }
                }
            }
            return isTheLastMapIcon;
        }

        /// <summary>
        /// Reconciles _mapIcons with the given tiles, building or updating an icon for each
        /// unlocked tile and removing icons for missions no longer listed. Unless a mission is
        /// zoomed in, it then enables the big-map buttons up to the highest big map that holds
        /// icons and shows that map.
        /// </summary>
        void ComposeMap(bool uiEnabled, IW_CampaignType campaign, bool campaignIsOwned, bool campaignIsUnlockedByLocalPlayer, List<MissionTile> missionTiles, IW_MissionType selectedMission)
        {
            if (_gameObject.activeSelf)
            {
                _gameObject.SetActive(true);
            }

            _selectionMission = selectedMission;

            // Holds the icon of the previous unlocked tile, so each icon's path is built from its
            // predecessor in tile order.
            Transform mapIconPivotTrans = null;
            int mapIconIndex = _mapIcons.Count;
            for (int i = 0; i < missionTiles.Count; ++i)
            {
                MissionTile tile = missionTiles[i];
                if (tile.State.HasFlag(MissionTileState.Unlocked))
                {
                    MissionTileState newState = tile.State;
                    if (!uiEnabled)
                    {
                        newState &= ~MissionTileState.Enabled;
                    }
                    // Flags from the last Unlock call are merged in here, so only the matching
                    // tile is marked newly unlocked or newly cleared.
                    if (missionNewlyUnlocked.HasValue && missionNewlyUnlocked.Value == tile.Mission)
                    {
                        newState |= MissionTileState.NewlyUnlocked;
                    }
                    if (missionNewlyCleared.HasValue && missionNewlyCleared.Value == tile.Mission)
                    {
                        newState |= MissionTileState.NewlyCleared;
                    }

                    // An existing icon for the same mission is updated in place, so an icon keeps
                    // its pivot across calls.
                    Maybe<IroncladWar_MapIconWidget> mapIcon = _mapIcons.FirstOrNothing(
                        mapIcon1 => mapIcon1.Mission == tile.Mission);
                    if (mapIcon.HasValue)
                    {
                        mapIcon.Value.State = newState;
                        mapIcon.Value.IsSelected = tile.Mission == selectedMission;
                    }
                    else
                    {
                        Transform mapIconWidget = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                            IroncladWar_GlobalConfig.ResourcePath.UI,
                            IroncladWar_GlobalConfig.ResourceKey.UI_MapIconButton);
                        // A new icon is spawned from the persistent UI pool into the next unused
                        // pivot. It is left inactive, and visibility is later decided by
                        // ShowCampaign.
                        Transform mapIconWidgetTrans = Utility.Spawn(IW_GameConstants._uiPersistPoolName,
                            mapIconWidget, MapIconPivots[mapIconIndex]);

                        IroncladWar_MapIconWidget iconWidget = mapIconWidgetTrans.GetComponent<IroncladWar_MapIconWidget>();
                        mapIconWidgetTrans.gameObject.SetActive(false);
                        iconWidget.Init(tile.Mission, newState);
                        mapIcon = Maybe.Just(iconWidget);
                        mapIcon.Value.IsSelected = tile.Mission == selectedMission;

                        _mapIcons.Add(mapIcon.Value);
                        mapIconIndex++;
                    }

                    // The newly unlocked icon's path is not built here; its icon and predecessor
                    // are recorded for BuildNewlyUnlockedMapIconPathScene and
                    // SetNewlyClearedMapIconSprite.
                    if (newState.HasFlag(MissionTileState.NewlyUnlocked))
                    {
                        _newlyUnlockedMapIcon = mapIcon.Value.transform;
                        _newlyClearedMapIcon = mapIconPivotTrans;
                    }
                    // Clear animations start here only when no unlock report is showing; otherwise
                    // OnUnlocksComplete starts them.
                    if (newState.HasFlag(MissionTileState.NewlyCleared) && startUnlockAnimations)
                    {
                        mapIcon.Value.StartAnimations();
                    }
                    if (!newState.HasFlag(MissionTileState.NewlyUnlocked))
                    {
                        bool isTheLastOfBigMap = IsTheLastOfBigMap(mapIcon.Value.transform.parent);
                        mapIcon.Value.BuildUnlockPathScene(mapIconPivotTrans, !isTheLastOfBigMap);
                    }

                    mapIconPivotTrans = mapIcon.Value.transform; 
                }
            }
            
            // The set includes missions from locked tiles too, so only icons whose mission is
            // absent from the tile list are removed.
            var envisagedMissions = new HashSet<IW_MissionType>(missionTiles.Select(missionTile => missionTile.Mission));
            // The loop walks backwards so removing an entry does not shift the entries still to be
            // visited; each removed icon goes back to the persistent UI pool.
            for (int i = _mapIcons.Count - 1; i >= 0; --i)
            {
                IroncladWar_MapIconWidget mapIconWidget = _mapIcons[i];
                IW_MissionType mapIconMission = mapIconWidget.Mission;
                if (!envisagedMissions.Contains(mapIconMission))
                {
                    _mapIcons.Remove(mapIconWidget);
                    SpawnPool pool = PoolManager.Pools[IW_GameConstants._uiPersistPoolName];
                    pool.Despawn(mapIconWidget.transform, pool.transform);
                }
            }

            // A campaign with no DLC package counts as owned, and a caller passing false for one
            // only triggers a warning.
            if (!campaign.DlcPackage.HasValue && !campaignIsOwned)
            {
                Verify.Warn("if a campaign has no DLC ID, it is always considered 'owned'");
                campaignIsOwned = true;
            }

            // While zoomed onto a mission, the big-map buttons and visible map are left as they
            // are.
            if (MapIconClicked)
                return;

            // All buttons are enabled first; the loop below disables them, from the last big map
            // downward, until it finds a big map with a spawned icon.
            for (int i = BigMaps.Length - 1; i >= 0; i--)
            {
                ButtonMaps[i].GetComponent<UIButton>().isEnabled = true;
                ButtonMaps[i].transform.Find("Disable").gameObject.SetActive(false);
            }

            for (int i = BigMaps.Length - 1; i >= 0; i--)
            {
                var bigMap = BigMaps[i];
                foreach (var pivotId in bigMap.MapIconPivotsIds)
                {
                    var iconPivot = MapIconPivots[pivotId];
                    if (iconPivot.childCount > 0)
                    {
                        // When pivot 0 holds an icon and the profile has more than one unlock
                        // progress entry, the method returns without switching maps.
                        if (iconPivot == MapIconPivots[0] && IW_GameGlobal.CurrentProfile.Slot.UnlockProgress.Count > 1)
                        {
                            return;
                        }
                        // Returning from the deck list reopens the remembered mission once instead
                        // of resetting the map view.
                        if (_selectionMissionAfterClick != null && FromDeckListWidget)
                        {
                            MapIconClicked = true;
                            FromDeckListWidget = false;
                            ChooseMission(_selectionMissionAfterClick);
                        }
                        else
                        {
                            ConfigCampaign(i);
                            ShowCampaign(bigMap);
                        }
                        return;
                    }
                }

                // This big map has no spawned icons yet, so its button is disabled, marked with
                // its Disable child and labelled with the campaign name.
                ButtonMaps[i].GetComponent<UIButton>().isEnabled = false;
                ButtonMaps[i].transform.Find("Disable").gameObject.SetActive(true);
                ButtonMaps[i].transform.Find("Label").GetComponent<UILabel>().text = IW_Creator.Instance().GlobalConfig.Campaigns[i].CampaignName;
            }
        }
        
		/// <summary>
		/// Hands the report to the card unlock widget and records which mission was newly unlocked
		/// or cleared. The next ComposeMap uses these marks, and their animations wait until
		/// OnUnlocksComplete.
		/// </summary>
		public void Unlock(IW_CardUnlockReport unlocks)
		{
		    startUnlockAnimations = false;
            IsViewingUnlocks = true;

            CardUnlockWidget.Unlock(unlocks);


            // Beating a mission marks the next mission in its campaign as newly unlocked, when one
            // exists.
            if (unlocks.Unlocks.Contains(CardUnlockEvent.BeatMission))
            {
                missionNewlyUnlocked = unlocks.Mission.ContainingCampaign.GetNextMission(unlocks.Mission);
            }
            if (unlocks.NewlyCleared)
            {
                CardUnlockWidget.CardUnlockGrid.Reposition();
                missionNewlyCleared = unlocks.Mission;
            }
		}

        /// <summary>
        /// Clears both marks so later ComposeMap calls stop flagging and animating those icons.
        /// </summary>
        public void DoNotPlayAnyMoreUnlockOrClearAnimations()
        {
            missionNewlyCleared = Maybe.Nothing;
            missionNewlyUnlocked = Maybe.Nothing;
        }

		/// <summary>
		/// Called by the card unlock widget when the report closes. It marks the player not busy,
		/// starts the held icon animations, ends the kiosk demo once the swamp mission is beaten,
		/// and runs the selected mission's Action if it has one.
		/// </summary>
		void OnUnlocksComplete()
		{
            MissionCompleteFirst = false;
		    _lobbyMode.SetBusiness(PlayerBusyStatus.NotBusy);
            startUnlockAnimations = true;
		    IsViewingUnlocks = false;

		    _mapIcons.ForEach(miw => miw.StartAnimations());

		    _mapIcons.ForEach(mapIcon => mapIcon.StartAnimations());

            if (IW_GameGlobal.InKioskMode && IW_GameGlobal.CurrentProfile.Slot.GetBeatenMissions().Contains(IW_MissionTypes.SwampVA))
            {
                _lobbyMode.EndKioskDemo();
            }

            if (_selectionMission.Action != null)
                _selectionMission.Action();
        }

        /// <summary>
        /// Public entry for the lobby mode; it forwards the arguments to ComposeMap unchanged.
        /// </summary>
        public void SetMapContents(
		    bool uiEnabled,
			IW_CampaignType campaign,
		    bool campaignIsOwned,
            bool campaignIsUnlockedByLocalPlayer,
            List<MissionTile> missionTiles,
			IW_MissionType selectedMission)
        {
            ComposeMap(uiEnabled, campaign, campaignIsOwned, campaignIsUnlockedByLocalPlayer, missionTiles, selectedMission);
        }

        /// <summary>
        /// Fills the detail panel for the zoomed-in mission; it does nothing unless a mission is
        /// zoomed in.
        /// </summary>
        public void SetMissionDetails(
			IW_MissionType mission,
            GameMode gameMode)
        {
            if (!MapIconClicked)
                return;

            _missionDetailRight.SetActive(true);
            _missionName.text = mission.Name;
            _missionDescription.text = mission.Description;
            _missionLocation.text = mission.Location;
            
            string gameModeText = GetHumanReadableNameOfGameMode(mission, gameMode);
            IW_MissionType.GameplaySettings missionSettings = mission.GetSettings(gameMode);

            // Single-deck missions build their preview scene here, and right after a first
            // completion the method stops before the unlock icons and award labels.
            if (!missionSettings.RequiresTwoDecks)
            {
                if (MissionCompleteFirst)
                    return;
                mission.GetPreviewScene(gameMode);
            }

            BuildMissionUnlockIcons(mission);
            CardUnlockWidget.SetMission(mission);

            for (int i = 0; i < BasicAward.Length; i++)
            {
                BasicAward[i].text = "+" + mission.BasicAward.ToString();
            }

            // TryGetValue leaves times at 0 for a mission with no record. The display is capped at
            // the maximum: with a maximum of 3, 5 clears show 3/3 and 1 clear shows 1/3.
            int times = 0;
            IW_GameGlobal.CurrentProfile.Slot.MissionAndGetAwardTimes.TryGetValue(mission, out times);
            for (int i = 0; i < GetAwardTimes.Length; i++)
            {
                if (times >= mission.MaxAwardTimes)
                {
                    GetAwardTimes[i].text = mission.MaxAwardTimes.ToString() + "/" + mission.MaxAwardTimes.ToString();
                }
                else
                {
                    GetAwardTimes[i].text = times.ToString() + "/" + mission.MaxAwardTimes.ToString();
                }
            }

            _timeTips.text = TimeTips(mission.MaxAwardTimes, times);
            _goldTips.text = GoldTips(mission.ExtraAwardTriggerCondition, mission.ExtraAward);
        }

        /// <summary>
        /// NoProblem shows the start button and binds it; any other reason hides the button and
        /// shows two lines of text for the reason.
        /// </summary>
        public void SetReasonWhyMissionCannotStart(ReasonWhyMissionCannotStart reason)
        {
            if (reason == ReasonWhyMissionCannotStart.NoProblem)
            {
                _reason1.gameObject.SetActive(false);
                _reason2.gameObject.SetActive(false);
                _startMission.SetActive(true);

                UIEventListener.Get(_startMissionButton).onClick = (go) =>
                {
                    var creator = IW_Creator.Instance();
                    // While the guide overlay is active in guide mode, start clicks count only at
                    // the listed start or praise steps.
                    if (creator.GlobalConfig.GuideMode
                        && creator.GuideWidget.GuideWidgetGo.activeSelf
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide3StartGame1
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide21StartGame2
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide65StartGame3
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide80StartGame4
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide89StartGame5
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide93PraiseAndTellAnother
                        && creator.GuideWidget.CurrentGuide != IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother)
                        return;

                    Sounds.UI.Click.All.PlayRandom();

                    // If a guide step lifted the start block onto the overlay, it is returned to
                    // the detail panel and the guide is closed before the mission starts.
                    if (_startOrCannot.parent != _missionDetail)
                    {
                        SetParentAndSetActive(_startOrCannot, _missionDetail);
                        var _framePivots1Sprite = _framePivots[2].GetComponent<UISprite>();
                        _framePivots1Sprite.enabled = false;
                        var _guideWidget = IW_Creator.Instance().GuideWidget;
                        _guideWidget.DespawnCurrentGuide();
                        _guideWidget.MakeBgTransparent();
                        _guideWidget.GuideWidgetGo.SetActive(false);
                    }

                    transitionBack.gameObject.SetActive(true);
                    // transitionBack alpha fades from 0 to 1 over _transitionTime, and
                    // StartMission runs only when the fade completes.
                    LeanTween.value(transitionBack.gameObject, (alpha) => transitionBack.alpha = alpha, 0f, 1f, _transitionTime).onComplete = () =>
                    {
                        _lobbyMode.StartMission();
                    };
                };
            }
            else
            {
                _reason1.gameObject.SetActive(true);
                _reason2.gameObject.SetActive(true);
                _startMission.SetActive(false);

                string firstLine;
                string secondLine;
                GetStringForReasonWhyMissionCannotStart(reason, out firstLine, out secondLine);
                
                _reason1.text = firstLine;
                _reason2.text = secondLine;
            }
        }

        /// <summary>
        /// Rebuilds the deck preview from scratch. A mission-specified deck makes the preview
        /// unclickable; otherwise a click opens deck choice for the primary deck.
        /// </summary>
        public void SetPreviewedDecks(
            Maybe<IW_Deck> deckToPreview,
            Maybe<IW_Deck> secondDeckToPreview,
            bool specifiedByMission,
            bool alternateArt,
            bool requiresTwoDecks,
            Maybe<CardFaction[]> allowedDeckFactions)
        {
            bool _clickable = !specifiedByMission;

            // Children are destroyed from the last index down so the remaining indices stay valid.
            for (int i = DeckPreviewPivot.childCount - 1; i >= 0; i--)
            {
                Destroy(DeckPreviewPivot.GetChild(i).gameObject);
            }
            
            if (deckToPreview.HasValue)
            {
                Transform previewScene = deckToPreview.Value.BuildLargePreviewScene(alternateArt);
                previewScene.parent = DeckPreviewPivot;
                Utility.SetPreviewPosition(previewScene);

                DeckPreviewText.gameObject.SetActive(false);
            }
            else
            {
                // With no deck chosen, the placeholder text depends on whether the profile already
                // has any decks.
                string previewRes = IW_GameGlobal.CurrentProfile.Slot.GetDecks().Count() > 0 ? "点击这里\n选择一组套牌" :
                    "打造属于\n你自己的套牌";
                DeckPreviewText.gameObject.SetActive(true);
                DeckPreviewText.text = previewRes;
            }

            string deckName = !deckToPreview.HasValue ? string.Empty : deckToPreview.Value.Name;
            SetDeckNameAndShowHideDeckPreviewShadow(deckName, _clickable);

            if (!_clickable) DeckPreviewOnClickBind(null);
            else
            {
                DeckPreviewOnClickBind(go =>
                {
                    // Until the guide reaches step value 31, clicks on the deck preview are
                    // ignored.
                    if ((int)_guideWidget.CurrentGuide < 31)
                        return;

                    ChooseSecondaryDeck = false;
                    _lobbyMode.ChooseDeck();
                });
            }
        }

        [SerializeField] Transform _startOrCannot;

        public void SetDeckButtonParentToDeckToUse()
        {
            SetParentAndSetActive(_deckButton, _deckToUse);
        }

        public void SetStartOrCannot(Transform parent)
        {
            SetParentAndSetActive(_startOrCannot, parent);
        }

        IroncladWar_GuideWidget _guideWidget;
        IroncladWar_GlobalConfig _globalConfig;

        /// <summary>
        /// Replaces the unlock icons with one per card the mission can unlock, filled for those
        /// already unlocked. For example, 4 unlocks with 1 unlocked gives one filled icon and three
        /// empty ones.
        /// </summary>
        void BuildMissionUnlockIcons(IW_MissionType mission)
        {
            Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, _cardUnlocksTableTrans);
            int unlocks, unlocked;
            mission.CountUnlocks(IW_GameGlobal.CurrentProfile.Slot, out unlocks, out unlocked);
            Transform iconPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                IroncladWar_GlobalConfig.ResourcePath.UI,
                IroncladWar_GlobalConfig.ResourceKey.UI_CardIcon);
            for (int i = 0; i < unlocks; ++i)
            {
                Transform icon = Utility.Spawn(IW_GameConstants._uiPersistPoolName, iconPrefab, _cardUnlocksTableTrans);
                UISprite spriteWidget = icon.GetComponent<UISprite>();
                if (i  < unlocked)
                    spriteWidget.spriteName = "UI_Map_CardFilled";
                else
                    spriteWidget.spriteName = "UI_Map_CardEmpty";
                // The off/on toggle makes each sprite refresh after its sprite name changes; the
                // table is repositioned once after all icons exist.
                spriteWidget.gameObject.SetActive(false);
                spriteWidget.gameObject.SetActive(true);
            }
            _cardUnlocksTable.Reposition();
        }

        public UISprite transitionBack;

        /// <summary>
        /// Maps a game mode, and for skirmish the mission's variant, to a localised label. An
        /// unknown mode reports an unexpected case and returns the UNKNOWN label.
        /// </summary>
        string GetHumanReadableNameOfGameMode(IW_MissionType mission, GameMode gameMode)
        {
            switch (gameMode)
            {
                case GameMode.Campaign:
                    if (mission.IsGauntletMission)
                    {
                        return L._("STORY (GAUNTLET)", null);
                    }
                    else
                    {
                        return mission.IsNewGamePlus ? L._("STORY+", null) : L._("STORY", null);
                    }
                case GameMode.Nemesis:
                    return L._("NEMESIS", null);
                case GameMode.Skirmish:
                    switch (mission.GetSkirmishVariant())
                    {
                        case SkirmishVariant.Blitz:
                            return L._("SKIRMISH (BLITZ)", null);
                        case SkirmishVariant.ActionPointRace:
                            return L._("SKIRMISH (AP RACE)", null);
                        case SkirmishVariant.Shootout:
                            return L._("SKIRMISH (SHOOTOUT)", null);
                        default:
                            return L._("SKIRMISH", null);
                    }
                case GameMode.Puzzle:
                    return L._("PUZZLE", null);
                case GameMode.GrudgeMatch:
                    return L._("WAR!", null);
                default:
                    Verify.UnexpectedCase();
                    return L._("UNKNOWN", null);
            }
        }

        /// <summary>
        /// Both lines are preset, so a reason not listed keeps the placeholder text after the
        /// unexpected-case report. Most listed reasons share the same first line and leave the
        /// second empty.
        /// </summary>
        void GetStringForReasonWhyMissionCannotStart(
            ReasonWhyMissionCannotStart reason,
            out string firstLine, out string secondLine)
        {
            firstLine = "<MISSING>";
            secondLine = "<MISSING>";
            switch (reason)
            {
                case ReasonWhyMissionCannotStart.YouAreNotHost:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                case ReasonWhyMissionCannotStart.YouAreNotReady:
                    firstLine = "不能开始游戏";
                    secondLine = "你还没有准备好";
                    break;
                case ReasonWhyMissionCannotStart.YouMustChooseADeck:
                    firstLine = "不能开始游戏";
                    secondLine = "你必须选择一组套牌";
                    break;
                case ReasonWhyMissionCannotStart.PlayerNotReady:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                case ReasonWhyMissionCannotStart.LeftTeamIsEmpty:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                case ReasonWhyMissionCannotStart.RightTeamIsEmpty:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                case ReasonWhyMissionCannotStart.YouHaveInvalidFactions:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                case ReasonWhyMissionCannotStart.YouHaveMismatchedDecks:
                    firstLine = "不能开始游戏";
                    secondLine = string.Empty;
                    break;
                default:
                    Verify.UnexpectedCase();
                    break;
            }
        }

        /// <summary>
        /// Returns every pip under PathPipsPivot to the persistent UI pool and empties PathPips, so
        /// path pips can be built anew.
        /// </summary>
        public void ClearPath()
        {
            Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, PathPipsPivot);
            PathPips.Clear();
        }

        /// <summary>
        /// Serializable so each big map's pivot list can be edited in the inspector; its entries
        /// index MapIconPivots.
        /// </summary>
        [System.Serializable]
        public class BigMap
        {
            public int[] MapIconPivotsIds;
        }
    }
}
