/*
 * Runs the in-game store overlay: a tabbed page with card-pack buy buttons, recharge items and a
 * list of cards the player owns too few copies of. Pack purchases go from ButtonBind through a
 * confirm dialog and a coin check (or the recharge dialog) into UnlockBoughtPack and UnlockCard.
 * Those pick random locked cards, write them to the profile, and play the flashy card reveal on
 * the unlock page. Completing a single card follows ShowCompleteCardPage, CompleteBoughtCard and
 * CompleteCard. Closing is shared: the _clickToExit flag must be set before Leave or
 * HideUnlockPage do anything, and _doNotLeave picks which of the two a finished reveal calls.
 */
namespace IroncladWar
{
    using Impeller;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Vector3 = UnityEngine.Vector3;

    public class IroncladWar_StoreWidget : MonoBehaviour
    {
        [SerializeField]
        private GameObject background;

        [SerializeField]
        private GameObject buttonReturn;

        [SerializeField]
        private GameObject _buttonBuy1;

        [SerializeField]
        private GameObject _buttonBuy2;

        [SerializeField]
        private GameObject _buttonBuy4;

        [SerializeField]
        private GameObject _buttonBuy8;

        [SerializeField]
        private GameObject _buttonBuySpecial1;

        /// <summary>
        /// Gate for Leave and HideUnlockPage: both do nothing unless this is true, and both reset
        /// it to false after acting.
        /// </summary>
        private bool _clickToExit;

        [SerializeField]
        private UITable _table;

        /// <summary>
        /// Cards picked by the latest UnlockCard call, indexed in step with its unlockedCount list
        /// and the _pivots array.
        /// </summary>
        private List<IW_CardType> unlockList = new List<IW_CardType>();

        [SerializeField]
        private GameObject _unlockPage;

        [SerializeField]
        private Transform[] _pivots;

        /// <summary>
        /// Filled by the unlock page widget as flashy cards are created, then handed back to it for
        /// the fade-in tween; cleared before every reveal.
        /// </summary>
        private Queue<IroncladWar_FlashyCardWidget> _flashyCardWidgets = new Queue<IroncladWar_FlashyCardWidget>();

        [SerializeField]
        private GameObject _store;

        [SerializeField]
        private GameObject _makeSureCompleteCard;

        [SerializeField]
        private GameObject _makeSureCompleteCardWindow;

        private bool _formDeckEdit;

        [SerializeField]
        private GameObject _plusButton;

        [SerializeField]
        private GameObject _minusButton;

        [SerializeField]
        private UILabel _max;

        [SerializeField]
        private UILabel _counterLabel;

        [SerializeField]
        private UILabel _counterLabel2;

        [SerializeField]
        public UILabel _costLabel;

        [SerializeField]
        private UILabel _cardName;

        [SerializeField]
        private GameObject _cancelButton;

        [SerializeField]
        private GameObject _sureButton;

        [SerializeField]
        private GameObject[] _functionButtons;

        [SerializeField]
        private GameObject[] _rightPages;

        [SerializeField]
        private Transform _selected;

        [SerializeField]
        private UIPanel _scrollView;

        private float _offsetX = -1f;

        [SerializeField]
        private UIGrid _grid;

        /// <summary>
        /// Per-tab actions indexed like _functionButtons, built in ShowBuyPage: index 0 refreshes
        /// the draw list and index 1 rebuilds the completion list.
        /// </summary>
        private Action[] _actions;

        /// <summary>
        /// When true, a finished reveal only hides the unlock page and keeps the store open; when
        /// false it leaves the store. Set by ShowBuyPage and UnlockCard, cleared by Leave.
        /// </summary>
        private bool _doNotLeave;

        [SerializeField]
        private float _drawCardWidth;

        [SerializeField]
        private Transform[] _drawCards;

        private float _drawCardScrollViewOffset = -1f;

        [SerializeField]
        private UIGrid _drawCardGrid;

        [SerializeField]
        private UIWidget _drawCardForDrag;

        [SerializeField]
        private Transform _topContainerGrid;

        [SerializeField]
        private Transform _topContainer;

        [SerializeField]
        private UnityEngine.GameObject _tapToContinue;

        [SerializeField]
        private UnityEngine.GameObject[] _payButtons;

        /// <summary>
        /// Callback passed to ShowBuyPage; run once when the store finishes closing or a completed
        /// card is tapped, then nulled.
        /// </summary>
        private Action _action;

        /// <summary>
        /// Callback passed to ShowCompleteCardPage; run once when the completed-card reveal is
        /// dismissed, then nulled.
        /// </summary>
        private Action _action2;

        [SerializeField]
        public UnityEngine.GameObject RechargeButton;

        [SerializeField]
        private UnityEngine.GameObject OtherRechargeButton;

        [SerializeField]
        private UnityEngine.Transform RightTwnInPos;

        [SerializeField]
        private UnityEngine.Transform RightTwnOutPos;

        public float storeTwnInTime = 0.5f;

        public LeanTweenType storeTwnInType = LeanTweenType.easeOutBack;

        public float storeTwnOutTime = 0.3f;

        public LeanTweenType storeTwnOutType = LeanTweenType.easeInBack;

        public UILabel CoinNumber;

        private bool _drawCardsResized;

        /// <summary>
        /// Quantity widget of the PrototypeChassis card, recorded by RefreshCompleteList so it can
        /// be moved elsewhere and back; nulled before that list is rebuilt from the tab action.
        /// </summary>
        private Transform _prototypeCardQuantityWidgetTrans;

        /// <summary>
        /// Card types kept out of random packs at first; GetTheRestOfCards adds them back only when
        /// too few other cards are left.
        /// </summary>
        private List<IW_CardType> exceptCards = new List<IW_CardType> { IW_CardTypes.ArmorChassis, IW_CardTypes.JetpackChassis, IW_CardTypes.TacticalAdvantage, IW_CardTypes.ArtilleryStrike, IW_CardTypes.IndustrialChassis, IW_CardTypes.CuirassiersHelmet, 
        IW_CardTypes.WoodChipper, IW_CardTypes.SkirmishChassis, IW_CardTypes.InfernoCannonForPlayer, IW_CardTypes.CavalrySaber, IW_CardTypes.Dragon, IW_CardTypes.HeavyChassis, IW_CardTypes.MkIIUpgradeKit, IW_CardTypes.MaxsTrumpet, IW_CardTypes.GatlingGun, IW_CardTypes.Mitrailleuse, IW_CardTypes.SymbolOfAuthority, IW_CardTypes.OfficersSaber, 
        IW_CardTypes.AssaultSaber, IW_CardTypes.Sabre
     };

        /// <summary>
        /// Card types that random packs never offer, even when the fallback adds exceptCards back.
        /// </summary>
        private List<IW_CardType> exceptCards2 = new List<IW_CardType> { IW_CardTypes.SecondaryFlag, IW_CardTypes.Retreat };

        public void Setup()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Copies x and y from the given world position and keeps the target's own z, so a marker
        /// can be moved across the UI without changing its depth.
        /// </summary>
        private void SetPosition(Transform target, Vector3 position)
        {
            Vector3 vector = target.position;
            vector.y = position.y;
            vector.x = position.x;
            target.position = vector;
        }

        /// <summary>
        /// Returns every card type of the given quality that the current profile has not unlocked
        /// and that is in neither exclusion list. If that leaves fewer than count, exceptCards are
        /// added back and filtered for unlocked state and quality alone. They were removed in the
        /// first pass, so nothing is duplicated. Example: count 4 with only 2 ordinary cards left
        /// gives those 2 plus any still-locked exceptCards of that quality. The backward loops keep
        /// indices valid while items are removed.
        /// </summary>
        public List<IW_CardType> GetTheRestOfCards(IW_CardType.QualityAndType qualityAndType, int count)
        {
            List<IW_CardType> lstCardType = IW_Archetypes.GetByType<IW_CardType>();
            for (int index = lstCardType.Count - 1; index >= 0; index--)
            {
                IW_CardType cardType = lstCardType[index];
                if ((IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(cardType) || ((cardType.qualityAndType != qualityAndType) || this.exceptCards.Contains(cardType))) || this.exceptCards2.Contains(cardType))
                {
                    lstCardType.Remove(cardType);
                }
            }
            // The fallback can still return fewer than count; ButtonBind checks this and disables
            // the pack button.
            if (lstCardType.Count < count)
            {
                lstCardType.AddRange(this.exceptCards);
                for (int index = lstCardType.Count - 1; index >= 0; index--)
                {
                    IW_CardType cardType2 = lstCardType[index];
                    if ((IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(cardType2)) || (cardType2.qualityAndType != qualityAndType))
                    {
                        lstCardType.Remove(cardType2);
                    }
                }
            }
            return lstCardType;
        }

        /// <summary>
        /// Opens the confirm dialog for buying copies of one card. The counter starts at max and
        /// the plus and minus handlers keep it within 1..max. The cost label is recomputed as
        /// unitCost times the counter on each change, e.g. unitCost 30 with counter 3 shows 90. The
        /// sure handler reads the price back from that label.
        /// </summary>
        public void ShowCompleteCardPage(int unitCost, IW_CardType card, int max, Action action2, bool fromDeckEdit = false)
        {
            this._action2 = action2;
            Impeller.Utility.ShowDialog(this._makeSureCompleteCardWindow);
            this._makeSureCompleteCard.SetActive(true);
            this.gameObject.SetActive(true);
            this._max.text = max.ToString();
            this._counterLabel.text = this._counterLabel2.text = max.ToString();
            this._cardName.text = card.Name;
            // The counter label is the only store of the chosen amount; each click parses it,
            // adjusts it and writes both counter labels.
            UIEventListener.Get(this._plusButton).onClick = delegate(GameObject _)
            {
                Sounds.UI.Click.All.PlayRandom();
                int num = int.Parse(this._counterLabel.text);
                if (num < max)
                {
                    num++;
                    this._counterLabel.text = this._counterLabel2.text = num.ToString();
                    this._costLabel.text = (unitCost * num).ToString();
                }
            };
            UIEventListener.Get(this._minusButton).onClick = delegate(GameObject _)
            {
                Sounds.UI.Click.All.PlayRandom();
                int num = int.Parse(this._counterLabel.text);
                if (num > 1)
                {
                    num--;
                    this._counterLabel.text = this._counterLabel2.text = num.ToString();
                    this._costLabel.text = (unitCost * num).ToString();
                }
            };
            UIEventListener.Get(this._cancelButton).onClick = delegate(GameObject _)
            {
                Sounds.UI.Click.All.PlayRandom();
                // The close logic runs only after the dialog's hide tween completes, and
                // _clickToExit is set first so HideUnlockPage or Leave will act.
                Impeller.Utility.HideDialog(this._makeSureCompleteCardWindow).onComplete = delegate
                {
                    this._clickToExit = true;
                    if (this._doNotLeave)
                    {
                        this.HideUnlockPage();
                    }
                    else
                    {
                        this.Leave(true);
                    }
                };
            };
            UIEventListener.Get(this._sureButton).onClick = delegate(GameObject _)
            {
                // Removes the unlock page tap handler so a tap cannot hide the page while the
                // purchase and reveal are still running.
                UIEventListener.Get(this._unlockPage).onClick = null;
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                Sounds.UI.Click.All.PlayRandom();
                int num = int.Parse(this._costLabel.text);
                // If coins are short, the recharge dialog is shown with the amount and completes
                // the card through its callback; otherwise the cost is deducted here before
                // completing.
                if (num > IW_Creator.Instance().GlobalConfig.GetCoin())
                {
                    IW_Creator.Instance().RechargeDialog.Init(num, delegate
                    {
                        this.CompleteBoughtCard(card);
                    });
                }
                else
                {
                    IW_Creator.Instance().GlobalConfig.AddCoin(-int.Parse(this._costLabel.text));
                    this.CompleteBoughtCard(card);
                }
            };
        }

        /// <summary>
        /// Unlocks count copies of one card and reveals them as flashy cards stacked under the
        /// first pivot. Each card's Init callback leaves or hides the store, runs _action once, and
        /// rebuilds the completion list only when count equals the max shown in the dialog. The
        /// profile is saved and tap-to-continue enabled only after the fade-in tween ends.
        /// </summary>
        public void CompleteCard(IW_CardType card, int count)
        {
            this._unlockPage.SetActive(true);
            this._makeSureCompleteCard.SetActive(false);
            UnityEngine.Vector3 localPosition = this._table.transform.localPosition;
            localPosition.y = 200f;
            this._table.transform.localPosition = localPosition;
            // Clears the previous reveal: empties the queue and returns every pivot's children to
            // the temporary UI pool.
            this._flashyCardWidgets.Clear();
            for (int i = 0; i < this._pivots.Length; i++)
            {
                Impeller.Utility.DespawnChildren(IW_GameConstants._uiTmpPoolName, this._pivots[i]);
            }
            IW_GameGlobal.CurrentProfile.Slot.UnlockCards(new IW_CardAndNum[] { new IW_CardAndNum(card, count) });
            IroncladWar_UnlockPageWidget unlockPageWidget = IW_Creator.Instance().LobbyWidget.CardUnlockWidget.UnlockPageWidget;
            // Both values are passed by reference and advanced by CreateFlashyCard, so all copies
            // share one running layout across the loop.
            float offsetX = 0f;
            int realTablePivotIndex = 0;
            for (int k = 0; k < count; k++)
            {
                IroncladWar_FlashyCardWidget widget = unlockPageWidget.CreateFlashyCard(this._pivots[0], ref offsetX, ref realTablePivotIndex, this._flashyCardWidgets);
                widget.Init(card, delegate
                {
                    if (this._doNotLeave)
                    {
                        this.HideUnlockPage();
                    }
                    else
                    {
                        this.Leave(true);
                    }
                    if (this._action != null)
                    {
                        this._action();
                        this._action=null;
                    }
                    if (count == int.Parse(this._max.text))
                    {
                        this.RefreshCompleteList();
                    }
                }, realTablePivotIndex);
                // Widgets start hidden; the tween below fades them in through the shared queue.
                widget.gameObject.SetActive(false);
            }
            unlockPageWidget.FlashyCardWidgetsTweenAlphaFun(this._flashyCardWidgets, this._table, delegate
            {
                IW_GameGlobal.CurrentProfile.Save();
                this._tapToContinue.SetActive(true);
                this._clickToExit = true;
                // A tap on the unlock page then closes it once: the handler removes itself, runs
                // _action2 once and refreshes the completion list.
                UIEventListener.Get(this._unlockPage).onClick = delegate (GameObject _)
                {
                    UIEventListener.Get(this._unlockPage).onClick = null;
                    if (this._doNotLeave)
                    {
                        this.HideUnlockPage();
                    }
                    else
                    {
                        this.Leave(false);
                    }
                    if (this._action2 != null)
                    {
                        this._action2();
                        this._action2 = null;
                    }
                    this.RefreshCompleteList();
                };
            });
        }

        /// <summary>
        /// Unlocks one group of cards per pack and plays their reveal. Without recommendCards it
        /// picks count distinct random cards from GetTheRestOfCards. With recommendCards it uses
        /// that list in order. In both cases it writes unlockedCount[i] copies of card i to the
        /// profile. Single-counter cards are forced to 1 copy by overwriting the caller's list
        /// entry. The profile is saved before the reveal tween starts.
        /// </summary>
        public void UnlockCard(int count, IW_CardType.QualityAndType qualityAndType, List<int> unlockedCount, List<IW_CardType> recommendCards = null, Action action = null)
        {
            this._unlockPage.SetActive(true);
            this._tapToContinue.SetActive(false);
            // Keeps the store open after the reveal: card callbacks go through HideUnlockPage, not
            // Leave.
            this._doNotLeave = true;
            UnityEngine.Vector3 localPosition = this._table.transform.localPosition;
            UnityEngine.Vector3 tapPosition = this._tapToContinue.transform.localPosition;
            // More than four packs use a higher table position and a lower tap-to-continue label
            // than smaller reveals.
            if (count > 4)
            {
                localPosition.y = 380f;
                tapPosition.y = -345f;
            }
            else
            {
                localPosition.y = 200f;
                tapPosition.y = -260f;
            }
            this._table.transform.localPosition = localPosition;
            this._tapToContinue.transform.localPosition = tapPosition;
            this._flashyCardWidgets.Clear();
            for (int i = 0; i < this._pivots.Length; i++)
            {
                Impeller.Utility.DespawnChildren(IW_GameConstants._uiTmpPoolName, this._pivots[i]);
            }
            if (recommendCards == null)
            {
                List<IW_CardType> list = this.GetTheRestOfCards(qualityAndType, count);
                this.unlockList.Clear();
                for (int m = 0; m < count; m++)
                {
                    // UnityEngine.Random.Range with ints excludes the upper bound, so any index in
                    // the list can be picked; the chosen card is then removed so one call never
                    // repeats a card.
                    IW_CardType item = list[UnityEngine.Random.Range(0, list.Count)];
                    if (item.ShowSingleCardCounter)
                    {
                        unlockedCount[m] = 1;
                    }
                    this.unlockList.Add(item);
                    list.Remove(item);
                    IW_GameGlobal.CurrentProfile.Slot.UnlockCards(new IW_CardAndNum[] { new IW_CardAndNum(item, unlockedCount[m]) });
                }
            }
            else
            {
                this.unlockList.Clear();
                for (int recommendIndex = 0; recommendIndex < recommendCards.Count; recommendIndex++)
                {
                    IW_CardType item = recommendCards[recommendIndex];
                    this.unlockList.Add(item);
                    IW_GameGlobal.CurrentProfile.Slot.UnlockCards(new IW_CardAndNum[] { new IW_CardAndNum(item, unlockedCount[recommendIndex]) });
                }
            }
            IroncladWar_UnlockPageWidget unlockPageWidget = IW_Creator.Instance().LobbyWidget.CardUnlockWidget.UnlockPageWidget;
            // Pack k is laid out under pivot k with its own fresh offset and pivot index, and gets
            // unlockedCount[k] copies of unlockList[k].
            for (int k = 0; k < count; k++)
            {
                float offsetX = 0f;
                int realTablePivotIndex = 0;
                for (int n = 0; n < unlockedCount[k]; n++)
                {
                    IroncladWar_FlashyCardWidget widget = unlockPageWidget.CreateFlashyCard(this._pivots[k], ref offsetX, ref realTablePivotIndex, this._flashyCardWidgets);
                    widget.Init(this.unlockList[k], delegate
                    {
                        // For recommended cards, finishing a card invokes whatever tap handler the
                        // unlock page has at that moment; the catch swallows the exception thrown
                        // when none is bound yet.
                        if (recommendCards != null)
                        {
                            try
                            {
                                UIEventListener.Get(this._unlockPage).onClick(null);
                            }
                            catch (Exception) 
                            { 
                            }
                        }
                        else
                        {
                            this.HideUnlockPage();
                        }
                    }, realTablePivotIndex);
                    widget.gameObject.SetActive(false);
                }
            }
            IW_GameGlobal.CurrentProfile.Save();
            // The deck editor's card list is rebuilt right away if it is open, since the unlocks
            // are already in the profile.
            if (IW_Creator.Instance().DeckEditWidget.gameObject.activeSelf)
            {
                IW_Creator.Instance().DeckEditWidget.RefreshCardList();
            }
            unlockPageWidget.FlashyCardWidgetsTweenAlphaFun(this._flashyCardWidgets, this._table, delegate
            {
                this._tapToContinue.SetActive(true);
                this._clickToExit = true;
                if (recommendCards != null)
                {
                    // Only the recommended flow gets its own dismiss handler: it hides the page
                    // and the widget, runs the caller's action and then unbinds itself.
                    UIEventListener.Get(this._unlockPage).onClick = delegate (GameObject _) 
                    {
                        this._unlockPage.SetActive(false);
                        this.gameObject.SetActive(false);
                        if (action != null)
                        {
                            action();
                        }
                        UIEventListener.Get(this._unlockPage).onClick = null;
                    };
                }
            });
        }

        /// <summary>
        /// Reports the purchase to Umeng analytics under "buy" or, for champion packs, "buyS",
        /// followed by the pack count, e.g. two classical packs give "buy2". Then it unlocks count
        /// packs of four copies each and refreshes the coin display.
        /// </summary>
        private void UnlockBoughtPack(int count, IW_CardType.QualityAndType qualityAndType, int cost)
        {
            string eventName = "buy";
            if (qualityAndType == IW_CardType.QualityAndType.Champion)
            {
                eventName = "buyS";
            }
            eventName = eventName + count.ToString();
            Umeng.GA.Use(eventName, 1, cost);
            List<int> unlockedCount = new List<int>();
            for (int i = 0; i < count; i++)
            {
                unlockedCount.Add(4);
            }
            this.UnlockCard(count, qualityAndType, unlockedCount, null, null);
            Impeller.Utility.SetCoinText();
        }

        private void CompleteBoughtCard(IW_CardType card)
        {
            Impeller.Utility.HideDialog(this._makeSureCompleteCardWindow).onComplete = delegate
            {
                LeanTween.delayedCall(0.3f, new Action(() =>
                {
                    this._tapToContinue.SetActive(false);
                    this.CompleteCard(card, int.Parse(this._counterLabel.text));
                    Impeller.Utility.SetCoinText();
                }));
            };
        }

        /// <summary>
        /// Binds one pack button. If fewer than count eligible cards remain, the sibling "Disable"
        /// overlay under the button's grandparent is shown and no click handler is set. Otherwise a
        /// click reads the price from the button's label and asks for confirmation. After a 0.1
        /// second delay it either deducts coins or opens the recharge dialog, then unlocks the
        /// packs.
        /// </summary>
        private void ButtonBind(GameObject button, int count, IW_CardType.QualityAndType qualityAndType)
        {
            IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
            UnityEngine.Transform disable = button.transform.parent.parent.Find("Disable");
            if (this.GetTheRestOfCards(qualityAndType, count).Count < count)
            {
                disable.gameObject.SetActive(true);
                return;
            }
            disable.gameObject.SetActive(false);
            UIEventListener.Get(button).onClick = delegate
            {
                Sounds.UI.Click.All.PlayRandom();
                int cost = int.Parse(button.transform.GetComponentInChildren<UILabel>().text);
                string costText = "[004900]" + cost + "金币[-]";
                // The pack's quality color from the config is written as an NGUI hex color tag;
                // each channel is scaled to 0..255 and printed as two hex digits, e.g. r = 1.0
                // becomes "ff".
                UnityEngine.Color color = (qualityAndType != IW_CardType.QualityAndType.Champion) ? IW_Creator.Instance().GlobalConfig.ClassicalCardColor : IW_Creator.Instance().GlobalConfig.ChampionCardColor;
                string red = ((int)(color.r * 255f)).ToString("x2");
                string green = ((int)(color.g * 255f)).ToString("x2");
                string blue = ((int)(color.b * 255f)).ToString("x2");
                string colorTag = "[" + red + green + blue + "]";
                string packText = colorTag + count + "套" + ((qualityAndType != IW_CardType.QualityAndType.Champion) ? "经典" : "冠军") + "卡牌包[-]";
                string content = "[000000]确定花费 [-]" + costText + "[000000] 购买 [-]" + packText + "[000000] 吗？[-]";
                IW_Creator.Instance().Dialog.Show("购买卡牌包", content, IroncladWar_Dialog.ButtonType.YesNo, false, delegate
                {
                    LeanTween.delayedCall(0.1f, new Action(() =>
                    {
                        if (cost > IW_Creator.Instance().GlobalConfig.GetCoin())
                        {
                            IW_Creator.Instance().RechargeDialog.Init(cost, delegate
                            {
                                this.UnlockBoughtPack(count, qualityAndType, cost);
                            });
                        }
                        else
                        {
                            IW_Creator.Instance().GlobalConfig.AddCoin(-cost);
                            this.UnlockBoughtPack(count, qualityAndType, cost);
                        }
                    }));
                }, "好的", "再想想", null, 30, 0);
                if (button == this._buttonBuy1)
                {
                    IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;
                }
            };
            // The champion button's grandparent also opens the champion card introduction when
            // clicked.
            if (button == this._buttonBuySpecial1)
            {
                UIEventListener.Get(button.transform.parent.parent.gameObject).onClick = delegate
                {
                    IW_Creator.Instance().ChampionCardIntroduce.Init();
                };
            }
        }

        /// <summary>
        /// Only acts when _clickToExit is set; buy buttons are rebound first because the unlocks
        /// just made may leave too few cards for some packs.
        /// </summary>
        private void HideUnlockPage()
        {
            if (this._clickToExit)
            {
                this.BindAllBuyButton();
                this._unlockPage.SetActive(false);
                this._makeSureCompleteCard.SetActive(false);
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                this._clickToExit = false;
            }
        }

        /// <summary>
        /// Button order and counts fixed here: classical packs of 1, 2, 4 and 8, plus one champion
        /// pack.
        /// </summary>
        private void BindAllBuyButton()
        {
            this.ButtonBind(this._buttonBuy1, 1, IW_CardType.QualityAndType.Classical);
            this.ButtonBind(this._buttonBuy2, 2, IW_CardType.QualityAndType.Classical);
            this.ButtonBind(this._buttonBuy4, 4, IW_CardType.QualityAndType.Classical);
            this.ButtonBind(this._buttonBuy8, 8, IW_CardType.QualityAndType.Classical);
            this.ButtonBind(this._buttonBuySpecial1, 1, IW_CardType.QualityAndType.Champion);
        }

        private void RefreshDrawCardList()
        {
        }

        /// <summary>
        /// Guide step that enables the sprite on the third child of the second tab's parent,
        /// redraws the guide background, and moves that tab's parent under the guide widget's
        /// transform.
        /// </summary>
        private void CreateGuide41ClickCompleteTab()
        {
            IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
            IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;
            guideWidget.RecoverBg();
            this._functionButtons[1].transform.parent.GetChild(2).GetComponent<UISprite>().enabled = true;
            guideWidget.RedrawBg(null);
            lobbyWidget.SetParentAndSetActive(this._functionButtons[1].transform.parent, guideWidget.GuideWidgetTrans);
        }

        /// <summary>
        /// Removes the current guide step and makes the background transparent, then after the
        /// guide's DelayTime creates the next step and restores the background.
        /// </summary>
        public void DespawnCreateGuide42DescCardOwnAndCreateGuide43ClickCompleteButton()
        {
            IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
            guideWidget.DespawnCurrentGuide();
            guideWidget.MakeBgTransparent();
            LeanTween.delayedCall(guideWidget.DelayTime, new Action(() =>
            {
                guideWidget.CreateNextGuide(null);
                guideWidget.RecoverBg();
            }));
        }

        /// <summary>
        /// With no parent given, returns the recorded prototype chassis widget to the completion
        /// grid. If RefreshCompleteList has not recorded one since the tab action cleared it, the
        /// field is null.
        /// </summary>
        public void SetPrototypeCardQuantityWidgetTransParent(Transform parent = null)
        {
            if (parent == null)
            {
                parent = this._grid.transform;
            }
            IW_Creator.Instance().LobbyWidget.SetParentAndSetActive(this._prototypeCardQuantityWidgetTrans, parent);
        }

        /// <summary>
        /// Hides every right page and resets every tab label to the default color, then highlights
        /// the chosen tab. It moves the _selected marker onto it, runs its entry in _actions if
        /// there is one, and shows its page. _rightPages must have at least as many entries as
        /// _functionButtons.
        /// </summary>
        private void FunctionButtonClick(int index)
        {
            GameObject selectedButton = this._functionButtons[index];
            for (int i = 0; i < this._functionButtons.Length; i++)
            {
                GameObject page = this._rightPages[i];
                page.SetActive(false);
                Transform transform = this._functionButtons[i].transform;
                UILabel label = transform.parent.GetComponentInChildren<UILabel>();
                if (label != null)
                {
                    label.color = IW_Creator.Instance().GlobalConfig.PaperBlack;
                }
            }
            GameObject selectedPage = this._rightPages[index];
            Transform selectedTrans = selectedButton.transform;
            UILabel selectedLabel = selectedTrans.parent.GetComponentInChildren<UILabel>();
            if (selectedLabel != null)
            {
                selectedLabel.color = IW_Creator.Instance().GlobalConfig.PaperInverseColor;
            }
            Vector3 position = selectedTrans.position;
            this.SetPosition(this._selected, position);
            if ((this._actions.Length > index) && (this._actions[index] != null))
            {
                this._actions[index]();
            }
            selectedPage.SetActive(true);
        }

        /// <summary>
        /// Each pay button adds its parent ChargeItem's _coin plus _extra to the balance and shows
        /// a thank-you dialog. Confirming it can switch to pageIndex and rebind the buttons with
        /// defaults. When fromDeckEdit is set, it also runs the return button's handler.
        /// </summary>
        private void BindPayButton(int pageIndex = -1, bool fromDeckEdit = false)
        {
            for (int i = 0; i < this._payButtons.Length; i++)
            {
                GameObject button = this._payButtons[i];
                UIEventListener.Get(button).onClick = delegate
                {
                    ChargeItem item = button.GetComponentInParent<ChargeItem>();
                    IW_Creator.Instance().GlobalConfig.AddCoin(item._coin + item._extra);
                    Impeller.Utility.SetCoinText();
                    IW_Creator.Instance().Dialog.Show("购买成功", "[008900]感谢您的支持！[-]", IroncladWar_Dialog.ButtonType.Yes, false, delegate
                    {
                        if (pageIndex > -1)
                        {
                            this.FunctionButtonClick(pageIndex);
                            this.BindPayButton(-1, false);
                        }
                        if (fromDeckEdit)
                        {
                            UIEventListener.Get(this.buttonReturn).onClick(null);
                        }
                    }, "好的", string.Empty, delegate
                    {
                    }, 0x26, 6);
                };
            }
        }

        /// <summary>
        /// Opens the store on the given tab. The store is scaled up from a near-zero size with the
        /// configured ease, and the tab is selected again when the tween ends. The return button
        /// sets _clickToExit before calling Leave, because Leave does nothing without it.
        /// showOtherRechargeButton copies the main recharge button's handler and slides the second
        /// button out from RightTwnInPos to RightTwnOutPos after 0.1 seconds. The return button
        /// slides it back.
        /// </summary>
        public void ShowBuyPage(int pageIndex, Action action = null, bool showBackground = false, bool showOtherRechargeButton = false)
        {
            this.background.SetActive(showBackground);
            this._action = action;
            this._store.transform.localScale = UnityEngine.Vector3.one;
            this._store.SetActive(true);
            this.gameObject.SetActive(true);
            this._doNotLeave = true;
            // The second action clears the recorded prototype widget before rebuilding, since the
            // rebuild despawns the old one.
            this._actions = new Action[] { 
                        new Action(() => this.RefreshDrawCardList()), 
                        new Action(() => {
                        this._prototypeCardQuantityWidgetTrans = null;
                        this.RefreshCompleteList();
                        }) 
                    };
            for (int i = 0; i < this._functionButtons.Length; i++)
            {
                GameObject button = this._functionButtons[i];
                // Copies the loop counter so each handler keeps its own tab index instead of the
                // last value of i.
                int index = i;
                UIEventListener.Get(button).onClick = delegate
                {
                    Sounds.UI.Click.All.PlayRandom();
                    this.FunctionButtonClick(index);
                };
            }
            this.FunctionButtonClick(pageIndex);
            
            UIEventListener.Get(this.buttonReturn).onClick = delegate
            {
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;
                Sounds.UI.Click.All.PlayRandom();

                if (showOtherRechargeButton)
                {
                    LeanTween.moveLocalX(OtherRechargeButton, RightTwnInPos.localPosition.x, storeTwnOutTime);
                }
                this._clickToExit = true;
                this.Leave(true);
            };
            UIEventListener.Get(this._unlockPage).onClick = delegate
            {
                this.HideUnlockPage();
            };
            // Rebinding on every open updates each pack's disabled state against the current
            // unlocks.
            this.BindAllBuyButton();
            this.BindPayButton(-1, false);
            this._store.transform.localScale = IW_GameConstants._minVec3;
            LeanTween.scale(this._store, Vector3.one, storeTwnInTime).setEase(storeTwnInType).onComplete = delegate ()
            {
                this.FunctionButtonClick(pageIndex);
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
            };
            if (showOtherRechargeButton)
            {
                UIEventListener.Get(OtherRechargeButton).onClick = UIEventListener.Get(RechargeButton).onClick;
                LeanTween.delayedCall(0.1f, new Action(() =>
                {
                    Vector3 pos = OtherRechargeButton.transform.localPosition;
                    pos.x = RightTwnInPos.localPosition.x;
                    OtherRechargeButton.transform.localPosition = pos;
                    LeanTween.moveLocalX(OtherRechargeButton, RightTwnOutPos.localPosition.x, storeTwnInTime);
                }));
            }
        }

        /// <summary>
        /// Leaves only when _clickToExit is set; clears both flags, then scales the store to zero.
        /// On completion it restores full scale for the next opening, deactivates the store and
        /// this widget, and runs _action once.
        /// </summary>
        public void Leave(bool toggleSomeLobbyIcons = true)
        {
            if (this._clickToExit)
            {
                this._unlockPage.SetActive(false);
                this._makeSureCompleteCard.SetActive(false);
                this._clickToExit = false;
                this._doNotLeave = false;
                LeanTween.scale(this._store, Vector3.zero, storeTwnOutTime).setEase(storeTwnOutType).onComplete = delegate ()
                {
                    this._store.transform.localScale = UnityEngine.Vector3.one;
                    this._store.SetActive(false);
                    this.gameObject.SetActive(false);
                    if (this._action != null)
                    {
                        this._action();
                        this._action=null;
                    }
                    IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                    IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;
                };
            }
        }

        /// <summary>
        /// Rebuilds the completion tab's grid with one quantity widget per unlocked card owned in
        /// fewer than its full count: 1 for single-counter cards, 4 for others. For example, a
        /// normal card with 2 copies is listed and one with 4 is not. Children are despawned from
        /// the last index down so removals do not shift the ones still to visit.
        /// </summary>
        private void RefreshCompleteList()
        {
            for (int i = this._grid.transform.childCount - 1; i >= 0; i--)
            {
                Impeller.Utility.Despawn(IW_GameConstants._uiPersistPoolName, this._grid.transform.GetChild(i));
            }
            Dictionary<IW_CardType, int> dictionary = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo;
            // The query is lazy, so each Count() below enumerates the dictionary again; the
            // profile is not changed in between, so the results match.
            var enumerable = dictionary.Where(unlock => (unlock.Key.ShowSingleCardCounter && (Impeller.Utility.Get<IW_CardType, int>(dictionary, unlock.Key).Or(0) < 1)) || (!unlock.Key.ShowSingleCardCounter && (Impeller.Utility.Get<IW_CardType, int>(dictionary, unlock.Key).Or(0) < 4)));
            float scale = 0f;
            Transform cardToCompletePrototype = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_CardToComplete);
            Transform cardPrototype = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
            foreach (var pair in enumerable)
            {
                int unlockedNum = pair.Value;
                IW_CardType card = pair.Key;
                int tablePivotIndex = 0;
                Transform cardQuantityWidgetTrans = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName, cardToCompletePrototype, this._grid.transform);
                // Each widget is sized to fit the completion page's panel width with 5 passed as
                // the per-row figure; the returned scale is reused for the filler widgets.
                scale = Impeller.Utility.MakeSizePerfect(cardQuantityWidgetTrans, cardToCompletePrototype, this._grid, this._rightPages[1].GetComponent<UIPanel>().width, 5);
                IW_CardQuantityWidget cardQuantityWidget = cardQuantityWidgetTrans.GetComponent<IW_CardQuantityWidget>();
                cardQuantityWidget.Init(tablePivotIndex, unlockedNum, card.ShowSingleCardCounter, card, true, false, false);
                Transform cardTrans = Impeller.Utility.Spawn(IW_GameConstants._uiTmpPoolName, cardPrototype, cardQuantityWidget._cardPivot);
                IroncladWar_CardWidget cardWidget = cardTrans.GetComponent<IroncladWar_CardWidget>();
                cardWidget.Init(card, CardSize.Full, 0);
                if (card == IW_CardTypes.PrototypeChassis)
                {
                    this._prototypeCardQuantityWidgetTrans = cardQuantityWidgetTrans;
                }
                UIEventListener.Get(cardQuantityWidget.gameObject).onClick = delegate
                {
                    // A click selects the card in the deck editor only while the widget is still
                    // in the grid, not after it has been moved elsewhere.
                    if (cardQuantityWidgetTrans.parent == this._grid.transform)
                    {
                        IW_Creator.Instance().DeckEditWidget.SelectCard(cardQuantityWidget._cardPivot, card, null);
                    }
                };
            }
            // Fewer than five entries are padded with drag-only filler widgets of the same size up
            // to five. For example, 3 cards add 2 fillers and an empty list adds 5.
            if (enumerable.Count() < 5)
            {
                for (int j = 0; j < 5 - (enumerable.Count() % 5); j++)
                {
                    Transform prototype = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<UnityEngine.Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_ForDrag);
                    Transform trans = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName, prototype, this._grid.transform);
                    UIWidget forDragWidget = trans.GetComponent<UIWidget>();
                    UIWidget cardToCompleteWidget = cardToCompletePrototype.GetComponent<UIWidget>();
                    forDragWidget.width = cardToCompleteWidget.width;
                    forDragWidget.height = cardToCompleteWidget.height;
                    trans.localScale *= scale;
                }
            }
            // After repositioning, the panel and anchor are updated at once and the grid's y is
            // reset to 0, so the list starts at its top.
            this._grid.Reposition();
            this._grid.GetComponentInParent<UIPanel>().Update();
            this._grid.GetComponent<UIAnchor>().Update();
            UnityEngine.Vector3 localPosition = this._grid.transform.localPosition;
            localPosition.y = 0f;
            this._grid.transform.localPosition = localPosition;
        }

        /// <summary>
        /// Moves the completion dialog window under the given parent, or back under its own page
        /// when none is given. The sprite on the sure button's second child is shown only for an
        /// external parent. Turning the button off and on makes Unity run its disable and enable
        /// callbacks again after the move.
        /// </summary>
        public void SetButtonSureParent(Transform parent = null)
        {
            UISprite component = this._sureButton.transform.GetChild(1).GetComponent<UISprite>();
            if (parent == null)
            {
                component.enabled = false;
                parent = this._makeSureCompleteCard.transform;
            }
            else
            {
                component.enabled = true;
            }
            this._makeSureCompleteCardWindow.transform.parent = parent;
            this._sureButton.SetActive(false);
            this._sureButton.SetActive(true);
        }
    }
}
