/*
 * Shows the player's hand as a row of pooled card widgets and animates it to match each hand
 * snapshot. Init must run first: it fetches the guide, lobby and player UI widgets, stores
 * commands and team, and sizes the panel. DescribeHand then compares each snapshot with the live
 * slots by card handle, and spawns, slides, hops or discards widgets to match. Clicks go through
 * OnHandCardClick, which selects or deselects through SelectCard and DeselectSelectedCard and
 * reports the choice to commands; PlayCardResponse settles cards marked pending. Update redraws
 * each card's status overlay every frame, and many steps branch on the current tutorial guide
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Impeller;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;
using System.Linq;
namespace IroncladWar
{
	public class IroncladWar_HandOfCardsWidget : MonoBehaviour
	{
		#region References
		/// <summary>
		/// Local Y that a played card slides to before it goes back to the pool.
		/// </summary>
		public float cardOutHeight;
		/// <summary>
		/// Its bounds width is subtracted twice from the screen width in Init, so the hand fits
		/// between two frames of this size.
		/// </summary>
		public UIWidget clockFrame;

		#endregion

		#region Fields
		/// <summary>
		/// Live slots, one per card widget on screen. Entries are looked up by card handle, not by
		/// position.
		/// </summary>
		private readonly List<CardSlot> cardSlots = new List<CardSlot>();
		/// <summary>
		/// Handles of cards waiting for a play result. These cards ignore clicks and show the
		/// waiting label until PlayCardResponse or Update removes them.
		/// </summary>
		private readonly HashSet<int> pendingCards = new HashSet<int>();

		/// <summary>
		/// Slot for each hand position, rebuilt from the snapshot at the end of every DescribeHand.
		/// </summary>
		private Maybe<CardSlot>[] indexedCardSlots;
		/// <summary>
		/// Handle of the lifted card, or Nothing. Only SelectCard and DeselectSelectedCard change
		/// it.
		/// </summary>
		private Maybe<int> selectedCardHandle = Maybe.Nothing;

		private TeamChoice team;
		private IW_IHandOfCardsCommands commands;

		/// <summary>
		/// Defaults that Start replaces with the measured bounds of the card prefab.
		/// </summary>
		private float cardWidth = 207f;
		private float cardHeight = 272f;
		/// <summary>
		/// Seconds a failure overlay takes to fade from alpha 1 to 0. Init sets it to 2.
		/// </summary>
		private float FailureFadeTime;
		#endregion

		#region Animation Parameters

		public float cardHorizontalSlideTime = 0.5f;
		public LeanTweenType cardHorizontalSlideTweenType = LeanTweenType.easeInOutQuad;

        public float cardVerticalSlideTime = 1.0f;
        public LeanTweenType cardVerticalSlideTweenType = LeanTweenType.easeInOutQuad;

        /// <summary>
        /// How far a card rises while it hops left over its neighbours. It goes up in half of
        /// _timeForRecycle and comes down in the other half.
        /// </summary>
        [SerializeField]
        private float _offsetYForRecycle = 100.0f;

		[SerializeField]
		private float _timeForRecycle = 0.5f;

        /// <summary>
        /// Scale of a lifted card. It also widens the slot spacing in CalculateCardLocalPosition,
        /// so lifted cards don't overlap their neighbours.
        /// </summary>
        public float selectScaleTimes = 1.15f;
        public float selectTweenTime = 0.1f;
		public LeanTweenType selectTweenType = LeanTweenType.easeInOutBack;
        public LeanTweenType unSelectTweenType = LeanTweenType.linear;

		#endregion

        [SerializeField]
        public Transform _clock;
        public Transform clockParent; 

        [SerializeField]
        private SpriteRenderer _clockHand;

        [SerializeField]
        public Transform _clockFace; 

        private IroncladWar_GuideWidget _guideWidget;
        private IroncladWar_LobbyWidget _lobbyWidget;

		private IroncladWar_PlayerUIWidget _playerUIWidget;

		private float lastPressTime;
		private object startHandPos;

        private void Start()
		{
			// Measures the card prefab once, so that slot spacing and lift heights follow the real
			// sprite size.
			var card = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
			var uiSpriteCard = card.GetComponent<UISprite>();
			var cardBounds = uiSpriteCard.CalculateBounds();

			cardWidth = cardBounds.size.x;
			cardHeight = cardBounds.size.y;

		}

        /// <summary>
        /// Needs Init to have run first, because _lobbyWidget is only assigned there. addition is
        /// added on top of the current sorting order, so repeated calls add up.
        /// </summary>
        public void SetClockParent(Transform parent, int addition)
		{
			_lobbyWidget.SetParentAndSetActive(_clock, parent);
            _clockHand.sortingOrder += addition;
		}

		/// <summary>
		/// Moves the clock face, but shifts the sorting order of the clock hand, in the same way as
		/// SetClockParent.
		/// </summary>
		public void SetClockFaceParent(Transform parent, int addition)
		{
			_lobbyWidget.SetParentAndSetActive(_clockFace, parent);
            _clockHand.sortingOrder += addition;
		}

		public void Init(IW_IHandOfCardsCommands commands, TeamChoice team)
		{
			_guideWidget = IW_Creator.Instance().GuideWidget;
			_lobbyWidget = IW_Creator.Instance().LobbyWidget;

			if (CardTransList == null)
				CardTransList = new List<Transform>();

			_playerUIWidget = IW_Creator.Instance().PlayerUIWidget;

			var panel = GetComponent<UIPanel>();
			// Example: a screen width of 1920 and a frame width of 200 leave 1520; with a panel
			// width of 1600 the hand is scaled to 0.95.
			var width = Utility.GetNGUIScreenWidth() - 2 * clockFrame.CalculateBounds().size.x;
			var scale = width / panel.width;
			this.transform.localScale = new Vector3(scale, scale, 1);
			this.cardSlots.Clear();
			this.commands = commands;
			this.team = team;

			this.indexedCardSlots = new Maybe<CardSlot>[
				IW_GameConstants.MaximumHandSize];
			for (var i = 0; i < IW_GameConstants.MaximumHandSize; i++)
			{
				// Clears any earlier game's entries when Init is called again.
				indexedCardSlots[i] = Maybe.Nothing;
			}

			this.FailureFadeTime = 2.0f;
			// The next DescribeHand is treated as the opening deal: slides are delayed and guide
			// hooks run on the last card.
			_startHand = true;
		}

		public void SetLastCardParent(Transform parent = null)
		{
			if (parent == null)
				parent = _playerUIWidget.CardParent;
			
			// _lastCard is only set by a non-opening, non-hopping slide into the last hand
			// position.
			_lobbyWidget.SetParentAndSetActive(_lastCard, parent);
		}

		public void abcdefg()
		{
			// Moves the second spawned card into the guide frame, so CardTransList must hold at
			// least two entries.
			Transform trans = CardTransList[1];
			_lobbyWidget.SetParentAndSetActive(trans, _guideWidget.GuideWidgetTrans);
		}

		public void DescribeHand(Maybe<IW_ICardInstance>[] cards, bool cardPushedOutOfHand)
		{
			Verify.Require(cards.Length == IW_GameConstants.MaximumHandSize,
						   "hand array is the wrong size");
			
			switch (_guideWidget.CurrentGuide)
			{
				case IroncladWar_GuideWidget.GuideName.Guide3StartGame1:
				case IroncladWar_GuideWidget.GuideName.Guide21StartGame2:
					_guideWidget.GuideWidgetGo.SetActive(true);
					break;
			}

			// max ends as the position of the last card before the first gap. For example, [A, B,
			// C, Nothing, ...] gives 2, a full hand gives MaximumHandSize - 1, and an empty first
			// entry gives -1, so no position matches.
			var max = IW_GameConstants.MaximumHandSize - 1;
            for (int j = 0; j < cards.Length; ++j)
            {
				if (!cards[j].HasValue)
				{
					max = j - 1;
					break;
				}
			}

			for (var index = 0; index < IW_GameConstants.MaximumHandSize; index++)
			{
				if (cards[index].HasValue)
				{
					CardSlot cardSlot;

					bool goToFront = false;

					var card = cards[index].Value;
					// A card is matched to an existing widget by handle, so a card that only
					// changed position keeps its widget and just slides.
					var cardSlotMaybe = GetCardSlotByHandle(card.CardHandle);
					if (!cardSlotMaybe.HasValue)
					{
						cardSlot = new CardSlot(card, team);
						cardSlots.Add(cardSlot);

						var cardTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);

						var spawnedTrans = Utility.Spawn(IW_GameConstants._uiTmpPoolName, cardTrans, _playerUIWidget.CardParent);


						// CardTransList follows hand positions at spawn time: a card spawned at
						// position i replaces entry i, or is appended when the list is shorter.
						if (CardTransList.Count <= index)
						{
							CardTransList.Add(spawnedTrans);
						}
						else
						{
                            CardTransList[index] = spawnedTrans;
						}

						var cardWidget = spawnedTrans.GetComponent<IroncladWar_CardWidget>();
						cardSlot.CardWidget = cardWidget;
						cardWidget.Init(card.CardType, CardSize.Full, team, true, card.IsEphemeral,
						                card.SwappedStorySprite, this, cardSlot, index);
						
						// The click handler captures this slot. Cards flagged cardHasUsed by
						// PlayCardResponse ignore clicks.
						CardSlot colsure = cardSlot;

						UIEventListener.Get(spawnedTrans.gameObject).onClick = d =>
						{
							if (cardWidget.cardHasUsed == true)
								return;
							
							var creator = IW_Creator.Instance();
                            // Outside guide mode this handler does nothing. Only the listed guide
                            // steps and the two ranges below forward a click.
                            if (creator.GlobalConfig.GuideMode)
                            {
								switch (creator.GuideWidget.CurrentGuide)
								{
									case IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine:
									case IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine:
									case IroncladWar_GuideWidget.GuideName.Guide93PraiseAndTellAnother:
									case IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother:
									case IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward:
									case IroncladWar_GuideWidget.GuideName.Guide83AfterSelectDeployLine:
									case IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess:
									case IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck:
									case IroncladWar_GuideWidget.GuideName.Guide65StartGame3:
									{
										OnHandCardClick(colsure);
										break;
									}
									//No1,2,4,6,18这几步引导因为需要直接在引导框中牌,所以这里限制一下只有在引导框中才能选择
									case IroncladWar_GuideWidget.GuideName.Guide90SelectInexpRiflemen:
									case IroncladWar_GuideWidget.GuideName.Guide10SelectPrototype:
									case IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver:
									case IroncladWar_GuideWidget.GuideName.Guide81SelectScout:
									case IroncladWar_GuideWidget.GuideName.Guide28SelectCarbineMusket:
									case IroncladWar_GuideWidget.GuideName.Guide17SelectRepair:
									{
										if(spawnedTrans.parent == _guideWidget.GuideWidgetTrans)
										{
											OnHandCardClick(colsure);
										}
										break;
									}
									case IroncladWar_GuideWidget.GuideName.Guide22HowToPass:
									{
                                        if (Guide22HowToPassCanClick)
											OnHandCardClick(colsure);
										break;
									}
								}
								// These two ranges rely on the declaration order of GuideName.
								// Guide22HowToPass is left out of the second, as the switch above
								// handles it (a second call would deselect the card).
								if(creator.GuideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide14SelectManenverTarget && 
								   creator.GuideWidget.CurrentGuide <= IroncladWar_GuideWidget.GuideName.Guide16PraiseManeuverSuccessAndWait)
								{
									OnHandCardClick(colsure);
								}
								if(creator.GuideWidget.CurrentGuide > IroncladWar_GuideWidget.GuideName.Guide22HowToPass && 
								   creator.GuideWidget.CurrentGuide <= IroncladWar_GuideWidget.GuideName.Guide28SelectCarbineMusket)
								{
									OnHandCardClick(colsure);
								}
							}
						};
						// Position -1 lies one slot left of the first slot, so a new card slides
						// in from the left. For example, with cardWidth 207 and a scale of 1.15, x
						// = 119.025 - 222.525 = -103.5.
						spawnedTrans.localPosition = CalculateCardLocalPosition(-1);
					}
					else
					{
						cardSlot = cardSlotMaybe.Value;

                        var cardWidget = cardSlot.CardWidget;
                        if (!cardWidget.CannotSetDepth)
                        {
                            cardWidget.SetDepth(index);
                        }

                        // A card that moves to a lower position than before hops over the cards in
                        // between instead of sliding through them.
                        goToFront = index < cardSlot.OldIndex;
					}

					var cardWidgetGo = cardSlot.CardWidget.gameObject;
					var originY = cardWidgetGo.transform.localPosition.y;

					var toX = CalculateCardLocalPosition(index).x;

					// Slide time grows with distance. A new card (OldIndex -1) placed at position
					// 2 with 0.5 s per slot takes 1.5 s, or 1.0 s during the opening deal.
					var CardTime = cardHorizontalSlideTime * Math.Abs(index - cardSlot.OldIndex);

					if (goToFront)
					{
						// _maxTimes starts at MaximumHandSize, above any depth given by position.
						// Each hop in flight takes the next depth and gives it back when it ends,
						// and CannotSetDepth keeps a DescribeHand call in the middle of a hop from
						// lowering it.
						cardSlot.CardWidget.SetDepth(_maxTimes);
						cardSlot.CardWidget.CannotSetDepth = true;
						_maxTimes++;

						LeanTween.moveLocalY(cardWidgetGo, originY + _offsetYForRecycle, _timeForRecycle / 2)
                                 .setEase(cardHorizontalSlideTweenType)
                                 .onComplete = () =>
						{
							LeanTween.moveLocalY(cardWidgetGo, originY, _timeForRecycle / 2)
									 .setEase(cardHorizontalSlideTweenType)
									 .onComplete = () =>
							{
								cardSlot.CardWidget.CannotSetDepth = false;
								_maxTimes--;
							};
						};

						LeanTween.moveLocalX(cardWidgetGo, toX, _timeForRecycle)
								 .setEase(cardHorizontalSlideTweenType);
					}
					else if(_startHand)
					{
						// A for-loop variable is shared by every pass, so the delayed call needs
						// this copy to see its own position.
						var index2 = index;
						LeanTween.delayedCall(_playerUIWidget.LeftRightUITwnTime/2.0f, () => 
						{
							var ltDescr =  LeanTween.moveLocalX(cardWidgetGo, toX, CardTime/1.5f)
								                    .setEase(cardHorizontalSlideTweenType);

							if (IW_Creator.Instance().GlobalConfig.GuideMode)
							{
								switch (_guideWidget.CurrentGuide)
								{
									case IroncladWar_GuideWidget.GuideName.Guide80StartGame4:
									case IroncladWar_GuideWidget.GuideName.Guide89StartGame5:
									{
										// Only the last dealt card's slide triggers the guide, so
										// the guide appears after the whole hand has arrived.
										if (index2 == max)
										{
											ltDescr.onComplete = () =>
											{
												_guideWidget.GuideWidgetGo.SetActive(true);

												// Puts the third card into the guide frame and
												// enables its collider, so that card can be clicked
												// during this step.
												Transform transform = CardTransList[2];
												var cardWidget = transform.GetComponent<IroncladWar_CardWidget>();

												_lobbyWidget.SetParentAndSetActive(transform, _guideWidget.GuideWidgetTrans);
												_guideWidget.CreateNextGuide(cardWidget.FramePivots[2]);
												_guideWidget.RecoverBg();

												transform.GetComponent<BoxCollider>().enabled = true;
											};
										}
										break;
									}
									case IroncladWar_GuideWidget.GuideName.Guide3StartGame1:
									{
										if (index2 == max)
										{
											ltDescr.onComplete = () =>
											{
												Transform transform = CardTransList[0];
												var cardWidget = transform.GetComponent<IroncladWar_CardWidget>();

												_lobbyWidget.SetParentAndSetActive(transform, _guideWidget.GuideWidgetTrans);
												_guideWidget.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide10SelectPrototype,cardWidget.FramePivots[2]);
												_guideWidget.RecoverBg();

												transform.GetComponent<BoxCollider>().enabled = true;
											};
										}
										break;
									}
									case IroncladWar_GuideWidget.GuideName.Guide21StartGame2:
									{
										if (index2 == max)
										{
											// Calls RequestPauseOrResume(true) on the battlefield
											// as soon as the opening deal starts. The next guide
											// then shows DelayTime2 after the last card lands.
											IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(true);
											ltDescr.onComplete = () =>
											{
												LeanTween.delayedCall(_guideWidget.DelayTime2, () =>
												{
													_guideWidget.GuideWidgetGo.SetActive(true);

													_guideWidget.CreateNextGuide(IW_Creator.Instance().PlayerUIWidget.leftTeamInfo.victoryPointsTracker.transform);
													_guideWidget.RecoverBg();
													_guideWidget.RedrawBg();
													_guideWidget.CountDown();
												});
											};
										}
										break;
									}
									case IroncladWar_GuideWidget.GuideName.Guide65StartGame3:
									{
										if (index2 == max)
										{
											ltDescr.onComplete = () =>
											{
											};
										}
										break;
									}
								}
							}
						});
					}
                    else
                    {
	                    if (index == IW_GameConstants.MaximumHandSize - 1)
	                    {
		                    _lastCard = cardWidgetGo.transform;
	                    }
	                    
						LeanTween.moveLocalX(cardWidgetGo, toX, CardTime)
								 .setEase(cardHorizontalSlideTweenType);
					}

					// Recorded so the next snapshot can measure slide distance and detect hops.
					cardSlot.OldIndex = index; 
				}
			}

			// Any live slot whose card instance is not in the new snapshot has left the hand. It
			// slides past the last slot (position MaximumHandSize) and returns to the pool.
			var newCards = Utility.GetValuesFromMaybes(cards);
			foreach (var cardSlot in cardSlots)
			{
				if (cardSlot.IsDiscarded )
				{
					continue;
				}

				var equivalentFound = false;
				foreach (var newCard in newCards)
				{
					if (newCard.Equals(cardSlot.CardInstance))
					{
						equivalentFound = true;
						break;
					}
				}

				if (equivalentFound)
				{
					continue;
				}
				// Deselects the card first if it was lifted, so commands is told before the widget
				// leaves.
				MarkSlotAsDiscarded(cardSlot);

				var go = cardSlot.CardWidget.gameObject;

				LeanTween
					.moveLocalX(go,
					            CalculateCardLocalPosition(
						            IW_GameConstants.MaximumHandSize).x,
					            cardHorizontalSlideTime)
					.setEase(cardHorizontalSlideTweenType).onComplete += () =>
				{
					PathologicalGames.PoolManager.Pools[IW_GameConstants._uiTmpPoolName].Despawn(go.transform);
				};
			}

			// Slots are removed after the loop, because changing cardSlots while enumerating it
			// would throw.
			cardSlots.RemoveAll(x => x.IsDiscarded);

			for (int i = 0; i < IW_GameConstants.MaximumHandSize; ++i)
			{
				if (!cards[i].HasValue)
				{
					indexedCardSlots[i] = Maybe.Nothing;
				}
				else
				{
					// Looked up after discarded slots are removed, so each entry points to a live
					// slot.
					indexedCardSlots[i] = GetCardSlotByHandle(cards[i].Value.CardHandle);
				}
			}
			if (_startHand)
			{
				_startHand = false;
			}
		}

		private IEnumerator Click(CardSlot cardSlot)
		{ 
			// Waits 0.15 s before forwarding the click to OnHandCardClick.
			yield return new WaitForSeconds(0.15f);
			OnHandCardClick(cardSlot);
		}

		private Maybe<CardSlot> GetCardSlotByHandle(int cardHandle)
		{
			return
				cardSlots.Where(slot => slot.CardInstance.CardHandle == cardHandle)
				.FirstOrNothing();
		}

        public void OnHandCardClick(CardSlot cardSlot)
		{
			var maybeCardInstance = Maybe.Just(cardSlot.CardInstance);
			if (!maybeCardInstance.HasValue)
				return;
			
			// Clicks on a card waiting for its play result are ignored, so it can't be selected
			// again.
			if (pendingCards.Contains(maybeCardInstance.Value.CardHandle))
				return;

			var cardInstance = maybeCardInstance.Value;
			// Clicking the lifted card again lowers it. Any other card is lifted only if its cost
			// (0 when it has none) fits the available action points and no left-team marcher
			// already carries its legendary identity.
			if (selectedCardHandle.HasValue &&
			    selectedCardHandle.Value == cardInstance.CardHandle)
			{
				DeselectSelectedCard();
			}
			else if (cardInstance.Cost.Or(0) <= commands.AvailableActionPoints &&
					 !IsLegendaryInPlay(cardInstance.LegendaryIdentity))
			{
				switch (_guideWidget.CurrentGuide)
				{

					case IroncladWar_GuideWidget.GuideName.Guide10SelectPrototype:
					case IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver:
					case IroncladWar_GuideWidget.GuideName.Guide17SelectRepair:
					{
                        //点击引导卡牌时，关掉卡牌的点击，使得只有在选中牌链时才能点击
						UIEventListener.Get(cardSlot.CardWidget.gameObject).onClick = null;
                        
                        // Returns the card from the guide frame to the normal card parent before
                        // it is lifted.
                        _lobbyWidget.SetParentAndSetActive(cardSlot.CardWidget.transform, _playerUIWidget.CardParent);
						_guideWidget.MakeBgTransparent();
						_guideWidget.DespawnCurrentGuide();
						break;
					}

					case IroncladWar_GuideWidget.GuideName.Guide28SelectCarbineMusket:
					{
						_lobbyWidget.SetParentAndSetActive(cardSlot.CardWidget.transform, _playerUIWidget.CardParent);
						_guideWidget.DespawnCurrentGuide();
						_guideWidget.CreateNextGuide(null);
						_guideWidget.RedrawBg();
						break;
					}

					case IroncladWar_GuideWidget.GuideName.Guide81SelectScout:
					case IroncladWar_GuideWidget.GuideName.Guide90SelectInexpRiflemen:
					{
						_lobbyWidget.SetParentAndSetActive(cardSlot.CardWidget.transform, _playerUIWidget.CardParent);
						_guideWidget.MakeBgTransparent();
						_guideWidget.DespawnCurrentGuide();
                        UIEventListener.Get(cardSlot.CardWidget.gameObject).onClick = null;

						break;
					}
				}
				SelectCard(maybeCardInstance.Value);

			}
		}

		private void MarkSlotAsDiscarded(CardSlot cardSlot)
		{
			// Calling this again on a discarded slot does nothing, so the card is deselected at
			// most once.
			if (!cardSlot.IsDiscarded)
			{
				cardSlot.IsDiscarded = true;
				if (selectedCardHandle.HasValue &&
				    cardSlot.CardInstance.CardHandle == selectedCardHandle.Value)
				{
					DeselectSelectedCard();
				}
			}
		}

		public void MarkAsPending(IW_ICardInstance cardInstance)
		{
			// Cleared by a failed PlayCardResponse, or in Update once no live slot has this
			// handle.
			pendingCards.Add(cardInstance.CardHandle);
		}

		private void SelectCardExprs(Transform card, bool selected)
		{
			if (card == null) { return; }

			// With a scale of 1.15 and height 272, a lifted card moves to y = 0.575 × 272 = 156.4
			// and a lowered one to 136. The extra 20.4 is half the added height, so the grown card
			// keeps the same lower edge if the sprite is centred on its position.
			float targetY = cardHeight * (0.5f + (selected ? (selectScaleTimes - 1) / 2f : 0));
			LeanTween.moveLocalY(card.gameObject, targetY, selectTweenTime).setEase(selected ? selectTweenType : unSelectTweenType);
			Vector3 targetScale = Vector3.one * (selected ? selectScaleTimes : 1f);
            LeanTween
				  .scale(card.gameObject, targetScale, selectTweenTime)
				  .setEase(selected ?
						   selectTweenType :
						   unSelectTweenType)
                  .onComplete = () =>
			{
				// The tween completion runs after both lifting and lowering, so on these guide
				// steps either one advances the guide.
				switch (_guideWidget.CurrentGuide)
				{
                    case IroncladWar_GuideWidget.GuideName.Guide10SelectPrototype:
                    case IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver:
                    case IroncladWar_GuideWidget.GuideName.Guide17SelectRepair:
                    case IroncladWar_GuideWidget.GuideName.Guide81SelectScout:
                    case IroncladWar_GuideWidget.GuideName.Guide90SelectInexpRiflemen:
					{
						_guideWidget.CreateNextGuide(null);
                        _guideWidget.RecoverBg();
                        _guideWidget.RedrawBg();
                        break;
                    }
				}
			};

			if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver)
			{
				IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(false);
			}

			var cardWidget = card.GetComponent<IroncladWar_CardWidget>();
			if (selected) {
				// A lifted card gets depth 10, and ResetDepth lowers it again.
				cardWidget.SetDepth(10);
			} else {
				cardWidget.ResetDepth();
			}
		}

		private void SelectCard(IW_ICardInstance cardInstance)
		{
			// The earlier card is lowered before selectedCardHandle is overwritten, because its
			// handle is needed to find it.
			if (selectedCardHandle.HasValue &&
			    selectedCardHandle != cardInstance.CardHandle)
			{
				var selectedCardSlot = GetCardSlotByHandle(selectedCardHandle.Value);
				if (selectedCardSlot.HasValue)
				{
					SelectCardExprs(selectedCardSlot.Value.CardWidget.transform, false);
				}
			}

			var slot = GetCardSlotByHandle(cardInstance.CardHandle);
			if (slot.HasValue)
			{
				SelectCardExprs(slot.Value.CardWidget.transform, true);
			}

            Sounds.UI.Card.Lift.All.PlayRandom();

			selectedCardHandle = cardInstance.CardHandle;
			// commands always hears about the selection after the visuals change, even when no
			// slot was found for the handle.
			commands.SelectCard(Maybe.Just(cardInstance));
		}

		public void DeselectSelectedCard()
		{
			if (selectedCardHandle.HasValue)
			{
                Sounds.UI.Card.Drop.All.PlayRandom();

				var selectedCardSlot = GetCardSlotByHandle(selectedCardHandle.Value);
				if (selectedCardSlot.HasValue)
				{
					SelectCardExprs(selectedCardSlot.Value.CardWidget.transform, false);
				}
			}
			selectedCardHandle = Maybe.Nothing;
			// Runs even when nothing was selected, so commands always ends up with Nothing.
			commands.SelectCard(Maybe.Nothing);
		}

		public void PlayCardResponse(int cardHandle, bool success)
		{
			if (!success)
			{
				// On failure the card leaves pending and its failure overlay starts at full alpha,
				// which Update fades out.
				pendingCards.Remove(cardHandle);
				var cardSlot = GetCardSlotByHandle(cardHandle);
				if (cardSlot.HasValue)
				{
					cardSlot.Value.FailureAlpha = 1;
				}
			}
			else
			{
				var cardSlotMaybe = GetCardSlotByHandle(cardHandle);
				if (cardSlotMaybe.HasValue)
				{
					MarkSlotAsDiscarded(cardSlotMaybe.Value);
					// On success the slot is removed at once, and Update drops the handle from
					// pendingCards on the next frame. The widget stays on screen until the
					// vertical slide ends and it goes back to the pool.
					cardSlots.Remove(cardSlotMaybe.Value);

					var go = cardSlotMaybe.Value.CardWidget.gameObject;
					cardSlotMaybe.Value.CardWidget.cardHasUsed = true;
					LeanTween.moveLocalY(go, cardOutHeight, cardVerticalSlideTime)
                             .setEase(cardVerticalSlideTweenType)
                             .onComplete += () =>
					{
						PathologicalGames.PoolManager.Pools[IW_GameConstants._uiTmpPoolName].Despawn(go.transform);
					};
				}
			}
		}

		private Vector3 CalculateCardLocalPosition(int index)
		{
			float f = (selectScaleTimes - 1) * 0.5f;
			// f is half of the extra scale. With a scale of 1.15 and width 207, position 0 is at x
			// = 0.575 × 207 = 119.025, and each further position adds 207 × 1.075 = 222.525. Y is
			// always half the card height.
			return new Vector3((f + 0.5f) * cardWidth + index * cardWidth * (1 + f), 0.5f * cardHeight, 0);
		}

		private bool IsLegendaryInPlay(Maybe<LegendaryIdentity> identity)
		{
			if (identity.HasValue)
			{
				var battlefieldMirror = IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror;
				foreach (var marcherAndLocation in battlefieldMirror.Things)
				{
					var aspect = marcherAndLocation.Marcher.MarcherAspect;
					// Only marchers on LeftTeam are checked; the team field is not consulted.
					if (aspect.MarcherStats.Marcher.Legendary.ValueEquals(identity.Value) &&
					    aspect.Team == TeamChoice.LeftTeam)
					{
						return true;
					}
				}
			}

			return false;
		}

		private void Update()
		{
			foreach (var cardSlot in cardSlots)
			{
                // Alpha drops by deltaTime / FailureFadeTime each frame; at 60 fps with 2 s that
                // is about 0.0083 per frame, clamped at 0.
                cardSlot.FailureAlpha =
					Math.Max(0, cardSlot.FailureAlpha - Time.deltaTime / FailureFadeTime);
			}

			pendingCards.RemoveWhere(cardHandle => !GetCardSlotByHandle(cardHandle).HasValue);

			for (int i = 0; i < cardSlots.Count; i++)
			{
				var cardSlot = cardSlots[i];
				var widget = cardSlot.CardWidget;


				// The overlay is hidden first and SetUIHandAlpha shows it again, so a card that
				// meets no condition shows no overlay.
				widget._uiHand.gameObject.SetActive(false);

				// The overlay keeps one status, checked in order: failure fade, pending, legendary
				// already in play, not enough action points. The cost colour is reset to white
				// only when none of them holds; the failure branch leaves it unchanged.
				if (cardSlot.FailureAlpha > 0)
				{
					SetUIHandAlpha(widget, cardSlot.FailureAlpha);
					widget._uiHandLabel.text = "无效\n的目标";
					widget._uiHand.spriteName = "UI_Hand_Failed_Empty";
					widget._uiHandLabel.transform.eulerAngles = Vector3.zero;
				}
				else
				{
					widget._uiHand.spriteName = "UI_Hand_Empty";
					widget._uiHandLabel.transform.eulerAngles = new Vector3(0,0,20.0f);

					if (pendingCards.Contains(cardSlot.CardInstance.CardHandle))
					{
						SetUIHandAlpha(widget, 1);
						widget._uiHandLabel.text = "等待出牌";
					}
					else if (IsLegendaryInPlay(cardSlot.CardInstance.LegendaryIdentity))
					{
						SetUIHandAlpha(widget, 1);
						widget._uiHandLabel.text = "已经在战场上";
					}
					else if (commands.AvailableActionPoints <
					         cardSlot.CardInstance.Cost.Or(0))
					{
						SetUIHandAlpha(widget, 1);
						widget._uiHandLabel.text = "石油不足";
						widget._cost.color = IW_Creator.Instance().GlobalConfig.NotEnoughAPCostColor;
					}
					else
					{
						widget._cost.color = Color.white;
					}
				}
			}
		}

		private void SetUIHandAlpha(IroncladWar_CardWidget cardWidget, float alpha)
		{
			// Only alpha changes; the sprite keeps its tint.
			var color = cardWidget._uiHand.color;
			color.a = alpha;
			cardWidget._uiHand.color = color;

			cardWidget._uiHand.gameObject.SetActive(true);
		}

        #region 换回来的牌
        public List<Transform> CardTransList;
        public Transform _lastCard;

        private bool _startHand = true;
        /// <summary>
        /// Base depth for hopping cards; see the hop branch in DescribeHand.
        /// </summary>
        private int _maxTimes = IW_GameConstants.MaximumHandSize;

        /// <summary>
        /// Gates card clicks during Guide22HowToPass; the click handler reads it.
        /// </summary>
        public bool Guide22HowToPassCanClick = true;

		#endregion

		/// <summary>
		/// Links one card instance to its widget and its animation and overlay state for as long as
		/// the card is in the hand.
		/// </summary>
		public sealed class CardSlot
		{
			public readonly IW_ICardInstance CardInstance;
			public float FailureAlpha;
			public int OldIndex;
			public bool IsDiscarded;
			public IroncladWar_CardWidget CardWidget;

			public CardSlot(IW_ICardInstance cardInstance, TeamChoice team)
			{
				CardInstance = cardInstance;
				// -1 marks a slot not yet placed, which also makes a new card's first slide start
				// one slot left of position 0.
				OldIndex = -1;
			}
		}
	}
}
