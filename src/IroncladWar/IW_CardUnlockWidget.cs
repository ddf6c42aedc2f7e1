/*
 * Drives the card unlock screen shown after a match, and the grid of unlockable cards in the
 * lobby. Unlock turns a report into a queue of page specs and shows the first page through
 * UnlockPageWidget; PageComplete, passed as the page callback, feeds the rest one at a time. When
 * the queue empties, two delayed calls close the pages, update the map, rebuild the grid and then
 * run the callback given to Init. The viewingUnlocks flag stops SetMission from rebuilding the
 * grid while pages are up, and the Compose overloads rebuild the grid from pooled card objects.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public sealed class IW_CardUnlockWidget : MonoBehaviour
	{
		/// <summary>
		/// Text and card list for one unlock page; each constructor fills the strings for one kind
		/// of page, and any field it does not set keeps its empty default.
		/// </summary>
		public sealed class UnlockPageSpec
		{
			public bool UpgradeMode;
			public string Title = string.Empty;
			public string Subtitle = string.Empty;
			public string Description = string.Empty;
			public string Subdescription = string.Empty;
			public IW_CardAndNum[] Unlocks = new IW_CardAndNum[0];

			public UnlockPageSpec(IW_MissionType mission, CardUnlockEvent unlockEvent, IW_CardAndNum[] unlocksAndIDs)
			{
				// Gauntlet missions get milestone wording and other missions get story wording; an
				// event not listed here leaves every string empty but still takes the cards.
				switch (unlockEvent)
				{
					case CardUnlockEvent.BeatMission:
						this.Title = mission.IsGauntletMission ? L._("GAUNTLET MATCH", null) : L._("恭喜您过关了!",null);
						this.Subtitle = L._("",null);
						this.Description = mission.IsGauntletMission ? L._("WIN GAUNTLET",null) : L._("以下是首次过关奖励的卡牌",null);
						this.Subdescription = mission.IsGauntletMission ? L._("WIN THE GAUNTLET MATCH", null) : L._("", null);
						break;
					case CardUnlockEvent.Challenge1:
						this.Title = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						this.Subtitle = L._("COMPLETE!",null);
						this.Description = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						break;
					case CardUnlockEvent.Challenge2:
						this.Title = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						this.Subtitle = L._("COMPLETE!",null);
						this.Description = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						break;
					case CardUnlockEvent.BeatPuzzle:
						this.Title = L._("PUZZLE",null);
						this.Subtitle = L._("SOLVED!",null);
						this.Description = L._("SOLVE PUZZLE",null);
						this.Subdescription = L._("SOLVE THE PUZZLE MATCH",null);
						break;
					case CardUnlockEvent.PlayPvP:
						this.Title = mission.NemesisAllowed ? L._("NEMESIS MATCH",null) : L._("SKIRMISH MATCH",null);
						this.Subtitle = L._("COMPLETE!",null);
						this.Description = mission.NemesisAllowed ? L._("PLAY NEMESIS",null) : L._("PLAY SKIRMISH",null);
						this.Subdescription = mission.NemesisAllowed ? L._("PLAY A NEMESIS MATCH WITH FRIENDS",null) : L._("PLAY A SKIRMISH MATCH WITH FRIENDS",null);
						break;
					case CardUnlockEvent.Challenge3:
						this.Title = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						this.Subtitle = L._("COMPLETE!",null);
						this.Description = mission.IsGauntletMission ? L._("MILESTONE",null) : L._("STORY CHALLENGE",null);
						break;
					case CardUnlockEvent.BeatGrudgeMatch:
						this.Title = L._("WAR! MATCH",null);
						this.Subtitle = L._("COMPLETE!",null);
						this.Description = L._("WIN WAR! MATCH",null);
						this.Subdescription = L._("WIN THE WAR! MATCH",null);
						break;
				}
				this.Unlocks = unlocksAndIDs;
			}

			/// <summary>
			/// A page for one quick skirmish reward card, built from the entry that matches the
			/// current win count.
			/// </summary>
			public UnlockPageSpec(IW_CardAndNum unlockAndID)
			{
				this.Title = L._("CHALLENGE",null);
				this.Subtitle = L._("COMPLETE!",null);
				this.Description =	L._("SKIRMISH CHALLENGE",null);
				this.Subdescription = L._("WIN A MATCH",null);
				this.Unlocks = new IW_CardAndNum[] { unlockAndID };
			}

			/// <summary>
			/// Builds an upgrade page. With predecessorCount 3 and upgradeCount 1, the list is
			/// three predecessor cards, two upgrade cards with Num -1 and one upgrade card with Num
			/// 0, six in all; with equal counts it is the predecessors followed by the upgrades.
			/// </summary>
			public UnlockPageSpec(IW_CardType predecessorCard, int predecessorCount, IW_CardType upgradeCard, int upgradeCount)
			{
				if (predecessorCount == upgradeCount)
				{
					this.Title = L._("UPGRADE",null);
					this.Subtitle = L._("COMPLETE!",null);
					this.Description = L._("CARD(S) UNLOCKED",null);
					this.Subdescription = upgradeCard.Name.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
				}
				else
				{
					this.Title = L._("ADDITIONAL CARDS",null);
					this.Subtitle = L._("UNLOCKED!",null);
					this.Description = L._("CARD(S) UNLOCKED",null);
					this.Subdescription = upgradeCard.Name.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
				}

				var unlocks = new List<IW_CardAndNum>(Enumerable.Repeat(new IW_CardAndNum(predecessorCard, -1), predecessorCount));
				if (upgradeCount != predecessorCount)
				{
					// upgradeCount must not exceed predecessorCount here, since Enumerable.Repeat
					// throws on a negative count.
					unlocks.AddRange(Enumerable.Repeat(new IW_CardAndNum(upgradeCard, -1), predecessorCount - upgradeCount));
				}
				unlocks.AddRange(Enumerable.Repeat(new IW_CardAndNum(upgradeCard, 0), upgradeCount));
				this.Unlocks = unlocks.ToArray();
				this.UpgradeMode = true;
			}
		}

		public IroncladWar_UnlockPageWidget UnlockPageWidget;
		public UIGrid CardUnlockGrid;
		/// <summary>
		/// Local scale applied to full cards spawned into the grid; placeholder thumbnails keep the
		/// prefab's scale.
		/// </summary>
		public Vector3 cardScale = new Vector3(0.6f,0.6f,1f);

		private System.Action onUnlocksComplete;
		private IW_MissionType currentLobbyMission;
		/// <summary>
		/// While true, SetMission only records the mission and leaves the grid as it was built for
		/// the unlock pages.
		/// </summary>
		private bool viewingUnlocks;
		/// <summary>
		/// Once set by SetQuickSkirmishUnlocks, the end of the unlock flow rebuilds the quick
		/// skirmish grid instead of the mission grid.
		/// </summary>
		private bool supportsQuickSkirmishOnly;

		/// <summary>
		/// Pages still to show; Unlock replaces the queue and PageComplete drains it.
		/// </summary>
		private Queue<UnlockPageSpec> _unlockPageSpecQueue = new Queue<UnlockPageSpec>();
		/// <summary>
		/// Placeholder thumbnails keyed by card Num, refilled on each grid rebuild; a repeated Num
		/// keeps only the last thumbnail.
		/// </summary>
		public Dictionary<int, Transform> UnlockCardHandles = new Dictionary<int, Transform>();

		/// <summary>
		/// Stores the callback that runs when the unlock flow ends or has nothing to show; it must
		/// be set before Unlock, which calls it.
		/// </summary>
		public void Init(System.Action onUnlocksComplete, bool useCompactLayout=false)
		{
			this.onUnlocksComplete = onUnlocksComplete;

			// Sometimes these unlock pages stick around in the battle room, even 
			// though they've been destroyed in the battle room.
			UnlockPageWidget.gameObject.SetActive(false);
		}


		/// <summary>
		/// Records the lobby mission and, unless unlock pages are showing, rebuilds the grid for
		/// it.
		/// </summary>
		public void SetMission(IW_MissionType mission)
		{
			this.currentLobbyMission = mission;

			if (!this.viewingUnlocks)
			{
				this.Compose(this.currentLobbyMission);
			}
		}

		/// <summary>
		/// Shows the quick skirmish reward cards, face up for wins already seen. A newly won card
		/// is left out of the visible count so it draws as a placeholder: with four wins on the
		/// profile and this report marking a new one, winCount is 3, so cards 0 to 2 are full and
		/// later ones are empty.
		/// </summary>
		public void SetQuickSkirmishUnlocks(Maybe<IW_CardUnlockReport> cardUnlockReport)
		{
			var isNewWin = cardUnlockReport.HasValue && cardUnlockReport.Value.UnlockedQuickSkirmishCard;
			var winCount = (IW_GameGlobal.CurrentProfile.Slot.GetQuickSkirmishWinCount() - (isNewWin ? 1 : 0));

			this.Compose(new IW_CardUnlockSet[] {IW_QuickSkirmishUnlocks.All}, winCount);
			this.supportsQuickSkirmishOnly = true;
		}


		/// <summary>
		/// Starts the unlock flow for a finished match. Pages are queued in a fixed order: one per
		/// unlock event, then the quick skirmish card, then one per upgrade.
		/// </summary>
		public void Unlock(IW_CardUnlockReport unlocks)
		{
			// With nothing earned, the lobby callback runs at once, and only a win also clears the
			// lobby's mission selection.
			if (unlocks.Unlocks.Count == 0 && unlocks.Upgrades.Count == 0  && !unlocks.UnlockedQuickSkirmishCard)
			{
				// Nothing to do! Just jump back to the lobby.
				this.onUnlocksComplete();


				if (unlocks.IsWin) //cancel the current selection only for win situation.
					IW_Creator.Instance ().LobbyWidget.DeselectMission (fromOnExitUnlockPage: true);
				return;
			}

			// Set before SetMission so that call only stores the mission; the grid for this report
			// is composed further down.
			this.viewingUnlocks = true;

			// Both the widget and its page child are switched on here; PageComplete switches both
			// off at the end.
			this.gameObject.SetActive(true);
			this.UnlockPageWidget.gameObject.SetActive(true);
			var cfg = IW_Creator.Instance().GlobalConfig;

            // Hack! Set mission detail to a twn end mission
            IW_Creator.Instance().LobbyWidget.SetMissionDetailToTwnEnd();

			// Make this mission current.
            SetMission(unlocks.Mission);

			// Build the IW_CardUnlockWidget.UnlockPageSpec queue.
			this._unlockPageSpecQueue = new Queue<UnlockPageSpec>();
			// Events for which the mission lists no cards get no page.
			foreach (var unlockEvent in unlocks.Unlocks)
			{
				var unlockAndIDs = unlocks.Mission.GetCardsWithIDsUnlockedByUnlockEvent(unlockEvent);
				Verify.Expect(unlockAndIDs.Length >  0, string.Format("CardUnlockEvent has no cards associated with it for this mission: '{0}', {1}", unlocks.Mission.Name, unlockEvent));
				if (unlockAndIDs.Length > 0)
				{
					var spec = new UnlockPageSpec(unlocks.Mission, unlockEvent, unlockAndIDs);
					this._unlockPageSpecQueue.Enqueue(spec);
				}
			}

			// Only wins within the reward list earn a page, and the card shown is the one at win
			// count minus one, so a third win shows entry 2.
			var isQuickSkirmishUnlock = unlocks.UnlockedQuickSkirmishCard && IW_GameGlobal.CurrentProfile.Slot.GetQuickSkirmishWinCount() <= IW_QuickSkirmishUnlocks.CardsAndIDs.Length;
			if (isQuickSkirmishUnlock)
			{
				var spec = new UnlockPageSpec(IW_QuickSkirmishUnlocks.CardsAndIDs[IW_GameGlobal.CurrentProfile.Slot.GetQuickSkirmishWinCount() - 1]);
				this._unlockPageSpecQueue.Enqueue(spec);
			}

			foreach (var upgradePair in unlocks.Upgrades)
			{
				// Each upgrade page compares the card's total count with how many of its upgraded
				// cards are newly unlocked; the key card must carry an Upgrade.
				var spec = new UnlockPageSpec(upgradePair.Key, upgradePair.Value.TotalCardCount, upgradePair.Key.Upgrade.Value.UpgradedCard, upgradePair.Value.NewlyUnlockedCount);
            	this._unlockPageSpecQueue.Enqueue(spec);
			}


			// If every candidate was skipped, the flow ends here: the pages are hidden and the
			// lobby mission grid is restored.
			if (this._unlockPageSpecQueue.Any())
			{
				if (isQuickSkirmishUnlock)
				{
					SetQuickSkirmishUnlocks(unlocks);
				}
				else
				{
					// The grid shows the mission's BeatMission cards, drawn as placeholders if
					// this report includes BeatMission.
					this.Compose(unlocks.Mission, unlocks.Unlocks);
				}
				// The first page is taken off the queue here, so PageComplete only sees the
				// remaining ones.
				var initialSpec = this._unlockPageSpecQueue.Dequeue();

				IW_Creator.Instance().LobbyWidget.OnEnterUnlockPage(); //this is to make the rotation to the zoom-in as smooth transition as possibly
				// PageComplete is passed as the callback, so each finished page pulls the next one
				// from the queue.
				this.UnlockPageWidget.Init(initialSpec, this.PageComplete, this);
			}
			else
			{ 
				this.viewingUnlocks = false;
				this.UnlockPageWidget.gameObject.SetActive(false);
				this.Compose(this.currentLobbyMission);
				this.onUnlocksComplete();
			}
		}

		/// <summary>
		/// Shows the next queued page, or after the last one closes the screen. Closing waits 0.5
		/// seconds, then waits again for the lobby's map tween before it updates map icons, clears
		/// viewingUnlocks, rebuilds the grid and calls the lobby callback, so the callback runs
		/// only after the map has finished turning.
		/// </summary>
		private void PageComplete()
		{
			if (this._unlockPageSpecQueue.Count > 0)
    		{
				// Dequeue the next page and init it.
				var spec = this._unlockPageSpecQueue.Dequeue();
				this.UnlockPageWidget.Init(spec, this.PageComplete, this);
			}
			else
			{
                LeanTween.delayedCall(0.5f, (() =>
                {
                    // Now that all of our unlocks have been animated in, we need to hide all
                    // of our unlock gameObjects and then we can reset the CardUnlockWidget.

                    // Disable this CardUnlockWidget, which will blow away our unlock gameObjects.
                    this.gameObject.SetActive(false);
                    this.UnlockPageWidget.gameObject.SetActive(false);

                    IW_Creator.Instance().LobbyWidget.OnExitUnlockPage(); //this is to make the rotation to the zoom-out as smooth transition as possibly
					LeanTween.delayedCall(IW_Creator.Instance().LobbyWidget._campainMapTweenDuration, () => //wait for the rotation the finish
					{
                    	IW_Creator.Instance().LobbyWidget.SetNewlyClearedMapIconSprite();

						IW_Creator.Instance().LobbyWidget.BuildNewlyUnlockedMapIconPathScene();

						//rebuild our unlock gameObjects and update Card Set
						this.viewingUnlocks = false;

						if (this.supportsQuickSkirmishOnly)
						{
							this.SetQuickSkirmishUnlocks(Maybe.Nothing);
						}
						else
						{
							this.Compose(this.currentLobbyMission);
						}
						this.onUnlocksComplete();		//tell the lobby we're done
					});



                }));
			}
		}
			
		/// <summary>
		/// Builds a one-set grid of the mission's BeatMission cards. They draw as placeholders when
		/// the mission is not yet beaten or was just beaten in this report, and face up only when
		/// it was beaten earlier.
		/// </summary>
		private void Compose(IW_MissionType mission, List<CardUnlockEvent> newlyUnlockedEvents=null)
		{
			var unlocks = new List<IW_CardUnlockSet>();

			var beat = mission.MissionIsBeaten(IW_GameGlobal.CurrentProfile.Slot);
            var showEmptyBeaten = !beat || (newlyUnlockedEvents != null && newlyUnlockedEvents.Contains(CardUnlockEvent.BeatMission));
			var unlocksAndIDs = mission.GetCardsWithIDsUnlockedByUnlockEvent(CardUnlockEvent.BeatMission);
			var unlock = new IW_CardUnlockSet(String.Empty, Maybe.Nothing, showEmptyBeaten, unlocksAndIDs);

			unlocks.Add(unlock);

			this.Compose(unlocks, -1, beat);
		}

		/// <summary>
		/// Wraps the mission's cards for one event in a set, or gives Nothing when the event has no
		/// cards.
		/// </summary>
		private Maybe<IW_CardUnlockSet> GetCardSetsFor(IW_MissionType mission, CardUnlockEvent unlockEvent, bool drawEmpty, string title, Maybe<string> subtitle)
		{
			var cardsUnlocked = mission.GetCardsWithIDsUnlockedByUnlockEvent(unlockEvent);
			if (cardsUnlocked.Length < 1)   return Maybe.Nothing;
			return new Maybe<IW_CardUnlockSet>(new IW_CardUnlockSet(title, subtitle, drawEmpty, cardsUnlocked));
		}

		/// <summary>
		/// Rebuilds the grid: it clears the handles, returns the old children to the pool, then
		/// spawns one object per card. A card is a placeholder when its set draws empty or its
		/// index reaches visibleCount, and a negative visibleCount sets no limit; with visibleCount
		/// 2, indices 0 and 1 are full cards and 2 onward are placeholders.
		/// </summary>
		private void Compose(IEnumerable<IW_CardUnlockSet> unlocks, int visibleCount, bool missionIsBeaten = false)
		{
			var poolName = IW_GameConstants._uiTmpPoolName;
			this.UnlockCardHandles.Clear();
			Utility.DespawnChildren(poolName, CardUnlockGrid.transform);
			foreach (var set in unlocks)
			{
				var cards = set.Cards;
				var drawEmpty = set.DrawEmpty;
				for (var i = 0; i < cards.Length; i += 1)
				{
					var unlock = cards[i];

					if (drawEmpty || (visibleCount >= 0 && i >= visibleCount))
					{
						var handle = new PushpinHandle();
					
						// Make emtpy card
						var emptyCard = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform> (IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_ThumbnailCard);
						var thumbnailCard = Utility.Spawn(poolName, emptyCard , CardUnlockGrid.transform);
						UnlockCardHandles[unlock.Num] = thumbnailCard;
						// Show card suit
						var cardSuit = thumbnailCard.Find("CardSuit");
						var CardSuitLabel = cardSuit.GetComponent<UILabel>();
						// Labels the placeholder by suit; any other suit keeps the prefab's label
						// text.
						switch (unlock.Card.Suit) {
							case CardSuit.Action:
								CardSuitLabel.text = "战术";
								break;
							case CardSuit.Infantry:
								CardSuitLabel.text = "士兵";
								break;
							case CardSuit.Ironclad:
								CardSuitLabel.text = "机甲";
								break;
							case CardSuit.Part:
								CardSuitLabel.text = "装备";
								break;
						}
					}
					else
					{
						var fullCard = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform> (IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
						var holderTrans = Utility.Spawn(poolName, fullCard, CardUnlockGrid.transform);
						holderTrans.localScale = cardScale;
						var holder = holderTrans.GetComponent<IroncladWar_CardWidget>();
						holder.Init(unlock.Card, CardSize.Full);

						// UIEventListener.Get adds the listener if it is absent, so destroying
						// what it returns leaves the grid card without one.
						UnityEngine.Object.Destroy(UIEventListener.Get(holderTrans.gameObject));
					}
				}
				// Runs after each set's cards are added, not once at the end.
				CardUnlockGrid.Reposition();
			}
		}

	} // end class IW_CardUnlockWidget
} // end namespace IroncladWar
