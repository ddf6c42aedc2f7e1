/*
 * Shows the gift window offered after one of the first five missions of the main campaign, or
 * skips it when there is nothing to give. It keeps only the mission's gift cards that the current
 * profile has not unlocked yet, and spawns previews for one or two of them. It also prices them
 * from IW_CardQuantityWidget.rmb by card quality. The exit button hides the panel and runs the
 * callback. The draw button either deducts the price or opens RechargeDialog, then records the
 * mission as gifted, adds GiftAward coins, and passes the cards to StoreWidget.UnlockCard with the
 * same callback.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IroncladWar
{
    public class GiftWidget : MonoBehaviour
    {

        [SerializeField]
        private UILabel title;

        [SerializeField]
        private GameObject exitButton;

        [SerializeField]
        private GameObject drawButton;

        [SerializeField]
        private Transform[] cardPivot;

        [SerializeField]
        private Transform cardPivot2;

        [SerializeField]
        private UILabel[] cardCount;

        [SerializeField]
        private UILabel cardCount2;

        [SerializeField]
        private UILabel[] coinCount;

        [SerializeField]
        private GameObject cardCoin1;

        [SerializeField]
        private GameObject cardCoin2;

        [SerializeField]
        private GameObject frame;

        [SerializeField]
        private UILabel cardName;

        /// <summary>
        /// 显示礼品窗口。
        /// </summary>
        public void Show(IW_MissionType mission, Action action)
        {
            // The child panel named Gift is what ShowDialog and HideDialog animate; this object
            // itself is only toggled active.
            var giftWin = transform.Find("Gift").gameObject;
     
            // IndexOf yields an optional index; a mission outside the main campaign, or at index 5
            // or above, leaves the title text unchanged.
            var index = IW_CampaignTypes.Main.Missions.IndexOf(mission);
            if (index.HasValue&&title!=null)
            {
                switch (index.Value)
                {
                    case 0:
                        title.text = "感谢您完成第一关新手任务";
                        break;
                    case 1:
                        title.text = "感谢您完成第二关新手任务";
                        break;
                    case 2:
                        title.text = "感谢您完成第三关新手任务";
                        break;
                    case 3:
                        title.text = "感谢您完成第四关新手任务";
                        break;
                    case 4:
                        title.text = "感谢您完成所有新手任务";
                        break;
                }

            }
            var creator = IW_Creator.Instance();

            // Every coin label shows the mission's coin award, e.g. GiftAward 50 gives "X50".
            for (int i = 0; i < coinCount.Length; i++)
            {
                coinCount[i].text = "X" + mission.GiftAward;
            }

            // Gift cards already present in UnlockInfo are skipped, so giftCards ends with 0, 1 or
            // 2 entries, in GiftCard then GiftCard2 order.
            var giftCards = new List<IW_CardAndNum>();
            if (mission.GiftCard.HasValue)
            {
                if (!IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(mission.GiftCard.Value.Card))
                {
                    giftCards.Add(mission.GiftCard.Value);
                }
            }
            if (mission.GiftCard2.HasValue)
            {
                if (!IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(mission.GiftCard2.Value.Card))
                {
                    giftCards.Add(mission.GiftCard2.Value);
                }
            }

            // Parallel lists for StoreWidget.UnlockCard: entry i of each describes the same gift
            // card.
            var unlockedCount = new List<int>();
            var recommandCards = new List<IW_CardType>();
            for (int i = 0; i < giftCards.Count; i++)
            {
                unlockedCount.Add(giftCards[i].Num);
                recommandCards.Add(giftCards[i].Card);
            }

            // Earlier previews are returned to the pool first, so calling Show again does not
            // stack cards on the pivots.
            for (int i = 0; i < cardPivot.Length; i++)
            {
                IW_GameConstants._uiTmpPoolName.DespawnChildren(cardPivot[i]);
            }
            IW_GameConstants._uiTmpPoolName.DespawnChildren(cardPivot2);

            var cardPrefab = creator.GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
            int totalCoin = 0;
            // With nothing to give, the callback runs at once and the window is never activated or
            // rewired.
            if (giftCards.Count == 0)
            {
                if (action != null)
                {
                    action();
                }
                return;
            }
            if (giftCards.Count == 1)
            {
                if (cardName != null)
                {
                    cardName.text = "推荐将军您使用【" + giftCards[0].Card.Name + "】，此卡牌可大大提高您赢得此关卡的几率！";
                }
                // The price is looked up with the quality enum value minus one, e.g. a value of 3
                // reads rmb[2].
                totalCoin += IW_CardQuantityWidget.rmb[(int)giftCards[0].Card.qualityAndType - 1];
                // Each cardCount label gets a copy of the same first card in the cardPivot at the
                // same index, so cardPivot needs at least as many entries as cardCount.
                for (int i = 0; i < cardCount.Length; i++)
                {
                    cardCount[i].text = string.Format("X{0}", giftCards[0].Num);
                    var card = IW_GameConstants._uiTmpPoolName.Spawn(cardPrefab, cardPivot[i]);
                    var cardWidget = card.GetComponent<IroncladWar_CardWidget>();
                    cardWidget.Init(giftCards[0].Card, CardSize.Full, 0);
                }
                // The coin icon inside the single-card layout is shown only when the mission
                // awards coins.
                if (mission.GiftAward == 0)
                {
                    cardCoin1.transform.Find("Coin").gameObject.SetActive(false);
                }
                else
                {
                    cardCoin1.transform.Find("Coin").gameObject.SetActive(true);
                }
                // cardCoin1 is the one-card layout and cardCoin2 the two-card layout; exactly one
                // of them is left visible.
                cardCoin1.SetActive(true);
                cardCoin2.SetActive(false);

            }
            else if (giftCards.Count == 2)
            {
                if (cardName != null)
                {
                    cardName.text = "推荐将军您使用【" + giftCards[0].Card.Name + "】与【" + giftCards[1].Card.Name + "】，此卡牌可大大提高您赢得此关卡的几率！";
                }

                // Two cards cost the sum of both quality prices.
                totalCoin += IW_CardQuantityWidget.rmb[(int)giftCards[0].Card.qualityAndType - 1];
                totalCoin += IW_CardQuantityWidget.rmb[(int)giftCards[1].Card.qualityAndType - 1];
                Transform card = null;
                IroncladWar_CardWidget cardWidget = null;

                for (int i = 0; i < cardCount.Length; i++)
                {
                    cardCount[i].text = string.Format("X{0}", giftCards[0].Num);
                    card = IW_GameConstants._uiTmpPoolName.Spawn(cardPrefab, cardPivot[i]);
                    cardWidget = card.GetComponent<IroncladWar_CardWidget>();
                    cardWidget.Init(giftCards[0].Card, CardSize.Full, 0);
                }

                // The second card has its own single pivot and count label, separate from the
                // first card's arrays.
                cardCount2.text = string.Format("X{0}", giftCards[1].Num);
                card = IW_GameConstants._uiTmpPoolName.Spawn(cardPrefab, cardPivot2);
                cardWidget = card.GetComponent<IroncladWar_CardWidget>();
                cardWidget.Init(giftCards[1].Card, CardSize.Full, 0);
                cardCoin1.SetActive(false);
                cardCoin2.SetActive(true);
            }

            // Exiting hides the panel and then runs the callback without granting any cards.
            UIEventListener.Get(exitButton).onClick = (a) =>
                {
                    giftWin.HideDialog().onComplete = () => 
                        {
                            gameObject.SetActive(false);
                            action();
                        };
                };

            // totalCoin is captured by this handler; for missions without a paid gift it is zeroed
            // on click, so the cards are free.
            UIEventListener.Get(drawButton).onClick = (a) =>
                {

                    creator.GuideWidget.GuideBg.SetActive(false);
                    if (!mission.HaveRMBGift)
                    {
                        totalCoin = 0;
                    }
                    else 
                    {
                        
                        // An analytics event named "gift" plus the mission index records the
                        // price; the index is expected to exist for paid-gift missions.
                        int calIndex = IW_CampaignTypes.Main.Missions.IndexOf(mission).Value;
                        Umeng.GA.Use("gift" + calIndex.ToString(), 1, totalCoin);
                    }
                    // If the player can afford it, the price is deducted now. The mission is
                    // marked as gifted and GiftAward added immediately, while the store unlock
                    // waits for the hide animation.
                    if (totalCoin <= creator.GlobalConfig.GetCoin())
                    {
                        creator.GlobalConfig.AddCoin(-totalCoin);
                        Utility.SetCoinText();

                        giftWin.HideDialog().onComplete = () => 
                            {
                                gameObject.SetActive(false);
                                creator.StoreWidget.gameObject.SetActive(true);
                                creator.StoreWidget.UnlockCard(giftCards.Count, IW_CardType.QualityAndType.Classical, unlockedCount, recommandCards, action);
                            };
                        IW_GameGlobal.CurrentProfile.Slot.MissionAndGetGift.Add(mission);
                        creator.GlobalConfig.AddCoin(mission.GiftAward);
                    }
                    else
                    {
                        // Otherwise RechargeDialog asks for the full price, and the grant steps
                        // run only from its success callback, so cancelling there grants nothing.
                        creator.RechargeDialog.Init(totalCoin, () =>
                        {
                            giftWin.HideDialog().onComplete = () => 
                                { 
                                    gameObject.SetActive(false);
                                    creator.StoreWidget.gameObject.SetActive(true);
                                    creator.StoreWidget.UnlockCard(giftCards.Count, IW_CardType.QualityAndType.Classical, unlockedCount, recommandCards, action);
                                };
                            IW_GameGlobal.CurrentProfile.Slot.MissionAndGetGift.Add(mission);
                            creator.GlobalConfig.AddCoin(mission.GiftAward);
                        });
                       
                    }
                    // On the recharge path this refresh happens before any purchase, so it shows
                    // the balance without the award.
                    Utility.SetCoinText();
                    // During this guide step the unlock table is wiped and replaced by a fixed set
                    // of six cards as soon as draw is clicked, whichever payment branch ran.
                    if (creator.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide38SecondMissionAward)
                    {
                        IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.Clear();
                        IW_GameGlobal.CurrentProfile.Slot.UnlockCards(new[]{
                            new IW_CardAndNum(IW_CardTypes.PrototypeChassis,4),
                            new IW_CardAndNum(IW_CardTypes.Repair,2),
                            new IW_CardAndNum(IW_CardTypes.Maneuver,2),
                            new IW_CardAndNum(IW_CardTypes.Revolver,4),
                            new IW_CardAndNum(IW_CardTypes.RifledMusket,4),
                            new IW_CardAndNum(IW_CardTypes.LightChassis,4)}
                        );
                    }
                };
            // The price label uses the sum computed above; the zeroing for free gifts only happens
            // inside the click handler.
            if (mission.HaveRMBGift)
            {
                drawButton.transform.Find("Label").GetComponent<UILabel>().text = "购买：" + totalCoin;
            }
            // The panel is shown last, after its content and both handlers are set.
            gameObject.SetActive(true);
            giftWin.ShowDialog();

        }

    }
}
