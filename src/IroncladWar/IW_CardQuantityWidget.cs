/*
 * A Unity component that shows how many copies of a card sit in a deck and how many are owned,
 * using four eyelet sprites plus a buy or complete button. Init resets its state and configures
 * one of three modes: recommended deck, store (not deck edit) or deck edit. Prices come from the
 * rmb table indexed by the card's qualityAndType minus one, and a single copy costs a quarter of
 * that. Purchases deduct coins through GlobalConfig, or open the recharge dialog when coins are
 * short. They then unlock cards through the store widget, re-enable the recommended deck's buy-all
 * button and send an analytics event keyed by the mission's index in the main campaign.
 */
using UnityEngine;
using Impeller;
using System.Collections.Generic;
using System;

namespace IroncladWar
{
    public sealed class IW_CardQuantityWidget : MonoBehaviour
    {
		public UnityEngine.Transform Transform;
		public UnityEngine.GameObject GameObject;
		[SerializeField] public UIButton _completeButton;
		[SerializeField] UISprite _counter;
		[SerializeField] public UISprite[] _eyelets;
		public UnityEngine.Transform _cardPivot;
		int _quantityInDeck;
		int _quantityOwned;

        public UnityEngine.Transform[] FramePivots;

		/// <summary>
		/// Prices by quality: qualityAndType 1, 2 and 3 map to 120, 500 and 1200, so any other
		/// value indexes out of range.
		/// </summary>
		public static int[] rmb = { 120,500,1200};
		[HideInInspector]
		public int TotalCoin = 0;
		[HideInInspector]
		public int TotalRMB = 0;

		public int QuantityInDeck
		{
			get { return _quantityInDeck; }
		}

		public int QuantityOwned
		{
			get { return _quantityOwned; }
		}

		void Awake()
		{
			// Caches the component's transform and game object in public fields.
			this.Transform = this.transform;
			this.GameObject = this.gameObject;
		}

		/// <summary>
		/// Finishes a completion purchase: it unlocks completeCount copies through the store
		/// widget, marks the button owned and disabled, and restores full alpha on the slots from
		/// unlockeCount up to the deck count.
		/// </summary>
		private void FinishCompletion(UILabel label,UISprite sprite, IW_CardType card, int completeCount, int unlockeCount,int quantityInDeck) {
            Utility.SetCoinText();
			IW_Creator.Instance().StoreWidget.gameObject.SetActive(true);
			IW_Creator.Instance().StoreWidget.UnlockCard(1, card.qualityAndType, new List<int>() { completeCount }, new List<IW_CardType>() { card });
			label.text = "已拥有";
			_completeButton.isEnabled = false;
            IW_Creator.Instance().RecommendDeckWidget.BuyAllButtonEnabled();
			sprite.enabled = false;
			for (int i = unlockeCount; i < quantityInDeck; i++)
			{
				_eyelets[i].alpha = 1;
			}
            // IndexOf returns a Maybe and .Value is taken, so the recommended deck's mission must
            // be in Main's list. A mission at position 2 logs "rcmd2-1".
            int index = IW_CampaignTypes.Main.Missions.IndexOf(IW_Creator.Instance().RecommendDeckWidget.mission).Value;
            Umeng.GA.Use("rcmd" + index.ToString() + "-1",1, completeCount);
		}

		public void Init(int quantityInDeck, int quantityOwned, bool singleCardMax,IW_CardType card, bool despawnCard = true, bool  fromDeckEdit=true,bool fromRecommendDeck=false)
		{
			TotalCoin = 0;
			TotalRMB = 0;
			this._quantityInDeck = quantityInDeck;
			this._quantityOwned = quantityOwned;

			// Each reparented child leaves _cardPivot, so childCount drops and the loop ends once
			// the pivot is empty.
			while (despawnCard && _cardPivot.childCount > 0)
			{
				_cardPivot.GetChild(0).parent = IW_Creator.Instance().UnlockedCardsWidget.Transform;
			}

			// Kept inactive while it is reconfigured and reactivated at the end of Init.
			this.gameObject.SetActive(false);

			_counter.spriteName = !singleCardMax ? "UI_DeckEditor_Counter" : "UI_DeckEditor_CounterSingle";
            _counter.GetComponent<UIWidget>().MakePixelPerfect();
			// Slot i shows a button when i is below the deck count, an eyelet otherwise, and is
			// blanked if not owned or past the first slot of a single-max card. Example: deck 2,
			// owned 3, not single-max gives button, button, eyelet, blank. _eyelets needs at least
			// four entries.
			for (int i = 0; i < 4; i++)
			{
				if (quantityInDeck > i)
				{
					_eyelets[i].spriteName = "UI_DeckEditor_Button";
				}
				else
				{
					_eyelets[i].spriteName = "UI_DeckEditor_Eyelet";
				}
				_eyelets[i].alpha = 1;

				if (quantityOwned <= i)
				{
					_eyelets[i].spriteName = IW_GameConstants._emptySpriteName;
				}

				if(singleCardMax && i >= 1)
				{
					_eyelets[i].spriteName = IW_GameConstants._emptySpriteName;
				}

				_eyelets[i].GetComponent<UIWidget>().MakePixelPerfect();
			}
			if (fromRecommendDeck)
			{
				bool complete = false;
				int completeCount = 0;
				var sprite = _completeButton.transform.Find("Sprite").GetComponent<UISprite>();
				var label = _completeButton.transform.Find("Label").GetComponent<UILabel>();
				sprite.enabled = false;

				int unlockeCount = 0;
				// UnlockInfo maps a card to its unlocked count, and its presence means the card is
				// owned.
				if (IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.ContainsKey(card))
				{
					label.text = "已拥有";
					_completeButton.isEnabled = false;
					unlockeCount = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo[card];

					// Dims the deck slots the player lacks. With 1 unlocked and 3 in the deck,
					// slots 1 and 2 go to half alpha.
					for (int i = unlockeCount; i < quantityInDeck; i++)
					{
						_eyelets[i].alpha = .5f;
					}

					if (quantityInDeck > unlockeCount)
					{
						complete = true;
						completeCount = quantityInDeck - unlockeCount;
						_completeButton.isEnabled = true;
						// Completion costs a quarter price per missing copy. Two missing copies at
						// quality 2 give 2 * 500 / 4 = 250.
						TotalCoin = completeCount * rmb[(int)(card.qualityAndType-1)] / 4;
						label.text ="补全："+ TotalCoin.ToString()+"  ";
						sprite.enabled = true;
					}
				}
				else
				{
					// Here unlockeCount is 0, so every deck slot is dimmed and the full price is
					// shown.
					for (int i = unlockeCount; i < quantityInDeck; i++)
					{
						_eyelets[i].alpha = .5f;
					}
					sprite.enabled = true;
					_completeButton.isEnabled = true;
					label.text = "购买：" + rmb[(int)(card.qualityAndType - 1)].ToString() + "  ";
					TotalRMB= rmb[(int)(card.qualityAndType - 1)];
				}

				// Each Init replaces the click handler, which captures this call's complete flag,
				// counts, label and sprite.
				UIEventListener.Get(_completeButton.gameObject).onClick = (a) =>
				{
					if (complete)
					{
						int cost = rmb[(int)(card.qualityAndType-1)] * completeCount / 4;
						// The price is recomputed with the same product before division, so it
						// matches TotalCoin.
						if (IW_Creator.Instance().GlobalConfig.GetCoin()< cost)
						{
							IW_Creator.Instance().RechargeDialog.Init(cost, () =>
							{
								FinishCompletion(label, sprite, card, completeCount, unlockeCount, quantityInDeck);
							});
						}
						else
						{
							IW_Creator.Instance().GlobalConfig.AddCoin(-cost);
							FinishCompletion(label, sprite, card, completeCount, unlockeCount, quantityInDeck);
						}
						
					}
					else
					{
                        // The buy path charges the full price and unlocks 1 copy for a single-max
                        // card or 4 otherwise.
                        if (rmb[(int)(card.qualityAndType - 1)]<=IW_Creator.Instance().GlobalConfig.GetCoin()) {
                            IW_Creator.Instance().GlobalConfig.AddCoin(-rmb[(int)(card.qualityAndType - 1)]);
                            Utility.SetCoinText();
                            for (int i = unlockeCount; i < quantityInDeck; i++)
                            {
                                _eyelets[i].alpha = 1;
                            }
                            IW_Creator.Instance().StoreWidget.gameObject.SetActive(true);
                            int Count = singleCardMax ? 1 : 4;
                            IW_Creator.Instance().StoreWidget.UnlockCard(1, card.qualityAndType, new List<int>() { Count }, new List<IW_CardType>() { card });
                            sprite.enabled = false;
                            label.text = "已拥有";
                            _completeButton.isEnabled = false;
                            IW_Creator.Instance().RecommendDeckWidget.BuyAllButtonEnabled();
                            int index= IW_CampaignTypes.Main.Missions.IndexOf(IW_Creator.Instance().RecommendDeckWidget.mission).Value;
                            Umeng.GA.Use("rcmd" + index.ToString() + "-1", 1, completeCount);
                        }
                        else
                        {
                            // The recharge dialog gets the full price, and the callback repeats
                            // the unlock and UI steps of the paid branch.
                            IW_Creator.Instance().RechargeDialog.Init(rmb[(int)(card.qualityAndType - 1)], () =>
                            {
                                Utility.SetCoinText();
                                for (int i = unlockeCount; i < quantityInDeck; i++)
                                {
                                    _eyelets[i].alpha = 1;
                                }

                                IW_Creator.Instance().StoreWidget.gameObject.SetActive(true);
                                int Count = singleCardMax ? 1 : 4;
                                IW_Creator.Instance().StoreWidget.UnlockCard(1, card.qualityAndType, new List<int>() { Count }, new List<IW_CardType>() { card });
                                sprite.enabled = false;
                                label.text = "已拥有";
                                _completeButton.isEnabled = false;
                                IW_Creator.Instance().RecommendDeckWidget.BuyAllButtonEnabled();
                                int index = IW_CampaignTypes.Main.Missions.IndexOf(IW_Creator.Instance().RecommendDeckWidget.mission).Value;
                                Umeng.GA.Use("rcmd" + index.ToString() + "-1", 1, completeCount);
                            }
                            );
                        }
						
					}

				};

			}
			else
			{
				// Outside deck edit, the label shows the single-copy price, for example 1200 / 4 =
				// 300 at quality 3.
				if (!fromDeckEdit)
				{
					var sprite = _completeButton.transform.Find("Sprite").GetComponent<UISprite>();
					var label = _completeButton.transform.Find("Label").GetComponent<UILabel>();

					label.text = "单价：" + (rmb[(int)(card.qualityAndType - 1)]/4).ToString()+"  ";
					sprite.enabled = true;

				}
				// The && binds before ||, so the button is disabled when a single-max card has 1
				// owned or any card has 4 owned.
				bool v = !(singleCardMax && quantityOwned == 1 || quantityOwned == 4);

                // Copies still missing to reach the cap; owning 1 of a normal card leaves 3.
                int max = 0;
                if (singleCardMax)
                {
                    max = 1 - quantityOwned;
                }
                else
                {
                    max = 4 - quantityOwned;
                }

				_completeButton.isEnabled = v;

				if (v)
				{
					UIEventListener.Get(_completeButton.gameObject).onClick = (a) =>
					{
                        int singlePrice = rmb[(int)(card.qualityAndType - 1)] /
										  4;
					    IroncladWar_GuideWidget IroncladWar_GuideWidget =
					        IW_Creator.Instance().GuideWidget;
					    IroncladWar_StoreWidget IroncladWar_StoreWidget = 
					        IW_Creator.Instance().StoreWidget;
					    Sounds.UI.Click.All.PlayRandom();
					    // Shows the total for all missing copies, for example 300 * 3 = 900.
					    IroncladWar_StoreWidget._costLabel.text = (singlePrice*max).ToString();
					    IroncladWar_StoreWidget.ShowCompleteCardPage(singlePrice, card,max, () =>
					    {
					        var result = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo;
					        // Re-runs Init with the refreshed owned count, or 0 if the card is
					        // absent, keeping the displayed card under the pivot.
					        this.Init(quantityInDeck, result.Get(card).Or(0), singleCardMax, card, false, fromDeckEdit);
					    },fromDeckEdit);
					};
				}
			}

			this.gameObject.SetActive(true);
		}
    }
}
