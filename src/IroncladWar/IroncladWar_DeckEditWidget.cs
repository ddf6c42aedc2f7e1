/*
 * Runs the deck-editing screen for a working copy of a deck. Setup loads the card-quantity prefab
 * and hides the widget. Init then copies the deck, wires the filter toggles and buttons, builds
 * the card list through RefreshCardList and slides the content in. RefreshCardList picks unlocked
 * cards by suit, faction and quality or by deck membership, fills pooled card widgets in index
 * order and pads the grid with filler objects. A horizontal swipe on a card widget adds or removes
 * one copy, and AfterSelectOrRemoveCard recomputes the count, faction and status fields that
 * Update draws every frame. Many of these steps also drive the tutorial guide, whose current step
 * can advance, redirect or block a swipe, a click or the save flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Impeller;
using IroncladWar;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
namespace IroncladWar
{
    public class IroncladWar_DeckEditWidget : MonoBehaviour
    {
        /// <summary>
        /// Panel that clips the card grid. Setup fetches its UIScrollView, which is turned off
        /// while a card is being swiped so the swipe does not scroll the list.
        /// </summary>
        [SerializeField] private UIPanel _scrollViewPanel;
        private UIScrollView _scrollView;
        /// <summary>
        /// Three filler objects, created once by LoadForDrags and placed in the grid after the real
        /// cards to pad out the last row.
        /// </summary>
        private GameObject[] _forDrags;
        [SerializeField] private UIGrid _grid;

        /// <summary>
        /// Marker transforms for the grid slide. TwnContent snaps the grid to one marker's local
        /// position and then tweens it, using the in or out time.
        /// </summary>
        [SerializeField] private Transform _gridTwnStart;
        [SerializeField] private Transform _gridTwnEnd;
        [SerializeField] private float _gridTwnInTime = 0.4f;
        [SerializeField] private float _gridTwnOutTime = 0.2f;
        [SerializeField] private LeanTweenType _gridTwnType = LeanTweenType.easeInOutQuad;
        /// <summary>
        /// The left paper panel slides on X between the x of _leftPaperStart and 0.
        /// </summary>
        [SerializeField] private Transform _leftPaper, _leftPaperStart;
        [SerializeField] private LeanTweenType _leftPaperTwnType = LeanTweenType.easeInOutQuad;
        [SerializeField] private float _leftPaperTwnInTime = 0.4f;
        [SerializeField] private float _leftPaperTwnOutTime = 0.2f;
        /// <summary>
        /// Duration and easing for the LeanTween animations of the card detail popup in
        /// Action_SelectCard.
        /// </summary>
        [SerializeField] private float _duration = 0.4f;
        [SerializeField] private LeanTweenType _tweenType;
        /// <summary>
        /// Popup flags. _playForwardFinished lets the close click through only after the opening
        /// move ends. _playReverseFinished is set while closing and makes Action_SelectCard return
        /// at once until the closing move completes.
        /// </summary>
        private bool _playReverseFinished;
        private bool _playForwardFinished;

        /// <summary>
        /// Suit toggles are matched by index to _suitDictionary, so the order in the inspector must
        /// follow that list.
        /// </summary>
        [SerializeField] private UIToggle _selectAllSuitToggle;
        [SerializeField] private UIToggle[] _suitToggles;

        /// <summary>
        /// Index map shared by the suit toggles, _bars and _percents. Update reads one entry per
        /// bar, so _bars may hold at most four entries.
        /// </summary>
        private readonly List<CardSuit> _suitDictionary = new List<CardSuit>()
            {CardSuit.Action, CardSuit.Infantry, CardSuit.Ironclad, CardSuit.Part};

        [SerializeField] private UIToggle _selectAllFactionToggle;
        [SerializeField] private UIToggle[] _factionToggles;

        /// <summary>
        /// Index map from each faction toggle to its faction, also used to choose the toggle's icon
        /// in Init.
        /// </summary>
        private readonly List<CardFaction> _factionDictionary = new List<CardFaction>()
            {CardFaction.EnglandFrance, CardFaction.Japan, CardFaction.SovietUnion, CardFaction.China, CardFaction.Germany, CardFaction.America};

        [SerializeField] private UIToggle _selectAllQualityAndTypeToggle;
        [SerializeField] private UIToggle[] _qualityAndTypeToggles;

        private readonly List<IW_CardType.QualityAndType> _qualityAndTypeDictionary = new List<IW_CardType.QualityAndType>()
            {IW_CardType.QualityAndType.Ordinary, IW_CardType.QualityAndType.Classical, IW_CardType.QualityAndType.Champion};

        /// <summary>
        /// View toggles are matched by index to _viewFilterDictionary: Owned first, then InDeck.
        /// </summary>
        [SerializeField] private UIToggle[] _viewFilterToggles;

        private readonly List<CardViewFilter> _viewFilterDictionary = new List<CardViewFilter>()
            {CardViewFilter.Owned, CardViewFilter.InDeck};

        [SerializeField] private UILabel _deckName;
        [SerializeField] private UILabel _cardCountTitle, _cardCount;
        [SerializeField] private UILabel _factionCountTitle, _factionCount;
        /// <summary>
        /// One bar sprite and one percent label per suit, in the order of _suitDictionary.
        /// </summary>
        [SerializeField] private UISprite[] _bars;
        [SerializeField] private UILabel[] _percents;
        [SerializeField] private UITable _table;
        /// <summary>
        /// GetCardFactions fills these in order, one per faction used in the deck, so there must be
        /// at least as many sprites as factions a deck can hold.
        /// </summary>
        [SerializeField] private UISprite[] _factionSprites;
        [SerializeField] private UILabel _statusTitle, _statusMsg;

        [SerializeField] private GameObject _saveDeckButton;
        [SerializeField] private GameObject _discardChangesButton;

        /// <summary>
        /// Swipe state. It is set from the mouse position on drag start and cleared once a swipe is
        /// used or turns vertical, so one drag adds or removes at most one copy.
        /// </summary>
        private bool _dragStart;
        private float _dragStartPositionX;
        private float _dragStartPositionY;
        public float popUpTime = 1f;

        /// <summary>
        /// Active filters, which start with every value selected. The toggle handlers in Init
        /// remove or add entries, and RefreshCardList reads them in Owned view.
        /// </summary>
        private List<CardSuit> _suitFilterList = new List<CardSuit>()
            {CardSuit.Action, CardSuit.Infantry, CardSuit.Ironclad, CardSuit.Part};

        private List<CardFaction> _factionFilterList = new List<CardFaction>()
        {
            CardFaction.EnglandFrance, CardFaction.Japan, CardFaction.SovietUnion, CardFaction.China, CardFaction.Germany, CardFaction.America
        };

        private List<IW_CardType.QualityAndType> _qualityAndTypeList = new List<IW_CardType.QualityAndType>()
            {IW_CardType.QualityAndType.Ordinary, IW_CardType.QualityAndType.Classical, IW_CardType.QualityAndType.Champion};

        /// <summary>
        /// Chooses how RefreshCardList builds the list: Owned applies the three filters, InDeck
        /// lists only cards in the deck.
        /// </summary>
        private CardViewFilter _cardViewFilter = CardViewFilter.Owned;
        /// <summary>
        /// Rebuilt on every refresh. Entry i is always shown by _cardQuantityWidgets[i].
        /// </summary>
        private List<IW_CardType> _filterdCards = new List<IW_CardType>();
        /// <summary>
        /// Pool of card widgets. Add grows it one at a time and it never shrinks; entries beyond
        /// the current list are hidden.
        /// </summary>
        private List<IW_CardQuantityWidget> _cardQuantityWidgets = new List<IW_CardQuantityWidget>();
        /// <summary>
        /// Horizontal distance in screen pixels the pointer must travel from the drag start before
        /// a swipe adds or removes a card.
        /// </summary>
        public float SelectCardMinX = 10f;

        /// <summary>
        /// Scale returned by the last MakeSizePerfect call in BuildCardWidget. LoadForDrags reads
        /// it when it creates the fillers.
        /// </summary>
        private float _cardQuantityWidgetScale = 1f;

        /// <summary>
        /// Working copy made in Init. Every edit goes here, and only Action_SaveAndExit passes it
        /// on through _useSelectedDeck.
        /// </summary>
        private IW_Deck _deckToEdit;

        private Action<IW_Deck> _useSelectedDeck;
        private Action _onExit;


        /// <summary>
        /// Display values written by AfterSelectOrRemoveCard and read every frame by Update.
        /// </summary>
        private string _statusDisplay;
        private bool _validationError;
        private int _factionCountDisplay;
        private int _cardCountDisplay;
        /// <summary>
        /// Unlocked cards mapped to owned quantities, taken from the profile slot in Init. A card
        /// missing from it counts as zero owned.
        /// </summary>
        private Dictionary<IW_CardType, int> _unlockedCards;

        /// <summary>
        /// World position the detail card flies out from and back to, set by SelectCard.
        /// </summary>
        public Vector3 _from;
        /// <summary>
        /// Shown only in InDeck view, set in RefreshCardList.
        /// </summary>
        [SerializeField] private GameObject _front;
        private Transform _cardQuantityWidgetPrefab;

        /// <summary>
        /// Instruction card, spawned once by AddInstructionCard while the profile has not dismissed
        /// it.
        /// </summary>
        private Transform _instructionCardTrans;
        private GameObject _instructionCardGo;

        /// <summary>
        /// Widgets of specific cards, recorded in BuildCardWidget so the tutorial can point at
        /// them. Each stays null until its card has been built into the list.
        /// </summary>
        private Transform _prototypeCardQuantityWidgetTrans;
        private Transform _repairCardQuantityWidgetTrans;
        private Transform _maneuverCardQuantityWidgetTrans;
        private Transform _carbineMusketCardQuantityWidgetTrans;
        public Transform _rifledMusketCardQuantityWidgetTrans;
        private Transform _lightChassisCardQuantityWidgetTrans; // 重轻装

        /// <summary>
        /// Number of right swipes made during the current guide step. GuideSwipeRightAdd resets it
        /// when the step's count is reached.
        /// </summary>
        private int _swapCount = 0;
        [SerializeField] private Transform _bottomTrans;
        /// <summary>
        /// Tutorial frames. The UISprite on FramePivots[1] is the highlight turned on for the last
        /// swipe and save steps and turned off after saving.
        /// </summary>
        [SerializeField] public Transform[] FramePivots;

        /// <summary>
        /// Must run before Init, because RefreshCardList and BuildCardWidget use the prefab and
        /// scroll view fetched here. Deactivating the object keeps Update from running before Init
        /// sets _deckToEdit.
        /// </summary>
        public void Setup()
        {
            _cardQuantityWidgetPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_CardQuantity);
            _scrollView = _scrollViewPanel.GetComponent<UIScrollView>();
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Redraws the header every frame from the cached display fields and from the working
        /// deck's suit counts.
        /// </summary>
        void Update()
        {
            this._deckName.text = this._deckToEdit.Name;
            // The title turns black only at exactly the required size. Both too few and too many
            // cards show red.
            this._cardCountTitle.color = this._cardCountDisplay == IW_GameConstants.RequiredDeckSize ? Color.black : Color.red;
            this._cardCount.text = string.Format("{0}/{1}", _cardCountDisplay, IW_GameConstants.RequiredDeckSize);
            for (var i = 0; i < this._bars.Length; i++)
            {
                var suit = this._suitDictionary[i];
                var bar = this._bars[i];
                var percentInMaxBar = this.GetPercentInMaxBar(suit);
                // Bars are at most 75 px wide. For example, with 10 Infantry as the largest suit
                // and 5 Action, the Action bar is 0.5 × 75 = 37 px. A width of 0 hides the bar.
                var width = (int)(percentInMaxBar * 75);
                bar.gameObject.SetActive(width > 0);
                bar.width = width;
                var label = this._percents[i];
                // Truncated share of the whole deck. For example, 5 of 30 cards gives 0.166 × 100
                // = 16%. Because the count is capped at 20, a suit with 25 of 30 cards shows 66%.
                var percentInTotalBar = (int)(this.GetPercentInTotalBar(suit) * 100);
                label.text = percentInTotalBar + "%";
            }
            // Red only when the deck uses more factions than the maximum. Reaching the limit
            // exactly stays black.
            this._factionCountTitle.color = this._factionCountDisplay <= IW_GameConstants.MaximumFactionsInDeck ? Color.black : Color.red;
            this._factionCount.text = string.Format("{0}/{1}(MAX)", _factionCountDisplay, IW_GameConstants.MaximumFactionsInDeck);
            this._statusTitle.color = this._validationError ? Color.red : Color.black;
            this._statusMsg.text = this._statusDisplay;
        }

        /// <summary>
        /// Creates the three fillers only on the first call. Each is sized to the prefab's widget
        /// and scaled by the _cardQuantityWidgetScale current at that moment, so the scale set by
        /// earlier BuildCardWidget calls decides their size.
        /// </summary>
        private void LoadForDrags()
        {
            if (this._forDrags== null)
            {
                this._forDrags = new GameObject[3];
                for (int i = 0; i < _forDrags.Length; i++)
                {
                    Transform forDragTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_ForDrag);
                    var spawn = IW_GameConstants._uiPersistPoolName.Spawn(forDragTrans, _grid.transform);
                    var forDragWidget = spawn.GetComponent<UIWidget>();
                    var cardQuantityWidget = _cardQuantityWidgetPrefab.GetComponent<UIWidget>();
                    forDragWidget.width = cardQuantityWidget.width;
                    forDragWidget.height = cardQuantityWidget.height;
                    spawn.localScale *= this._cardQuantityWidgetScale;
                    this._forDrags[i] = spawn.gameObject;
                    // Names 999, 998 and 997 sort after the zero-padded names given by Add and the
                    // instruction card's 000 when the grid orders by name.
                    _forDrags[i].name = "CardQuantityWidget(" + (999 - i).ToString() + ")";
                }
            }
        }
    
        /// <summary>
        /// Assigning with = replaces any earlier handler, so calling this again for a reused pooled
        /// widget does not stack handlers. Disabling the scroll view on drag start stops the list
        /// from moving during a horizontal swipe, and drag end turns it back on.
        /// </summary>
        private void OnDragStartAndEndBind(GameObject go)
        {
            UIEventListener.Get(go).onDragStart = delegate(GameObject a)
            {
                this._dragStart = true;
                this._dragStartPositionX = Input.mousePosition.x;
                this._dragStartPositionY = Input.mousePosition.y;
                _scrollView.enabled = false;
            };
            UIEventListener.Get(go).onDragEnd = delegate(GameObject a)
            {
                _scrollView.enabled = true;
                this._dragStart = false;
            };
        }

        /// <summary>
        /// Counts right swipes for a guide step. With max 4, the first three swipes only re-create
        /// the same guide on first. The fourth resets the count, moves first back into the grid and
        /// moves the guide on to second, or to FramePivots[1] when second is null, which only
        /// Guide58 passes.
        /// </summary>
        public void GuideSwipeRightAdd(int max, Transform first, Transform second)
        {
            var guideWidget = IW_Creator.Instance().GuideWidget;
            var lobbyWidget = IW_Creator.Instance().LobbyWidget;
            _swapCount++;
            guideWidget.DespawnCurrentGuide();
            guideWidget.RecoverBg();
            // Below the required count the same step is shown again on the same widget.
            if (_swapCount < max)
            {
                guideWidget.CreateGuide(guideWidget.CurrentGuide, first);
            }
            else // 滑动走了
            {
                this._swapCount = 0;
                var parentTrans = this.FramePivots[0].parent.parent;
                // Returns the finished card widget from the guide overlay into the grid.
                lobbyWidget.SetParentAndSetActive(first, this._grid.transform);
                if (second != null) // 下一步滑动
                {
                    guideWidget.CreateNextGuide(second);
                }
                else // 没下一步滑动了
                {
                    #region 第一滑走四次 反向查找

                    Transform parent = null;
                    Transform guidePivot = null;
                    UISprite sprite = null;
                    // Only Guide58 sets a target here. For any other step, parent and guidePivot
                    // stay null when they are passed on below.
                    if (guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide58SwipeRight2Add)
                    {
                        //返回原位
                        parent = FramePivots[1];
                        guidePivot = parent;
                        sprite = FramePivots[1].GetComponent<UISprite>();
                    }
                    if (sprite != null)
                    {
                        sprite.enabled = true;
                    }
                    guideWidget.CreateNextGuide(parent);
                    lobbyWidget.SetParentAndSetActive(guidePivot, guideWidget.GuideWidgetTrans);
                    #endregion


                }
                // Lifts the next card widget into the guide overlay so it shows above the guide
                // background.
                if (second != null)
                {
                    lobbyWidget.SetParentAndSetActive(second, guideWidget.GuideWidgetTrans);
                }
                else
                {
                                           //最后一步保存套牌
                    switch (guideWidget.CurrentGuide)
                    {
                        // For the save step, the highlight frame turns on and the save button's
                        // parent moves into the guide overlay so it can be clicked through the
                        // guide.
                        case IroncladWar_GuideWidget.GuideName.Guide63ClickSaveDeck:
                            guideWidget.RedrawBg();
                            this.FramePivots[1].GetComponent<UISprite>().enabled = true;

                            lobbyWidget.SetParentAndSetActive(_saveDeckButton.transform.parent, guideWidget.GuideWidgetTrans);
                            break;
                    }
                }

            }

        }

        /// <summary>
        /// Fills the pooled widget at the same index as the card in _filterdCards. Owned copies
        /// come from _unlockedCards, with 0 if the card is absent, and in-deck copies come from a
        /// linear count over the deck's cards.
        /// </summary>
        private void BuildCardWidget(int _filterdCardsIndex)
        {
            IW_CardType card = this._filterdCards[_filterdCardsIndex];
            int quantityOwned = 0;

            if (this._unlockedCards.ContainsKey(card))
            {
                quantityOwned = this._unlockedCards[card];
            }

            int quantityInDeck = 0;
            for (int j = 0; j < this._deckToEdit.Cards.Count; j++)
            {
                var c = this._deckToEdit.Cards[j];
                if (c == card)
                {
                    quantityInDeck++;
                }
            }
            card.GetScene(CardSize.Extended);
            // RefreshCardList calls this with indexes rising from 0, so one Add per missing index
            // keeps the pool index valid. For example, with 5 pooled widgets, index 5 adds a
            // sixth.
            if (_filterdCardsIndex >= this._cardQuantityWidgets.Count)
            {
                Add();
            }
            var cardQuantityWidget = this._cardQuantityWidgets[_filterdCardsIndex];
            // Sizes the widget so four fit across the panel width, and keeps the resulting scale
            // for the fillers.
            this._cardQuantityWidgetScale = cardQuantityWidget.Transform.MakeSizePerfect(_cardQuantityWidgetPrefab, this._grid, this._scrollViewPanel.width, 4); // 最原始的Scrollview Panle Width 548/4=137
            // 可数卡牌的宽度需要和DeckListWidget里的Card一样，不能大
            cardQuantityWidget.Init(quantityInDeck, quantityOwned, card.ShowSingleCardCounter, card, true, true, false);
            GameObject go = cardQuantityWidget.GameObject;
            go.SetActive(true);
            // Records the widgets the tutorial steps point at. These fields are overwritten each
            // time the matching card is rebuilt.
            if (card == IW_CardTypes.PrototypeChassis)
            {
                this._prototypeCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }
            else if (card == IW_CardTypes.Repair)
            {
                this._repairCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }
            else if (card == IW_CardTypes.Maneuver)
            {
                this._maneuverCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }
            else if (card == IW_CardTypes.Revolver)
            {
                this._carbineMusketCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }        
            else if (card == IW_CardTypes.RifledMusket)
            {
                this._rifledMusketCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }       
            else if (card == IW_CardTypes.LightChassis)
            {
                this._lightChassisCardQuantityWidgetTrans = cardQuantityWidget.transform;
            }
            this.OnDragStartAndEndBind(go);
            var guideWidget = IW_Creator.Instance().GuideWidget;
            var lobbyWidget =IW_Creator.Instance().LobbyWidget;
            // Swipe handler. It compares the pointer's offset from the drag start, and only a
            // mostly horizontal move acts. With SelectCardMinX 10: dx 15 and dy 4 adds a copy, dx
            // -15 removes one, dx 8 waits for more movement, and dy 12 with dx 3 hands the drag
            // back to the scroll view.
            UIEventListener.Get(go).onDrag = delegate (GameObject a, Vector2 b)
                                              {
                                                  if (this._dragStart)
                                                  {
                                                      var mousePosX = Input.mousePosition.x - this._dragStartPositionX;
                                                      var mousePosY = Input.mousePosition.y - this._dragStartPositionY;
                                                      if (System.Math.Abs(mousePosX) > System.Math.Abs(mousePosY))
                                                      {
                                                          if (mousePosX > this.SelectCardMinX)
                                                          {
                                                              // Guide50 advances after a delay. Guide51 blocks
                                                              // right swipes entirely. Guides 53 to 58 require 4,
                                                              // 2, 2, 4, 4 and 4 right swipes in turn before
                                                              // moving on.
                                                              switch (guideWidget.CurrentGuide)
                                                              {
                                                                  case IroncladWar_GuideWidget.GuideName.Guide50SwipeRight2Add:
                                                                      guideWidget.MakeBgTransparent();
                                                                      guideWidget.DespawnCurrentGuide();
                                                                      LeanTween.delayedCall(guideWidget.DelayTime,
                                                                                            delegate()
                                                                                                {
                                                                                                    guideWidget.CreateNextGuide(
                                                                                                        this.
                                                                                                            _prototypeCardQuantityWidgetTrans);
                                                                                                    guideWidget.
                                                                                                        RecoverBg();
                                                                                                });
                                                                      break;
                                                                    case IroncladWar_GuideWidget.GuideName.Guide51SwipeLeft2Remove:
                                                                      return; // 如果向下走的时候点击了向右滑动
                                                                  case IroncladWar_GuideWidget.GuideName.Guide53SwipeRight2Add:
                                                                      GuideSwipeRightAdd(4, this._prototypeCardQuantityWidgetTrans, this._repairCardQuantityWidgetTrans);
                                                                      break;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide54SwipeRight2Add:
                                                                      GuideSwipeRightAdd(2, this._repairCardQuantityWidgetTrans, this._maneuverCardQuantityWidgetTrans);
                                                                      break;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide55SwipeRight2Add:
                                                                      GuideSwipeRightAdd(2, this._maneuverCardQuantityWidgetTrans, this._carbineMusketCardQuantityWidgetTrans);
                                                                      break;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide56SwipeRight2Add:
                                                                      GuideSwipeRightAdd(4, this._carbineMusketCardQuantityWidgetTrans, this._rifledMusketCardQuantityWidgetTrans);
                                                                      break;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide57SwipeRight2Add:
                                                                      GuideSwipeRightAdd(4, this._rifledMusketCardQuantityWidgetTrans, this._lightChassisCardQuantityWidgetTrans);
                                                                      break;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide58SwipeRight2Add:
                                                                      GuideSwipeRightAdd(4, this._lightChassisCardQuantityWidgetTrans, null);
                                                                      break;
                                                              }

                                                              // Re-reads the counts from the widget, because the
                                                              // captured locals still hold build-time values while
                                                              // the widget is re-initialised after each add or
                                                              // remove.
                                                              quantityOwned = cardQuantityWidget.QuantityOwned;
                                                              quantityInDeck = cardQuantityWidget.QuantityInDeck;
                                                              // Adds only while fewer copies are in the deck than
                                                              // owned. For example, with 3 owned and 3 in the deck
                                                              // the swipe does nothing.
                                                              if (quantityInDeck < quantityOwned)
                                                              {
                                                                  // The deck and faction sprites change first, then
                                                                  // the display fields are recomputed, then the widget
                                                                  // shows the new count.
                                                                  Action_AddCardToDeck(card);
                                                                  this.AfterSelectOrRemoveCard();
                                                                  cardQuantityWidget.Init(quantityInDeck + 1, quantityOwned, card.ShowSingleCardCounter, // 向右滑动
                                                                                          card, false, true, false);
                                                              }
                                                              // Ends the swipe so a drag that keeps going does not
                                                              // add a second copy.
                                                              this._dragStart = false;
                                                          }
                                                          else if (mousePosX < -this.SelectCardMinX)
                                                          {
                                                              // During the right-swipe guide steps a left swipe
                                                              // returns before any removal.
                                                              switch (guideWidget.CurrentGuide)
                                                              {
                                                                  case IroncladWar_GuideWidget.GuideName.Guide50SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide53SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide54SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide55SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide56SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide57SwipeRight2Add:
                                                                  case IroncladWar_GuideWidget.GuideName.Guide58SwipeRight2Add:
                                                                      return;
                                                                  case IroncladWar_GuideWidget.GuideName.Guide51SwipeLeft2Remove:
                                                                      // Guide51 returns the prototype widget to the grid.
                                                                      // After the delay it shows the next guide without a
                                                                      // target and waits for a click on the guide button.
                                                                      // That click removes the listener, and after another
                                                                      // delay Guide53 starts on the prototype widget,
                                                                      // which is lifted into the overlay.
                                                                      lobbyWidget.SetParentAndSetActive(this._prototypeCardQuantityWidgetTrans,
                                                                          this._grid.transform);
                                                                      guideWidget.MakeBgTransparent();
                                                                      guideWidget.DespawnCurrentGuide();
                                                                      LeanTween.delayedCall(guideWidget.DelayTime,
                                                                          delegate()
                                                                              {
                                                                                  guideWidget.CreateNextGuide(null);
                                                                                  guideWidget.RecoverBg();
                                                                                  UIEventListener.Get(guideWidget.Button).onClick = delegate(GameObject g)
                                                                                      {
                                                                                          // Clicks are ignored until the guide reports itself
                                                                                          // clickable.
                                                                                          if (!guideWidget.Clickable)
                                                                                              return;
                                                                                          // Removing the listener component drops this click
                                                                                          // handler so it runs once.
                                                                                          Destroy(
                                                                                              guideWidget.
                                                                                                  Button.
                                                                                                  GetComponent
                                                                                                  <UIEventListener>());
                                                                                          guideWidget.
                                                                                              MakeBgTransparent();
                                                                                          guideWidget.DespawnCurrentGuide
                                                                                              ();
                                                                                          LeanTween.delayedCall(
                                                                                              guideWidget.DelayTime,
                                                                                              delegate()
                                                                                              {
                                                                                                  guideWidget.RecoverBg();
                                                                                                  guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide53SwipeRight2Add, this._prototypeCardQuantityWidgetTrans);
                                                                                                lobbyWidget.SetParentAndSetActive(_prototypeCardQuantityWidgetTrans, guideWidget.GuideWidgetTrans);

                                                                                              });
                                                                                      };                                                                                               
                                                                                  // 点击步引导框
                                                                              });
                                                                      break;
                                                              }

                                                              quantityOwned = cardQuantityWidget.QuantityOwned;
                                                              quantityInDeck = cardQuantityWidget.QuantityInDeck;
                                                              // Removes only when the deck holds at least one
                                                              // copy.
                                                              if (quantityInDeck > 0)
                                                              {
                                                                  this.Action_RemoveCardFromDeck(card);
                                                                  this.AfterSelectOrRemoveCard();
                                                                  cardQuantityWidget.Init(quantityInDeck - 1, quantityOwned, card.ShowSingleCardCounter, // 扔出界面的卡牌
                                                                                          card, false, true, false);
                                                                  // In InDeck view a card that drops to zero copies no
                                                                  // longer belongs in the list, so the list is
                                                                  // rebuilt. In Owned view it stays, showing zero.
                                                                  if (quantityInDeck - 1 == 0 && this._cardViewFilter != CardViewFilter.Owned)
                                                                  {
                                                                      this.RefreshCardList();
                                                                  }
                                                              }
                                                              this._dragStart = false;
                                                          }
                                                      }
                                                      else if (System.Math.Abs(mousePosY) > 0) // 拖放的移动
                                                      {
                                                          // A vertical move ends the swipe and lets the scroll
                                                          // view take over.
                                                          _scrollView.enabled = true;
                                                          this._dragStart = false;
                                                      }
                                                  }
                                                  };

            // Places the card's detail scene under the widget's pivot. The same click delegate is
            // assigned both to the widget and to the scene's chain button.
            var cardDetailScene = IW_Creator.Instance().UnlockedCardsWidget.SetParent(card, cardQuantityWidget._cardPivot, Vector3.one, Vector3.one);
            UIEventListener.Get(cardQuantityWidget.GameObject).onClick =
                UIEventListener.Get(cardDetailScene.GetComponent<IroncladWar_CardWidget>()._chainButton).onClick = delegate(GameObject a)
                                                    {
                                                        // Clicks do nothing during guide steps whose numeric
                                                        // value lies from 30 to 43 inclusive.
                                                        if (30 <= (int)guideWidget.CurrentGuide && (int)guideWidget.CurrentGuide <= 43)
                                                            return;                                                                                        
                                                        this.SelectCard(cardQuantityWidget._cardPivot, card);
                                                    };
            }

        /// <summary>
        /// Recomputes the card count, the faction count and the validation status and message that
        /// Update draws. It returns the faction list so GetCardFactions can draw the icons.
        /// </summary>
        private List<CardFaction> AfterSelectOrRemoveCard()
        {
            this._cardCountDisplay = this._deckToEdit.GetCardCount;
            var cardFactions = this._deckToEdit.GetFactionsUsed();
            this._factionCountDisplay = cardFactions.Count;
            DeckValidationStatus status = this._deckToEdit.Validate(SteamID.CurrentPlayer);
            this._statusDisplay = IW_GameConstants.DeckStatusMessages[status];
            this._validationError = !(status == DeckValidationStatus.Valid);
            return cardFactions;
        }

        /// <summary>
        /// Rebuilds the visible list. It shows or hides the instruction card, picks cards by view
        /// mode, fills and hides pooled widgets, pads with fillers, updates toggles and counts, and
        /// resets the scroll to the top.
        /// </summary>
        public void RefreshCardList()
        {
            if (_instructionCardGo != null)
            {
                if (!IW_GameGlobal.CurrentProfile.Slot.InstructionCardDismissed)
                {
                    _instructionCardGo.SetActive(true);
                }
                else
                {
                    _instructionCardGo.SetActive(false);
                }
            }

            this._filterdCards.Clear();
            if (this._cardViewFilter == CardViewFilter.Owned)
            {
                foreach (var card in this._unlockedCards.Keys)
                {
                    if (this._suitFilterList.Contains(card.Suit))
                    {
                        // Cards with faction None pass whatever factions are selected.
                        if (this._factionFilterList.Contains(card.Faction) || card.Faction == CardFaction.None)
                        {
                            if (this._qualityAndTypeList.Contains(card.qualityAndType))
                            {
                                this._filterdCards.Add(card);
                            }
                        }
                    }
                }
            }
            else if (this._cardViewFilter == CardViewFilter.InDeck)
            {
                // InDeck view ignores the suit, faction and quality filters and lists only
                // unlocked cards present in the working deck.
                foreach (var card in this._unlockedCards.Keys)
                {
                    if (this._deckToEdit.Cards.Contains(card))
                    {
                        this._filterdCards.Add(card);
                    }
                }
            }
            int cardCount = this._filterdCards.Count;
            // Spawns the instruction card on first use while it is not dismissed, before the card
            // widgets are filled.
            AddInstructionCard();
            for (var i = 0; i < cardCount; i++)
            {
                BuildCardWidget(i);
            }
            // Pool entries beyond the new list are hidden rather than destroyed, so later
            // refreshes can reuse them.
            for (int i = cardCount; i < this._cardQuantityWidgets.Count; i++)
            {
                _cardQuantityWidgets[i].GameObject.SetActive(false);
            }
            LoadForDrags();
            // With the instruction card taking one slot, the cards, the instruction card and the
            // fillers make whole rows of four. For example, 5 cards give 3 - 1 = 2 fillers for 8
            // slots, 3 cards give 0 fillers, and 4 cards give 3 fillers.
            int forDragCount = 3 - cardCount % 4;
            for (int i = 0; i < forDragCount; i++)
            {
                _forDrags[i].gameObject.SetActive(true);
            }
            for (int i = forDragCount; i < _forDrags.Length; i++)
            {
                _forDrags[i].gameObject.SetActive(false);
            }
            this._grid.Reposition();
            // Select-all for suits is disabled in InDeck view, where suit filters have no effect.
            this._selectAllSuitToggle.GetComponent<UIButton>().isEnabled = this._cardViewFilter == CardViewFilter.InDeck ? false : true;
            this._front.SetActive(this._cardViewFilter == CardViewFilter.InDeck);
            this.GetCardFactions();
            AfterSelectOrRemoveCard();
            // Forces the panel to update, then zeroes the clip offset and the panel's local Y so
            // the list starts at the top.
            this._grid.GetComponentInParent<UIPanel>().Update();
            this._grid.GetComponentInParent<UIPanel>().clipOffset = new Vector2(0, 0);
            var pos = _scrollViewPanel.transform.localPosition;
            pos.y = 0;
            _scrollViewPanel.transform.localPosition = pos;
            int whole = this._filterdCards.Count;
            if (!IW_GameGlobal.CurrentProfile.Slot.InstructionCardDismissed)
            {
                whole++;
            }
            int height = this._cardQuantityWidgetPrefab.GetComponent<UIWidget>().height;
            int lines = whole / this._grid.maxPerLine + ((whole % this._grid.maxPerLine == 0) ? 0 : 1);
            // Puts the grid back at its anchored position.
            Vector3 pos1 = this._grid.GetComponent<UIAnchor>().MyUpdate();
            this._grid.transform.position = pos1;
        }

        /// <summary>
        /// Hides every faction sprite, then shows one per faction used, in the order the deck
        /// returns them, and repositions the table so the icons close up.
        /// </summary>
        private void GetCardFactions()
        {
            List<CardFaction> cardFactions = this.AfterSelectOrRemoveCard();

            for (int i = 0; i < _factionSprites.Length; i++)
            {
                this._factionSprites[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < cardFactions.Count; i++)
            {
                this._factionSprites[i].spriteName = IW_CardType.GetFactionSpriteName(cardFactions[i]);
                this._factionSprites[i].gameObject.SetActive(true);
            }
            this._table.Reposition();
        }

        /// <summary>
        /// Stores the dismissal in the profile before refreshing, because RefreshCardList reads
        /// that flag to hide the card and count the rows.
        /// </summary>
        private void Action_DismissInstructionCard()
        {
            Sounds.UI.Click.All.PlayRandom();
            IW_GameGlobal.CurrentProfile.Slot.InstructionCardDismissed = true;
            IW_GameGlobal.CurrentProfile.Save();
            this.RefreshCardList();
        }

        /// <summary>
        /// A valid deck is saved at once. Otherwise a dialog explains the problem and still offers
        /// to save. For example, with 27 cards and a required size of 30, the body reports 3
        /// missing.
        /// </summary>
        private void Action_SaveChangesClicked()
        {
            var validationStatus = _deckToEdit.Validate(SteamID.CurrentPlayer);
            if (validationStatus == DeckValidationStatus.Valid)
            {
                Action_SaveAndExit();
            }
            else
            {
                var header = "套牌无效！";
                // [000000] and [-] are NGUI colour tags that draw the body text in black.
                var body = "[000000]";
                int cardCount = _deckToEdit.GetCardCount;
                switch (validationStatus)
                {
                    case DeckValidationStatus.TooFewCards:
                        body += string.Format("卡牌缺少 {0} 张卡牌。", IW_GameConstants.RequiredDeckSize - cardCount);
                        break;
                    case DeckValidationStatus.TooManyCards:
                        body += string.Format("卡牌超出 {0} 张卡牌。", cardCount - IW_GameConstants.RequiredDeckSize);
                        break;
                    case DeckValidationStatus.TooManyFactions:
                        body += string.Format("国家数量至多是 {0} 个。", IW_GameConstants.MaximumFactionsInDeck);
                        break;
                }
                body += "你可以保存该套牌，但是无法使用直到将问题解决为止。[-]";
                var dialog = IW_Creator.Instance().Dialog;
                dialog.Show(
                    header,
                    body,
                    IroncladWar_Dialog.ButtonType.YesNo,
                    false,
                    delegate
                    {
                        // The confirm button saves the invalid deck as it is. The other button
                        // only closes the dialog and editing continues.
                        Action_SaveAndExit();
                    },
                    "保存并退出", "继续编辑");
            }
        }

        /// <summary>
        /// Hands the working copy to the Init callback, moves the save button back out of the guide
        /// overlay, hides the highlight frame and clears the guide. It then stores the current
        /// guide step in the profile slot, saves, and exits with the slide-out.
        /// </summary>
        private void Action_SaveAndExit()
        {
            this._useSelectedDeck(this._deckToEdit);
            // Without this move the save button would stay under the guide overlay, and the next
            // guide step would find the overlay holding no child.
            IW_Creator.Instance().LobbyWidget.SetParentAndSetActive(this._saveDeckButton.transform.parent, this._bottomTrans); // 这边卡下一步guidewidget会没有子物体
            this.FramePivots[1].GetComponent<UISprite>().enabled = false;

            var guideWidget = IW_Creator.Instance().GuideWidget;
            guideWidget.DespawnCurrentGuide();
            guideWidget.RecoverBg();
            guideWidget.MakeBgTransparent();


            // Saving the step here lets the profile record how far the tutorial has gone.
            IW_GameGlobal.CurrentProfile.Slot.guid = guideWidget.CurrentGuide;
            IW_GameGlobal.CurrentProfile.Save();
            Exit();
            // After the slide-out, removes the SpringPanel that the scroll view can leave behind.
            TwnContent(false).OnComplete(delegate
                                             {
                                                 Destroy(_scrollView.GetComponent<SpringPanel>());
                                             });


        }

        /// <summary>
        /// No ownership check is made here. The swipe handler checks owned against in-deck counts
        /// before calling.
        /// </summary>
        private void Action_AddCardToDeck(IW_CardType card)
        {
            Sounds.UI.Click.All.PlayRandom();
            this._deckToEdit.Cards.Add(card);
            this.GetCardFactions();
        }

        /// <summary>
        /// List.Remove takes out one copy, the first match.
        /// </summary>
        private void Action_RemoveCardFromDeck(IW_CardType card)
        {
            if (this._deckToEdit.Cards.Contains(card))
            {
                Sounds.UI.Click.All.PlayRandom();
                this._deckToEdit.Cards.Remove(card);
                this.GetCardFactions();
            }
        }

        /// <summary>
        /// Divides this suit's count, capped at 20, by the largest of the four suit counts, with a
        /// floor of 1. For example, with 12 Infantry and 6 Ironclad, Ironclad gives 0.5. An empty
        /// deck gives 0. The cap applies only to the numerator, so a suit of 25 that is also the
        /// largest gives 0.8.
        /// </summary>
        private float GetPercentInMaxBar(CardSuit suit)
        {
            var numerator = Math.Min(20,
                                     this._deckToEdit.Cards.Where(c => c.Suit == suit)
                                                        .Count());
            var max = 1;
            max = Math.Max(max,
                           this._deckToEdit.Cards.Where(c => c.Suit == CardSuit.Infantry)
                                              .Count());
            max = Math.Max(max,
                           this._deckToEdit.Cards.Where(c => c.Suit == CardSuit.Ironclad)
                                              .Count());
            max = Math.Max(max,
                           this._deckToEdit.Cards.Where(c => c.Suit == CardSuit.Part)
                                              .Count());
            max = Math.Max(max,
                           this._deckToEdit.Cards.Where(c => c.Suit == CardSuit.Action)
                                              .Count());
            return numerator * 1f / max;
        }

        /// <summary>
        /// Share of all cards in the deck, with the suit count capped at 20. An empty deck returns
        /// 0 instead of dividing by zero.
        /// </summary>
        private float GetPercentInTotalBar(CardSuit suit)
        {
            var numerator = Math.Min(20,
                                     this._deckToEdit.Cards.Where(c => c.Suit == suit).Count());
            var denominator = this._deckToEdit.Cards.Count;
            if (denominator == 0)
            {
                return 0f;
            }
            return numerator * 1f / denominator;
        }

        /// <summary>
        /// Zeroes the panel's local Y and clip offset so the list shows from its first row.
        /// </summary>
        private void SetScrollViewToTop()
        {
            var pos = this._scrollViewPanel.transform.localPosition;
            pos.y = 0;
            this._scrollViewPanel.transform.localPosition = pos;
            this._scrollViewPanel.clipOffset = new Vector2(0, 0);
        }

        /// <summary>
        /// Runs the exit callback given to Init, so Init must have been called first.
        /// </summary>
        private void Exit()
        {
            this.SetScrollViewToTop();
            this._onExit();
        }

        /// <summary>
        /// Shows a card in the detail popup. It reuses the single card under the popup pivot or
        /// spawns one. A chained card only swaps the content. Otherwise the card flies from _from
        /// to the pivot and scales up, the table slides in, and a click on the card or the back
        /// button reverses both and then calls RequestContinue.
        /// </summary>
        private void Action_SelectCard(IW_CardType card, bool isChainedCard, Action RequestContinue = null)
        {
            // Ignored while the closing animation is running.
            if (_playReverseFinished)
            {
                return;
            }
            IroncladWar_DeckEditorPopup popUp = IW_Creator.Instance().CardDetailWidget;
            popUp.gameObject.SetActive(true);
            
            Transform cardTrans = null;
            var cardPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
            // With exactly one child the card already at the pivot is reused. Any other child
            // count spawns a new one from the temporary pool.
            if (popUp._cardPivot.childCount == 1)
            {
                cardTrans = popUp._cardPivot.GetChild(0);
            }
            else
            {
               cardTrans = IW_GameConstants._uiTmpPoolName.Spawn(cardPrefab,popUp._cardPivot);
            }
            IroncladWar_CardWidget cardWidget = cardTrans.GetComponent<IroncladWar_CardWidget>();
            cardWidget.Init(card, CardSize.Full);
            card.BuildExtendedInfoScene();
            // A chained card replaces the content in place, keeping the current position, the
            // handlers and the flags.
            if (isChainedCard)
            {
                return;
            }
            GameObject cardGo = cardTrans.gameObject;
            var fromPosition = this._from;
            var toPosition = Vector3.zero;
            // The start is a world position, while the tween targets local zero, which is the
            // centre of the pivot.
            cardTrans.position = fromPosition;
            LeanTween.moveLocal(cardGo, toPosition, this._duration).setEase(this._tweenType).onComplete = delegate
                                                                                                   {
                                                                                                       this._playForwardFinished = true;
                                                                                                   };

            var x1 = popUp._cardPivot.GetComponent<UIWidget>().height;
            var x2 = cardPrefab.GetComponent<UIWidget>().height; 
            // Scale factor equals the pivot height divided by the prefab height. For example, 600
            // / 300 gives 2, so the card ends at twice the prefab scale.
            var times = (float)x1 / x2;
            var fromScale = cardPrefab.localScale;
            cardTrans.localScale = fromScale;
            var toScale = fromScale * times;
            LeanTween.scale(cardGo, toScale, _duration).setEase(_tweenType);
            // Cleared after the tween starts. Its onComplete sets the flag again, which is what
            // unlocks the close click.
            this._playForwardFinished = false;
            var pos = popUp._table.transform.localPosition;
            // The table starts at _tableStartX's x and slides to x 0. That start x is kept in pos
            // for the slide back.
            pos.x = popUp._tableStartX.transform.localPosition.x;
            popUp._table.transform.localPosition = pos;
            LeanTween.moveLocalX(popUp._table.gameObject, 0f, this._duration).setEase(this._tweenType);
            UIEventListener.Get(popUp._back.gameObject).onClick =
                UIEventListener.Get(cardTrans.gameObject).onClick = delegate(GameObject a)
                                                    {
                                                        if (!this._playForwardFinished)
                                                        {
                                                            return;
                                                        }
                                                        // Set before the reverse tweens so any
                                                        // Action_SelectCard call made during the close
                                                        // returns at once.
                                                        this._playReverseFinished = true;
                                                        LeanTween.scale(cardGo, fromScale, this._duration).setEase(this._tweenType);
                                                        // Moves back in world space to the stored start
                                                        // position. On completion it hides the popup, clears
                                                        // the flag and only then calls RequestContinue.
                                                        LeanTween.move(cardGo, fromPosition, this._duration).setEase(this._tweenType).onComplete =
                                                            delegate
                                                                {
                                                                    if (!this._playReverseFinished)
                                                                    {
                                                                        return;
                                                                    }
                                                                    popUp.gameObject.SetActive(false);
                                                                    this._playReverseFinished = false;
                                                                    if (RequestContinue != null)
                                                                    {
                                                                        RequestContinue();
                                                                    }
                                                                };
                                                        LeanTween.moveLocalX(popUp._table.gameObject, pos.x, this._duration).setEase(this._tweenType);
                                                    };
            GameObject go = cardWidget._chainButton;
            // The chain button is wired only when it is active, and shows the chained card in the
            // same popup.
            if (go.activeSelf)
            {
                UIEventListener.Get(go).onClick = delegate(GameObject a)
                                                      {
                                                          Action_SelectCard(card.ChainedCard.Value, true);
                                                      };
            }
        }

        /// <summary>
        /// Public entry point. It records where the card flies from, in world space, before opening
        /// the popup.
        /// </summary>
        public void SelectCard(Transform from, IW_CardType card, Action RequestContinue = null)
        {
            this._from = from.position;
            this.Action_SelectCard(card, false, RequestContinue);
        }

        /// <summary>
        /// Activates the editor, clears the profile's new-card tags, wires every filter toggle and
        /// button with = so calling Init again replaces its handlers, copies the deck, builds the
        /// list and slides the content in. The copy must exist before RefreshCardList, which reads
        /// it.
        /// </summary>
        public void Init(IW_Deck deckToEdit, Action<IW_Deck> useSelectedDeck, Action onExit)
        {
            this.gameObject.SetActive(true);
            //如果没有设置为false,会重复生成卡牌
            IW_Creator.Instance().DeckListWidget.gameObject.SetActive(false);
            this._scrollViewPanel.Update();
            this._useSelectedDeck = useSelectedDeck;
            this._onExit = onExit;
            IW_GameGlobal.CurrentProfile.Slot.CardsTaggedAsNew.Clear();
            IW_GameGlobal.CurrentProfile.Save();
            this._unlockedCards = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo;

            UIEventListener.Get(this._selectAllQualityAndTypeToggle.gameObject).onClick = delegate(GameObject a)
                {
                    // Rebuilds the quality filter from scratch. Every toggle follows the
                    // select-all value, and all values are added in dictionary order when it is
                    // on.
                    this._qualityAndTypeList.Clear();
                    var v = this._selectAllQualityAndTypeToggle.value;
                    for (var i = 0; i < this._qualityAndTypeToggles.Length; i++)
                    {
                        this._qualityAndTypeToggles[i].value = v;
                        if (v)
                        {
                            this._qualityAndTypeList.Add(this._qualityAndTypeDictionary[i]);
                        }
                    }
                    this.RefreshCardList();
                };
            for (var i = 0; i < this._qualityAndTypeToggles.Length; i++)
            {
                var qualityAndTypeToggle = this._qualityAndTypeToggles[i];
                var qualityAndType = this._qualityAndTypeDictionary[i];
                UIEventListener.Get(qualityAndTypeToggle.gameObject).onClick = delegate(GameObject a)
                    {
                        // Sets select-all on only if every toggle is now on. Removing then
                        // re-adding this toggle's value keeps the list free of duplicates.
                        var selectAll = true;
                        for (var j = 0; j < this._qualityAndTypeToggles.Length; j++)
                        {
                            if (!this._qualityAndTypeToggles[j].value)
                            {
                                selectAll = false;
                                break;
                            }
                        }
                        this._selectAllQualityAndTypeToggle.value = selectAll;
                        this._qualityAndTypeList.Remove(qualityAndType);
                        if (qualityAndTypeToggle.value)
                        {
                            this._qualityAndTypeList.Add(qualityAndType);
                        }
                        this.RefreshCardList();
                    };
            }
            UIEventListener.Get(this._selectAllSuitToggle.gameObject).onClick = delegate(GameObject a)
                {
                    this._suitFilterList.Clear();
                    var v = this._selectAllSuitToggle.value;
                    for (var i = 0; i < this._suitToggles.Length; i++)
                    {
                        this._suitToggles[i].value = v;
                        if (v)
                        {
                            // Adds the suit whose enum value equals the toggle index. The
                            // single-suit handlers below use _suitDictionary instead.
                            this._suitFilterList.Add((CardSuit) i);
                        }
                    }
                    this.RefreshCardList();
                };
            for (var i = 0; i < this._suitToggles.Length; i++)
            {
                var suitToggle = this._suitToggles[i];
                var suit = this._suitDictionary[i];
                UIEventListener.Get(suitToggle.gameObject).onClick = delegate(GameObject a)
                    {
                        var selectAll = true;
                        for (var j = 0; j < this._suitToggles.Length; j++)
                        {
                            if (!this._suitToggles[j].value)
                            {
                                selectAll = false;
                                break;
                            }
                        }
                        this._selectAllSuitToggle.value = selectAll;
                        this._suitFilterList.Remove(suit);
                        if (suitToggle.value)
                        {
                            this._suitFilterList.Add(suit);
                        }
                        this.RefreshCardList();
                    };
            }
            UIEventListener.Get(this._selectAllFactionToggle.gameObject).onClick = delegate(GameObject a)
                {
                    this._factionFilterList.Clear();
                    var v = this._selectAllFactionToggle.value;
                    for (var i = 0; i < this._factionToggles.Length; i++)
                    {
                        this._factionToggles[i].value = v;
                        if (v)
                        {
                            this._factionFilterList.Add((CardFaction) (i + 1)); // 需要加一，不会使用0
                        }
                    }
                    this.RefreshCardList();
                };
            for (var i = 0; i < this._factionToggles.Length; i++)
            {
                var factionToggle = this._factionToggles[i];
                // The toggle shows its faction's icon only if some unlocked card has that faction.
                // Otherwise it shows the unknown sprite, but stays clickable.
                var sprite = 
                    factionToggle.transform.FindChild("ToggleSprite").GetComponent<UISprite>();
                var faction = this._factionDictionary[i];                
                if (this._unlockedCards.Keys.Any<IW_CardType>(delegate(IW_CardType card)
                {
                    return card.Faction == faction;
                })) // 存后几种其实没有出现
                {
                    sprite.spriteName = IW_CardType.GetFactionSpriteName(faction);
                }
                else
                {
                    sprite.spriteName = "Cards_Factions_Unknown";
                }
                UIEventListener.Get(factionToggle.gameObject).onClick = delegate(GameObject a)
                    {                       
                        var selectAll = true;
                        for (var j = 0; j < this._factionToggles.Length; j++)
                        {
                            if (!this._factionToggles[j].value)
                            {
                                selectAll = false;
                                break;
                            }
                        }
                        this._selectAllFactionToggle.value = selectAll;
                        // Same remove-then-add pattern as the quality toggles, so each faction
                        // appears at most once.
                        this._factionFilterList.Remove(faction);

                        if (factionToggle.value)
                        {
                            this._factionFilterList.Add(faction);
                        }
                        this.RefreshCardList();                        
                    };
            }
            for (var i = 0; i < this._viewFilterToggles.Length; i++)
            {
                var viewFilterToggle = this._viewFilterToggles[i];
                var viewFilter = this._viewFilterDictionary[i];
                UIEventListener.Get(viewFilterToggle.gameObject).onClick = delegate(GameObject a)
                    {
                        // Only the toggle being turned on changes the view mode. The list is
                        // refreshed in either case.
                        if (viewFilterToggle.value)
                        {
                            this._cardViewFilter = viewFilter;
                        }
                        this.RefreshCardList();
                    };
            }
            // A new list holds the same card entries, so edits here leave the caller's deck list
            // unchanged until it is saved.
            this._deckToEdit = new IW_Deck
                                    {
                                        Name = deckToEdit.Name,
                                        Cards = new List<IW_CardType>(deckToEdit.Cards)
                                    };
            this.RefreshCardList();
            // Discard slides the content out and exits without calling the save callback, dropping
            // the working copy's edits.
            UIEventListener.Get(this._discardChangesButton).onClick = delegate(GameObject a)
                                                                          {
                                                                              TwnContent(false).OnComplete(delegate
                                                                                                               {
                                                                                                                   Destroy(_scrollView.GetComponent<SpringPanel>());
                                                                                                                   Exit();
                                                                                                               });
                                                                          };
            UIEventListener.Get(this._saveDeckButton).onClick = delegate(GameObject a)
                                                                    {
                                                                        Action_SaveChangesClicked();
                                                                    };
            // The markers only supply positions, so they are hidden.
            _gridTwnStart.gameObject.SetActive(false);
            _gridTwnEnd.gameObject.SetActive(false);
            // Slides the content in. When that finishes in guide step 48, the guide points at the
            // instruction card's frame and the card's collider is turned off so it cannot be
            // swiped away during that step. Clicking the guide button moves the guide to the
            // prototype widget and turns the collider back on.
            TwnContent(true).OnComplete(delegate
                                            {
                                                Destroy(_scrollView.GetComponent<SpringPanel>());
                                                var guideWidget = IW_Creator.Instance().GuideWidget;
                                                switch (guideWidget.CurrentGuide)
                                                {
                                                    case IroncladWar_GuideWidget.GuideName.Guide48ClickCreateDeck:

                                                        var instructionCard = _instructionCardTrans.GetComponentInChildren<IroncladWar_InstructionCard>();
                                                        guideWidget.CreateNextGuide(instructionCard.FramePivots[0]);
                                                        guideWidget.RecoverBg();
                                                        _instructionCardTrans.GetComponent<BoxCollider>().enabled = false;
                                                        UIEventListener.Get(guideWidget.Button).onClick = delegate
                                                                                                              {
                                                                                                                  if (!guideWidget.Clickable)
                                                                                                                      return;
                                                                                                                  Destroy(guideWidget.Button.GetComponent<UIEventListener>());

                                                                                                                  guideWidget.DespawnCurrentGuide();
                                                                                                                  guideWidget.MakeBgTransparent();
                                                                                                                  LeanTween.delayedCall(guideWidget.DelayTime,
                                                                                                                      delegate()
                                                                                                                          {
                                                                                                                              guideWidget.CreateNextGuide(
                                                                                                                                  this._prototypeCardQuantityWidgetTrans);
                                                                                                                              _instructionCardTrans.GetComponent<BoxCollider>().enabled = true;
                                                                                                                              guideWidget.RecoverBg();
                                                                                                                              // The prototype widget exists only if that card was
                                                                                                                              // built into the list. Otherwise it is not lifted
                                                                                                                              // into the overlay.
                                                                                                                              if (_prototypeCardQuantityWidgetTrans != null)
                                                                                                                              {
                                                                                                                                  IW_Creator.
                                                                                                                                          Instance().
                                                                                                                                          LobbyWidget.
                                                                                                                                          SetParentAndSetActive(
                                                                                                                                                                _prototypeCardQuantityWidgetTrans,
                                                                                                                                                                guideWidget.
                                                                                                                                                                    GuideWidgetTrans);
                                                                                                                              }
                                                                                                                          });
                                                                                                              };
                                                        break;
                                                }
                                            });
        }

        /// <summary>
        /// Slides the grid and the left paper in or out. In: the paper snaps to its start, the grid
        /// snaps to the start marker, and both tween to their rest positions. Out: the grid snaps
        /// to the end marker and moves to the start marker's world position, and the paper moves
        /// back to its start x. The returned tween is the paper's, so OnComplete follows the
        /// paper's timing.
        /// </summary>
        private Tweener TwnContent(bool twnIn)
        {
            if (twnIn)
            {
                this._leftPaper.transform.localPosition = this._leftPaperStart.transform.localPosition;
            }
            // The anchored rest position is taken before the grid is moved to its starting point.
            var pos = this._grid.GetComponent<UIAnchor>().MyUpdate(); 
            _grid.transform.localPosition = twnIn ? this._gridTwnStart.transform.localPosition : 
                this._gridTwnEnd.transform.localPosition;
            this._grid.transform.DOMove(twnIn ? pos : this._gridTwnStart.transform.position,
                                        twnIn ? this._gridTwnInTime : this._gridTwnOutTime).SetEase(Ease.InOutQuad);
            return this._leftPaper.transform.DOLocalMoveX(
                                                          twnIn ? 0f :
                                                              this._leftPaperStart.transform.localPosition.x,
                                                          twnIn ? this._leftPaperTwnInTime :
                                                              this._leftPaperTwnOutTime)
                       .SetEase(Ease.InOutQuad);
        }

        /// <summary>
        /// Spawns the instruction card once, only while it is not dismissed. Its name 000 places it
        /// ahead of the card widgets when the grid orders by name. A horizontal swipe in either
        /// direction beyond SelectCardMinX dismisses it.
        /// </summary>
        public void AddInstructionCard()
        {
            if (!IW_GameGlobal.CurrentProfile.Slot.InstructionCardDismissed && this._instructionCardTrans == null)
            {
                // 添加的引导卡牌
                Transform instructionCardPrefab =
                    IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_InstructionCard);
                this._instructionCardTrans = IW_GameConstants._uiPersistPoolName.Spawn(instructionCardPrefab,
                                                                        this._grid.transform);
                this._instructionCardGo = this._instructionCardTrans.gameObject;
                this._instructionCardGo.name = "CardQuantityWidget(" + "000" + ")";
                                                                                   // 可数卡牌的宽度需要和DeckListWidget里的Card一样，不能大
                this._instructionCardTrans.MakeSizePerfect(instructionCardPrefab, this._grid,
                                                       this._scrollViewPanel.width, 4);
                this.OnDragStartAndEndBind(this._instructionCardGo);
                UIEventListener.Get(this._instructionCardGo).onDrag = delegate(GameObject a, Vector2 b)
                                                          {
                                                              if (this._dragStart)
                                                              {
                                                                  var mousePosX = Input.mousePosition.x - this._dragStartPositionX;
                                                                  var mousePosY = Input.mousePosition.y - this._dragStartPositionY;
                                                                  if (System.Math.Abs(mousePosX) > System.Math.Abs(mousePosY))
                                                                  {
                                                                      // Unlike card widgets, either direction counts here
                                                                      // because the value is absolute.
                                                                      if (System.Math.Abs(mousePosX) > this.SelectCardMinX)
                                                                      {
                                                                          this._dragStart = false;
                                                                          this.Action_DismissInstructionCard();
                                                                      }
                                                                  }
                                                                  else if (System.Math.Abs(mousePosY) > 0) // 拖放的移动
                                                                  {
                                                                      _scrollView.enabled = true;
                                                                      this._dragStart = false;
                                                                  }
                                                              }
                                                          };
            }
        }

        /// <summary>
        /// Spawns one more pooled card widget under the grid. Its name is the new pool size padded
        /// to three digits, so the first one is CardQuantityWidget(001).
        /// </summary>
        public void Add()
        {          
            Transform t = IW_GameConstants._uiPersistPoolName.Spawn(this._cardQuantityWidgetPrefab,this._grid.transform);
            t.name = "CardQuantityWidget(" + (this._cardQuantityWidgets.Count + 1).ToString("000") + ")";
            this._cardQuantityWidgets.Add(t.GetComponent<IW_CardQuantityWidget>());
        }
    }
}
