/*
 * Shows a mission's recommended deck and lets the player buy its missing cards or adopt it as
 * their selected deck. Init fills the scroll grid with one quantity widget per deck entry, builds
 * a large preview of the deck and slides the content in. BuyAllButtonEnabled compares the entries
 * with the profile's unlocked counts. If cards are missing it wires the buy-all button, whose
 * purchase path runs UnlockCard, which refreshes the grid and calls BuyAllButtonEnabled again. If
 * nothing is missing it enables the use-this-deck button, which saves the deck, selects it,
 * chooses the mission and closes through the exit handler. Tutorial guide steps move the
 * use-this-deck button under the guide widget, and useThisDeckParent records its original parent
 * until it is clicked.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using System;
using Impeller;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

namespace IroncladWar
{
    /// <summary>
    /// The inspector has to assign the serialized references. Awake dereferences scrollView, grid
    /// and exitButton without null checks.
    /// </summary>
    public class RecommendDeckWidget : MonoBehaviour
    {
        [SerializeField] UIScrollView scrollView;
        /// <summary>
        /// Cached from scrollView in Awake. Init refreshes it and reads its width to size grid
        /// cells, and TwnContent resets its clip offset.
        /// </summary>
        UIPanel scrollViewPanel;
        [SerializeField] UIGrid grid;
        UIAnchor gridAnchor;
        [SerializeField] GameObject exitButton;
        [SerializeField] GameObject buyAllButton;
        [SerializeField] GameObject useThisDeck;
        [SerializeField] UILabel content;
        public IW_MissionType mission;
        [SerializeField] Transform deckPreviewPivot;
        [SerializeField] UILabel deckName;
        /// <summary>
        /// Deck that is previewed and saved by use-this-deck. Init rebuilds it on every call, and
        /// the click handler reads this field when it runs, not when it was wired.
        /// </summary>
        IW_Deck deck;
        [SerializeField] Transform leftPaper;
        [SerializeField] Transform leftPaperStart;
        [SerializeField] float leftPaperTwnInTime;
        [SerializeField] float leftPaperTwnOutTime;
        [SerializeField] Transform gridTwnStart;
        [SerializeField] Transform gridTwnEnd;
        [SerializeField] float gridTwnInTime;
        [SerializeField] float gridTwnOutTime;
        /// <summary>
        /// Non-null only while a guide step has moved useThisDeck under the guide widget. The
        /// use-this-deck click restores this parent and clears the field.
        /// </summary>
        Transform useThisDeckParent;

        void Awake()
        {
            scrollViewPanel = scrollView.GetComponent<UIPanel>();
            gridAnchor = grid.GetComponent<UIAnchor>();

            // Besides user clicks, the use-this-deck handler invokes this delegate directly with a
            // null argument after saving, so the closing and guide steps are shared by both paths.
            UIEventListener.Get(exitButton).onClick = new UIEventListener.VoidDelegate(delegate(GameObject a)
            {
                Sounds.UI.Click.All.PlayRandom();
                // Hiding waits for the slide-out tween. A guide step is handled only if
                // CurrentGuide matches one of the two UseThisDeck values at that moment.
                TwnContent(false).OnComplete(() =>
                {
                    gameObject.SetActive(false);

                    IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                    IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;

                    if (guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide79UseThisDeck)
                    {
                        LeanTween.delayedCall(guideWidget.DelayTime, () =>
                        {
                            // Points the next guide at the first child of the lobby's third frame
                            // pivot. That pivot must have a child or GetChild throws.
                            guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide3StartGame1, lobbyWidget._framePivots[2].GetChild(0));

                            guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide80StartGame4;
                            guideWidget.RecoverBg();
                            guideWidget.RedrawBg(null);

                            lobbyWidget.SetStartOrCannotParent();
                        });
                    }
                    else if (guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide88UseThisDeck)
                    {
                        LeanTween.delayedCall(guideWidget.DelayTime, () =>
                        {
                            guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide3StartGame1, lobbyWidget._framePivots[2].GetChild(0));

                            guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide89StartGame5;
                            guideWidget.RecoverBg();
                            guideWidget.RedrawBg(null);

                            lobbyWidget.SetStartOrCannotParent();
                        });
                    }
                });
            });
        }

        /// <summary>
        /// Slides the grid and the left paper in or out. Only the left-paper tweener is returned,
        /// so an OnComplete attached by a caller follows leftPaperTwnInTime or leftPaperTwnOutTime,
        /// not the grid's duration.
        /// </summary>
        Tweener TwnContent(bool twnIn)
        {
            if (twnIn)
            {
                // When sliding in, the scroll view is scrolled back to the top (local y 0, zero
                // clip offset) so each opening starts at the first card.
                var pos = scrollView.transform.localPosition;
                pos.y = 0f;
                scrollView.transform.localPosition = pos;
                
                scrollViewPanel.clipOffset = new Vector2(0f, 0f);

                leftPaper.localPosition = leftPaperStart.localPosition;
            }
            
            // MyUpdate returns the position the anchor would give the grid. Its x is the slide-in
            // target in world space, while the start positions are applied as local positions.
            Vector3 p = grid.GetComponent<UIAnchor>().MyUpdate();
            grid.transform.localPosition = twnIn ? gridTwnStart.localPosition : gridTwnEnd.localPosition;
            // Sliding in moves from gridTwnStart to the anchored x. Sliding out jumps to
            // gridTwnEnd and moves toward gridTwnStart's world x.
            grid.transform.DOMoveX(twnIn ? p.x : gridTwnStart.position.x, twnIn ? gridTwnInTime : gridTwnOutTime).SetEase(Ease.InOutQuad);

            // Left paper moves to local x 0 when sliding in and back to leftPaperStart's local x
            // when sliding out.
            return leftPaper.DOLocalMoveX(twnIn ? 0f : leftPaperStart.transform.localPosition.x, twnIn ? leftPaperTwnInTime : leftPaperTwnOutTime).SetEase(Ease.InOutQuad);
        }

        /// <summary>
        /// Builds two parallel lists, recommendCards and unlockedCount, where index i holds a
        /// missing card and the copies to unlock for it. The lists are captured by the buy-all
        /// closure, so each call rewires the button with fresh data.
        /// </summary>
        public void BuyAllButtonEnabled()
        {
            IW_CardAndNum[] decks = mission.RecommendDeck1;
            List<IW_CardType> recommendCards = new List<IW_CardType>();
            List<int> unlockedCount = new List<int>();

            for (int i = 0; i < decks.Length; i++)
            {
                IW_CardAndNum can = decks[i];
                IW_CardType card = can.Card;

                if (!IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(card))
                {
                    // A card with no unlock entry gets a full set regardless of can.Num: 1 copy
                    // for DmitryForPlayer, 4 for any other card. For example, an entry needing 2
                    // copies of a locked card adds 4.
                    int count = (card == IW_CardTypes.DmitryForPlayer) ? 1 : 4;

                    unlockedCount.Add(count);
                    recommendCards.Add(card);
                }
                else if (IW_GameGlobal.CurrentProfile.Slot.UnlockInfo[card] < can.Num)
                {
                    // A card that is unlocked but short gets only the difference. For example,
                    // needing 3 copies with 1 unlocked adds 2.
                    unlockedCount.Add(can.Num - IW_GameGlobal.CurrentProfile.Slot.UnlockInfo[card]);
                    recommendCards.Add(card);
                }
            }

            if (recommendCards.Count > 0)
            {
                buyAllButton.GetComponent<BoxCollider>().enabled = true;
                buyAllButton.GetComponent<UISprite>().alpha = 1f;

                UIEventListener.Get(buyAllButton).onClick = new UIEventListener.VoidDelegate(delegate(GameObject a)
                {
                    Sounds.UI.Click.All.PlayRandom();

                    // Cost is summed at click time from every quantity widget in the grid,
                    // including inactive ones. Coin and RMB totals are both compared against the
                    // coin balance.
                    IW_CardQuantityWidget[] quantityWidgets = grid.GetComponentsInChildren<IW_CardQuantityWidget>(true);
                    int totalCoin = 0;
                    int totalRMB = 0;

                    for (int j = 0; j < quantityWidgets.Length; j++)
                    {
                        totalCoin += quantityWidgets[j].TotalCoin;
                        totalRMB += quantityWidgets[j].TotalRMB;
                    }

                    if (totalCoin + totalRMB <= IW_Creator.Instance().GlobalConfig.GetCoin())
                    {
                        IW_Creator.Instance().Dialog.Show("购买全部", "[000000]确定花费[004900] " + (totalCoin + totalRMB) + "金币 [-]购买所有缺少的卡牌吗？[-]", IroncladWar_Dialog.ButtonType.YesNo, false, () =>
                        {
                            // After confirmation, cards are unlocked first and then the combined
                            // total is subtracted from the coins, and the coin display is
                            // refreshed.
                            UnlockCard(recommendCards, unlockedCount, (totalCoin + totalRMB));

                            IW_Creator.Instance().GlobalConfig.AddCoin(-(totalCoin + totalRMB));
                            Utility.SetCoinText();
                        }, "好的", "再想想", null, 30, 0);
                    }
                    else
                    {
                        // When the balance is too low, the recharge dialog gets the full amount
                        // needed. Its callback unlocks the cards and refreshes the coin text but
                        // does not call AddCoin here.
                        IW_Creator.Instance().RechargeDialog.Init(totalCoin + totalRMB, () =>
                        {
                            UnlockCard(recommendCards, unlockedCount, (totalCoin + totalRMB));

                            Utility.SetCoinText();
                        });
                    }
                });
            }
            else
            {
                // Nothing is missing, so buy-all is dimmed and its collider disabled. Its previous
                // onClick stays assigned, but the disabled collider blocks clicks.
                buyAllButton.GetComponent<UISprite>().alpha = 0.5f;
                buyAllButton.GetComponent<BoxCollider>().enabled = false;

                // Use-this-deck is enabled only when all cards are owned and the mission has at
                // least one recommended entry. Init disables it first on every opening.
                if (mission.RecommendDeck1.Length > 0)
                {
                    useThisDeck.GetComponent<UISprite>().alpha = 1f;
                    useThisDeck.GetComponent<BoxCollider>().enabled = true;

                    UIEventListener.Get(useThisDeck).onClick = new UIEventListener.VoidDelegate(delegate(GameObject a)
                    {
                        // A guide step had reparented the button. Restoring the parent and
                        // toggling the object re-enables its widgets under the restored parent
                        // before the guide overlay is cleared.
                        if (useThisDeckParent != null)
                        {
                            useThisDeck.transform.parent = useThisDeckParent;
                            useThisDeckParent = null;
                            
                            useThisDeck.SetActive(false);
                            useThisDeck.SetActive(true);

                            IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
                            guideWidget.DespawnCurrentGuide();
                            guideWidget.RecoverBg();
                            guideWidget.MakeBgTransparent();
                        }

                        bool ignoreSameName = false;

                        Sounds.UI.Click.All.PlayRandom();
                        // 寻找与推荐套牌名字相同的套牌.
                        List<long> ids = IW_GameGlobal.CurrentProfile.Slot.GetDeckIDs(deck.Name);
                        if (ids.Count > 0)
                        {
                            for (int i = 0; i < ids.Count; i++)
                            {
                                if (ignoreSameName) break; // 忽略名字相同但内容不同的套牌.

                                Maybe<IW_Deck> deckMaybe = IW_GameGlobal.CurrentProfile.Slot.GetDeck(ids[i]);

                                if (deckMaybe.HasValue && deckMaybe.Value.Cards.Count() == 20)
                                {
                                    IEnumerable<IW_CardType> ekeCards = deckMaybe.Value.Cards.Distinct();
                                    IEnumerable<IW_CardType> deckCards = deck.Cards.Distinct();

                                    // A match needs the same number of distinct cards, and then
                                    // every distinct recommended card must occur the same number
                                    // of times in the saved deck. A count mismatch breaks only the
                                    // inner loop, and the next candidate id is tried.
                                    if (ekeCards.Count() == deckCards.Count())
                                    {
                                        int recCardNum = 0;
                                        foreach (IW_CardType card in deckCards)
                                        {
                                            recCardNum++;

                                            int ekeCardNum = deckMaybe.Value.Cards.Count(c => c == card);
                                            int recDeckCardNum = deck.Cards.Count(c => c == card);

                                            if (ekeCardNum != recDeckCardNum)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // recCardNum reaches the distinct count only after
                                                // every card's counts agreed. The saved deck is then
                                                // replaced: a new deck with the recommended contents
                                                // is created and selected, the old id is deleted,
                                                // and the profile is saved before leaving.
                                                if (recCardNum == deckCards.Count())
                                                {
                                                    long deckId = IW_GameGlobal.CurrentProfile.Slot.CreateDeck();

                                                    IW_GameGlobal.CurrentProfile.Slot.SelectedDeck = deckId;
                                                    IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(deckId, deck);
                                                    IW_GameGlobal.CurrentProfile.Slot.DeleteDeck(ids[i]);

                                                    IW_GameGlobal.CurrentProfile.Save();

                                                    IW_Creator.Instance().LobbyWidget.ChooseMission(mission);
                                                    UIEventListener.Get(exitButton).onClick(null);

                                                    return;
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (i == ids.Count - 1)
                                            ignoreSameName = true;
                                    }
                                }
                                else
                                {
                                    if (i == ids.Count - 1)
                                        ignoreSameName = true;
                                }
                            }
                        }

                        // 没有找到推荐套牌，创建新套牌.
                        long newDeckId = IW_GameGlobal.CurrentProfile.Slot.CreateDeck();

                        IW_GameGlobal.CurrentProfile.Slot.SelectedDeck = newDeckId;
                        IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(newDeckId, deck);

                        IW_GameGlobal.CurrentProfile.Save();

                        IW_Creator.Instance().LobbyWidget.ChooseMission(mission);
                        UIEventListener.Get(exitButton).onClick(null);
                    });
                }
            }
        }

        /// <summary>
        /// The two lists must stay index-aligned, because they are passed together to
        /// StoreWidget.UnlockCard as cards and per-card counts.
        /// </summary>
        void UnlockCard(List<IW_CardType> recommendCards, List<int> unlockedCount, int cost)
        {
            IW_Creator.Instance().StoreWidget.gameObject.SetActive(true);
            IW_Creator.Instance().StoreWidget.UnlockCard(
                recommendCards.Count, IW_CardType.QualityAndType.Ordinary, unlockedCount, recommendCards, null);

            // Every grid child is treated as owned after the purchase. Eyelets using the
            // deck-editor button sprite become fully visible, and the complete button is
            // relabelled, its inner sprite hidden and the button disabled. Each child must carry
            // an IW_CardQuantityWidget.
            for (int k = 0; k < grid.transform.childCount; k++)
            {
                IW_CardQuantityWidget quantityWidget = grid.transform.GetChild(k).GetComponent<IW_CardQuantityWidget>();

                for (int i = 0; i < quantityWidget._eyelets.Length; i++)
                {
                    if (quantityWidget._eyelets[i].spriteName == "UI_DeckEditor_Button")
                    {
                        quantityWidget._eyelets[i].alpha = 1f;
                    }
                }

                quantityWidget._completeButton.transform.Find("Label").GetComponent<UILabel>().text = "已拥有";
                quantityWidget._completeButton.transform.Find("Sprite").GetComponent<UISprite>().enabled = false;
                quantityWidget._completeButton.isEnabled = false;
            }

            // Re-running the check rewires buy-all. Once the profile holds the new counts, it dims
            // buy-all and enables use-this-deck.
            BuyAllButtonEnabled();

            // IndexOf(...).Value assumes the mission belongs to the main campaign. The analytics
            // event name carries the mission's zero-based index, and cost is the combined amount.
            int recommendDeckIndex = Utility.IndexOf(IW_CampaignTypes.Main.Missions, mission).Value;
            Umeng.GA.Use("rcmd" + recommendDeckIndex, 1, cost);
        }

        /// <summary>
        /// Called each time the widget opens for a mission. It resets the buttons, rebuilds the
        /// grid and preview, then slides the content in and may start a guide step.
        /// </summary>
        public void Init(IW_MissionType mission)
        {
            useThisDeck.GetComponent<UISprite>().alpha = 0.5f;
            useThisDeck.GetComponent<BoxCollider>().enabled = false;
            UIEventListener.Get(useThisDeck).onClick = null;

            this.mission = mission;
            
            IW_CardAndNum[] decks = mission.RecommendDeck1;
            content.text = mission.RecommendDeck1UseMethod;
			
            gameObject.SetActive(true);
            // The panel and anchor are updated right after activation so that
            // scrollViewPanel.width is current before cells are sized.
            scrollViewPanel.Update();
            gridAnchor.Update();

            IroncladWar_GlobalConfig global = IW_Creator.Instance().GlobalConfig;
            Transform recommendCardTrans = global.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
                                                                                 IroncladWar_GlobalConfig.ResourceKey
                                                                                                         .UI_CardToComplete);
            float gridSize = 0;

            // Cards spawned on an earlier opening go back to the UI pool before new ones are
            // spawned.
            Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, grid.transform);
            List<IW_CardType> recommendCards = new List<IW_CardType>();

            //生成套牌编辑器里需要的小卡片.
            for (int i = 0; i < decks.Length; i++)
            {
                IW_CardAndNum can = decks[i];
                IW_CardType card = can.Card;

                // recommendCards holds each card repeated can.Num times, giving the flat card list
                // stored in the deck below.
                for (int h = 0; h < can.Num; h++)
                {
                    recommendCards.Add(card);
                }

                Transform recommendCard = Utility.Spawn(IW_GameConstants._uiPersistPoolName, recommendCardTrans, grid.transform);
                // The three-digit index keeps the names in entry order when compared as text, for
                // example 009 before 010.
                recommendCard.name = "RecommendCard(" + i.ToString("000") + ")";
                IW_CardQuantityWidget cardQuantityWidget = recommendCard.GetComponent<IW_CardQuantityWidget>();

                gridSize = Utility.MakeSizePerfect(recommendCard, recommendCardTrans, grid, scrollViewPanel.width, 4);

                cardQuantityWidget.Init(
                    can.Num,
                    4,
                    card.ShowSingleCardCounter,
                    card,
                    true,
                    false,
                    true);

                Transform cardTrans = global.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
                                                                            IroncladWar_GlobalConfig.ResourceKey
                                                                                                    .UI_Card);
                // A card widget already under the pivot is reused, which happens with pooled
                // quantity widgets. Otherwise a UI_Card is spawned under the pivot.
                Transform p = cardQuantityWidget._cardPivot.childCount > 0 ? cardQuantityWidget._cardPivot.GetChild(0) : Utility.Spawn(IW_GameConstants._uiPersistPoolName, cardTrans, cardQuantityWidget._cardPivot);
                IroncladWar_CardWidget cardWidget = p.GetComponent<IroncladWar_CardWidget>();
                cardWidget.Init(card, CardSize.Full, 0);

                UIEventListener.Get(cardQuantityWidget.gameObject).onClick = new UIEventListener.VoidDelegate(delegate(GameObject a)
                {
                    IW_Creator.Instance().DeckEditWidget.SelectCard(cardQuantityWidget._cardPivot, card, null);
                });
            }

            grid.Reposition();
            // Decides the button states from the same RecommendDeck1 entries that were just placed
            // in the grid.
            BuyAllButtonEnabled();
            
            // 删除上次生成的牌.
            for (int i = deckPreviewPivot.childCount - 1; i >= 0; i--)
            {
                Destroy(deckPreviewPivot.GetChild(i).gameObject);
            }

            // The deck name uses the mission's one-based position in the main campaign.
            this.deck = new IW_Deck {Name = "第" + (Utility.IndexOf(IW_CampaignTypes.Main.Missions, mission).Value + 1) + "关推荐套牌", Cards = recommendCards};

            // 教学时使用教学中的牌组.
            if(mission.Tutorial.HasValue)
            {
                IW_MissionType.TutorialSettings tutorialSettings = mission.Tutorial.Value;

                // Tutorial missions preview and save the tutorial player deck instead. The grid
                // and buy-all state still come from RecommendDeck1.
                this.deck = new IW_Deck { Name = "教学套牌", Cards = new List<IW_CardType>(tutorialSettings.PlayerDeck) };
            }

            deckName.text = deck.Name;
            Transform preview = deck.BuildLargePreviewScene(false);

            preview.parent = deckPreviewPivot;
            Utility.SetPreviewPosition(preview);

            SpriteRenderer[] renders = deckPreviewPivot.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < renders.Length; i++)
            {
                SpriteRenderer r = renders[i];
                // Raises every preview sprite, including inactive ones, by 10 over its built
                // sorting order.
                r.sortingOrder += 10;
            }

            TwnContent(true).OnComplete(()=>
            {
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;

                // Guide steps start only after the slide-in tween and the guide's delay. The
                // button is moved under the guide widget, and its old parent is remembered for the
                // click handler.
                if(guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide78ClickRecommendButton)
                {
                    LeanTween.delayedCall(guideWidget.DelayTime, () =>
                    {
                        guideWidget.CreateNextGuide(useThisDeck.transform);
                        guideWidget.RecoverBg();

                        useThisDeckParent = useThisDeck.transform.parent;
                        useThisDeck.transform.parent = guideWidget.GuideWidgetTrans;

                        useThisDeck.SetActive(false);
                        useThisDeck.SetActive(true);
                    });
                }
                else if(guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide87ClickRecommendButton)
                {
                    LeanTween.delayedCall(guideWidget.DelayTime, () =>
                    {
                        // Guide87 shows the Guide79UseThisDeck guide but records
                        // Guide88UseThisDeck. The exit handler matches that value to continue with
                        // Guide89.
                        guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide79UseThisDeck, useThisDeck.transform);

                        guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide88UseThisDeck;
                        guideWidget.RecoverBg();

                        useThisDeckParent = useThisDeck.transform.parent;
                        useThisDeck.transform.parent = guideWidget.GuideWidgetTrans;

                        useThisDeck.SetActive(false);
                        useThisDeck.SetActive(true);
                    });
                }
            });
        }
    }
}
