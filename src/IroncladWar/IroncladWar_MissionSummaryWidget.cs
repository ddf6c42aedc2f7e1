/*
 * Drives the end-of-battle summary screen. Init stores the battle mode, the optional post-battle
 * report and the continue callback, then after a delay calls ShowResult. ShowResult classifies the
 * outcome with DetermineMatchResult and shows the win, loss or stalemate panel. A win updates
 * tutorial-guide progress, counts repeat clears per mission, pays coins and plays a chain of
 * nested LeanTween callbacks whose last step registers the continue handler; loss and stalemate
 * fade in their labels and then register it. RegisterContinue pulses the continue label and on
 * click runs the stored callback, while ShowHide switches between the continue button and the
 * exit, hint and store buttons.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Serialization;
using Impeller;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public class IroncladWar_MissionSummaryWidget : MonoBehaviour
	{
		public float winTextTweenScale = 3f;
		public float winTextTweenTime = 0.5f;
		public LeanTweenType winTextTweenType = LeanTweenType.easeOutBack;
		
		public float turnTextTweenTime = 0.5f;
		[SerializeField]
		private float awardBonusTweenTime = 0.2f;
		public LeanTweenType turnTextTweenType = LeanTweenType.easeInOutQuad;
		
		public float turnNOLabelTweenTime = 0.5f;
		[SerializeField]
        private UILabel awardTimes;
		[SerializeField]
        private Transform awardBonus;
		[SerializeField]
        private Transform noBonus;
        [SerializeField]
        private GameObject _coinText;
        [SerializeField]
        private UILabel _coinNoLabel;
        [SerializeField]
        private GameObject _extraText;
        [SerializeField]
        private UILabel _extraNoLabel;
        [SerializeField]
        private GameObject _noExtraText;
        [SerializeField]
        private GameObject viewHint;
        [SerializeField]
        private GameObject exitButton;
        [SerializeField]
        private GameObject gotoStore;

		public GameObject continueButton;
		
		/// <summary>
		/// Source of the battlefield mirror (mission, turn progress) and quick-skirmish flags read
		/// throughout ShowResult and DetermineMatchResult.
		/// </summary>
		IW_BattleMode battleMode;
		
		/// <summary>
		/// Invoked from the continue button's click handler, before any per-result afterClick
		/// action.
		/// </summary>
		System.Action missionSummaryContinue;
		/// <summary>
		/// Set in ShowResult; when true, the continue click restarts the mission's music in a loop.
		/// </summary>
		bool restartMusicWhenExiting;
		
		Maybe<IW_PostBattleReport> postBattleReport;
		
		public TweenAlpha backgroundTwn;
		
		public GameObject win;
		public GameObject loss;
		public GameObject stalemate;
		
		public GameObject winText;
		public GameObject turnText;
		public Transform turnTextStart;
		public Transform turnTextEnd;
		public UILabel turnNOLabel;
		
		public float lossTweenTime = 0.5f;
		public float stalemateTweenTime = 0.5f;
		public float continueLabelTweenTime = 1f;

		public UILabel lossLabel;
		public UILabel lostHintLabel;
		public UILabel stalemateLabel;
		public UILabel stalemateHintLabel;
		public UILabel continueLabel;
		/// <summary>
		/// Looping ping-pong tween on the continue label, kept so ShowResult and the continue click
		/// can cancel it.
		/// </summary>
		LTDescr continueLabelTwn;

		public GameObject testEgg;
		
		float paperStartY;

        IW_Creator _creator ;
        [SerializeField]
        private float giftWidgetDelayTime = 0.5f;
		/// <summary>
		/// Callback for LeanTween.value: the tweened float is truncated to an int, so 2.9 displays
		/// as 2.
		/// </summary>
		void UpdateTurnNO(float turnNO) {
			turnNOLabel.text = ((int)turnNO).ToString();
		}
		/// <summary>
		/// Shows the coin counter with a leading plus, e.g. 37.6 becomes "+37".
		/// </summary>
		void UpdateCoinNO(float coinNO) {
               
			_coinNoLabel.text = "+" + ((int)coinNO).ToString();
		}
        void UpdateExtraNO(float extraNO)
        {

            _extraNoLabel.text = "+" + ((int)extraNO).ToString();
        }
		/// <summary>
		/// Resets the global time scale to 1 and marks the recommendation view as allowed in the
		/// saved profile before storing the battle state and scheduling the result display.
		/// </summary>
		public void Init(IW_BattleMode battleMode, Maybe<IW_PostBattleReport> postBattleReport, IW_CardUnlockReport unlockReport, 
		                 System.Action missionSummaryContinue)
		{
            _creator = IW_Creator.Instance();
            _creator.GlobalConfig.timeScale = 1f;
            IW_GameGlobal.CurrentProfile.Slot.CanViewRecommend = true;
            IW_GameGlobal.CurrentProfile.Save();
            
			this.battleMode = battleMode;
			this.postBattleReport = postBattleReport;
			this.missionSummaryContinue = missionSummaryContinue;

			// Clears any handler from a previous showing so the continue button does nothing until
			// RegisterContinue installs a new one.
			UIEventListener.Get(continueButton).onClick = null;
			// The test object re-runs ShowResult on click, which resets the panels and replays the
			// whole result animation.
			UIEventListener.Get(testEgg).onClick = (a) => {
				ShowResult();	
			};


			// Only a win waits for the mission's waitTime; loss and stalemate are shown after a
			// zero delay.
			float waitTime = 0f;
			var matchResult = DetermineMatchResult();
			if (matchResult == MatchResult.Win)
				waitTime = battleMode.battlefieldMirror.Mission.waitTime;
			LeanTween.delayedCall(waitTime, () =>
      {
          ShowResult();
      });
		}

	/// <summary>
	/// With b true (loss) the continue label is hidden and the continue button's collider disabled,
	/// so only the exit, hint and store buttons respond; with b false the continue button is usable
	/// again.
	/// </summary>
	private void ShowHide( bool b)
    {
          continueLabel.gameObject.SetActive(!b);
          continueButton.GetComponent<BoxCollider>().enabled = !b;

          
          if (b)
          {
              // Copies whatever click handler the continue button has at this moment, so
              // RegisterContinue must run before ShowHide(true); otherwise the exit button would
              // get the null handler set in Init.
              UIEventListener.Get(exitButton).onClick = UIEventListener.Get(continueButton).onClick;
              UIEventListener.Get(viewHint).onClick = (a) =>
                  {
                      IW_MissionType mission = _creator.BattlefieldWidget.BattlefieldMirror.Mission;
                      _creator.RecommendDeckWidget.Init(mission);
                      _creator.LobbyWidget.ShowRecommendButton(mission);
                  };
              UIEventListener.Get(gotoStore).onClick = (a) =>
              { 
                  _creator.StoreWidget.ShowBuyPage(0,null,false,true);
              };
          }
      }

        /// <summary>
        /// Registers the win continue handler; on click, if the current guide step is Guide19 or
        /// Guide37, that step is saved as the profile's guide position. ShowHide(false) then makes
        /// the continue button clickable.
        /// </summary>
        void RegisterWinContinue(MatchResult matchResult)
        {
            RegisterContinue(() =>
            {
                switch (_creator.GuideWidget.CurrentGuide)
                {
                    case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
                    case IroncladWar_GuideWidget.GuideName.Guide37FinalHint:
                        IW_GameGlobal.CurrentProfile.Slot.guid = _creator.GuideWidget.CurrentGuide;
                        IW_GameGlobal.CurrentProfile.Save();
                        break;
                }
            }, matchResult);
            ShowHide(false);
        }

		
		
		/// <summary>
		/// Replays from a clean state: every result panel is hidden and any earlier continue pulse
		/// is cancelled before the outcome-specific setup, so calling it twice does not stack
		/// pulses.
		/// </summary>
		void ShowResult() {
			base.gameObject.SetActive(true);
			backgroundTwn.enabled = true;
			backgroundTwn.ResetToBeginning();
			
			win.SetActive(false);
			loss.SetActive(false);
			stalemate.SetActive(false);
			continueLabel.gameObject.SetActive(false);
			if (continueLabelTwn != null) continueLabelTwn.cancel();
			
			var matchResult = DetermineMatchResult();
			string text = string.Empty;
			// The tutorial failure hint text is filled only when the report asks for it and the
			// mission has tutorial data; it is shown later in the loss or stalemate hint label.
			if (postBattleReport.HasValue && postBattleReport.Value.ShowTutorialFailureHint)
			{
				if (battleMode.battlefieldMirror.Mission.Tutorial.HasValue)
				{
					text = battleMode.battlefieldMirror.Mission.Tutorial.Value.HintToShowUponFailure;	
				}
				else
				{
					Debug.LogError("cannot show tutorial hint; this is not a tutorial");	
				}
				IW_GameGlobal.MusicController.Interrupt(Music.InterludeTie, true);
			}
			
			
			switch (matchResult) {
			case MatchResult.Win:
				
                // The mission's position in the main campaign list is reported to the analytics
                // service as the level id.
                int missionIdx = IW_CampaignTypes.Main.Missions.IndexOf(battleMode.battlefieldMirror.Mission).Value;
                Umeng.GA.FinishLevel(missionIdx.ToString());

                // In guide mode, finishing a specific campaign mission at a specific guide step
                // advances the saved guide position; for example, winning main mission index 2 at
                // step Guide64 or Guide65 stores Guide66.
                if(_creator.GlobalConfig.GuideMode)
                {
                    switch(_creator.GuideWidget.CurrentGuide)
                    {
                        case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
                            if (battleMode.battlefieldMirror.Mission == IW_CampaignTypes.Main.Missions[0])
                            {
                                GameObject.Destroy(_creator.GuideWidget.GuideWidgetTrans.Find("FirstMissionTarget").gameObject);

                                IW_GameGlobal.CurrentProfile.Slot.guid = _creator.GuideWidget.CurrentGuide;
                                IW_GameGlobal.CurrentProfile.Save();
                            }
                            break;
                        case IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck:
                        case IroncladWar_GuideWidget.GuideName.Guide65StartGame3:
                            if(battleMode.battlefieldMirror.Mission  == IW_CampaignTypes.Main.Missions[2])
                            {
                                IW_GameGlobal.CurrentProfile.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionComplete;
                                IW_GameGlobal.CurrentProfile.Save();
                            }
                            break;
                        case IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess:
                            if (battleMode.battlefieldMirror.Mission == IW_CampaignTypes.Main.Missions[3])
                            {
                                IW_GameGlobal.CurrentProfile.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide84FourthMissionComplete;
                                IW_GameGlobal.CurrentProfile.Save();
                            }
                            break;
                        case IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother:
                            if (battleMode.battlefieldMirror.Mission ==IW_CampaignTypes.Main.Missions[4])
                            {
                                IW_GameGlobal.CurrentProfile.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide94FifthMissionComplete;
                                IW_GameGlobal.CurrentProfile.Save();
                            }
                            break;


                    }
                }

                // Every reward widget starts hidden and is revealed step by step by the tween
                // chain below.
                turnText.SetActive(false);
                turnNOLabel.gameObject.SetActive(false);
                _coinText.SetActive(false);
                _extraText.SetActive(false);
                _noExtraText.SetActive(false);
                exitButton.SetActive(false);
                viewHint.SetActive(false);
                gotoStore.SetActive(false);
                _coinNoLabel.gameObject.SetActive(false);
                _extraNoLabel.gameObject.SetActive(false);
                awardBonus.gameObject.SetActive(false);
                noBonus.gameObject.SetActive(false);

                _coinNoLabel.text = "0";
                _extraNoLabel.text = "0";

                // Clears the flag that Init set to true, and saves.
                IW_GameGlobal.CurrentProfile.Slot.CanViewRecommend = false;
                IW_GameGlobal.CurrentProfile.Save();


                //定制获得的金币额
                int goldreward = battleMode.battlefieldMirror.Mission.BasicAward;

                // Increments this mission's clear count in the profile; a first clear starts from
                // 0 (TryGetValue's default), is added as 1, then written again with the same
                // value.
                int times = 0;
                if (IW_GameGlobal.CurrentProfile.Slot.MissionAndGetAwardTimes.TryGetValue(battleMode.battlefieldMirror.Mission, out times))
                {

                    times += 1;
                }
                else
                {
   
                    times += 1;
                    IW_GameGlobal.CurrentProfile.Slot.MissionAndGetAwardTimes.Add(battleMode.battlefieldMirror.Mission, times);
                }
                IW_GameGlobal.CurrentProfile.Slot.MissionAndGetAwardTimes[battleMode.battlefieldMirror.Mission] = times;

                IW_GameGlobal.CurrentProfile.Save();
                // With MaxAwardTimes 3, the first three clears pay coins and the fourth (times 4)
                // does not. The extra award needs the win on or before the trigger turn, e.g. turn
                // 8 with condition 10 qualifies.
                bool CanGetAward = times <= battleMode.battlefieldMirror.Mission.MaxAwardTimes;
                bool CanGetExtraAward = battleMode.battlefieldMirror.CurrentTurnProgress.TurnNumber <= battleMode.battlefieldMirror.Mission.ExtraAwardTriggerCondition;
                IW_MissionType nMission = battleMode.battlefieldMirror.Mission;
                if (CanGetAward)
                {
                    _coinNoLabel.gameObject.SetActive(true);
                    _coinText.SetActive(true);
                    if (CanGetExtraAward)
                    {
                        _extraNoLabel.gameObject.SetActive(true);
                        _extraText.SetActive(true);
                        _noExtraText.SetActive(false);
                        goldreward += battleMode.battlefieldMirror.Mission.ExtraAward;
                    }
                    else
                    {
                        _noExtraText.SetActive(true);
                        // When the extra award was missed, this label states the turn limit that
                        // would have earned it.
                        _noExtraText.GetComponent<UILabel>().text = "时间<=" + battleMode.battlefieldMirror.Mission.ExtraAwardTriggerCondition + "回合将获得额外奖励";
                    }

                    // Coins are added once, immediately: BasicAward plus ExtraAward when earned.
                    // The later count-ups only animate the two parts separately.
                    _creator.GlobalConfig.AddCoin(goldreward);
                    awardTimes.text = "第" + times.ToString() + "/" + nMission.MaxAwardTimes + "次过关";

                }
                else
                {
                    awardTimes.text = "第" + times + "次过关";
                }

                win.SetActive(true);


                // The win title starts at winTextTweenScale (3 by default) times normal size and
                // eases down to 1; the rest of the sequence starts only when this finishes.
                winText.transform.localScale = Vector3.one * winTextTweenScale;
                LeanTween.scale(winText, Vector3.one, winTextTweenTime).setEase(winTextTweenType).onComplete = () =>
                {

                    turnText.SetActive(true);
                    turnText.transform.localPosition = turnTextStart.localPosition;

                    // Puts the reward block at the turn text's start x while keeping its own y, so
                    // the later move to turnTextEnd slides it sideways in line with the turn text.
                    Vector3 awardBonusPos = turnTextStart.localPosition;
                    awardBonusPos.y = awardBonus.transform.localPosition.y;
                    awardBonus.transform.localPosition = awardBonusPos;
                    LeanTween.moveLocal(turnText, turnTextEnd.transform.localPosition, turnTextTweenTime).setEase(turnTextTweenType).onComplete = () =>
                    {

                        turnNOLabel.gameObject.SetActive(true);

                        int turnNO = battleMode.battlefieldMirror.CurrentTurnProgress.TurnNumber;
                        // Starts the display at 0 before the count-up to the battle's final turn
                        // number.
                        UpdateTurnNO(0);

                        LeanTween.value(turnNOLabel.gameObject, UpdateTurnNO, 0, turnNO, turnNOLabelTweenTime).onComplete = () =>
                        {
                            // Target is turnTextEnd's x with the reward block's current y,
                            // matching the sideways slide set up above.
                            Vector3 awardLocalPos = turnTextEnd.transform.localPosition;
                            awardLocalPos.y = awardBonus.localPosition.y;
                            awardBonus.gameObject.SetActive(true);

                            // Past the award limit, the bonus area shows a message with
                            // MaxAwardTimes instead of coin numbers.
                            if (!CanGetAward)
                            {
                                noBonus.GetComponent<UILabel>().text = string.Format("过关超过{0}次，无奖励", battleMode.battlefieldMirror.Mission.MaxAwardTimes);
                                noBonus.gameObject.SetActive(true);
                            }


                            LeanTween.moveLocal(awardBonus.gameObject, awardLocalPos, awardBonusTweenTime).setEase(turnTextTweenType).onComplete = () =>
                            {
                                if (CanGetAward)
                                {
                                    //显示金币
                                    _coinNoLabel.gameObject.SetActive(true);
                                    UpdateCoinNO(0);
                                    // Counts up to BasicAward only; the extra amount gets its own
                                    // counter. Nothing waits on this tween's completion.
                                    LeanTween.value(_coinNoLabel.gameObject, UpdateCoinNO, 0, battleMode.battlefieldMirror.Mission.BasicAward, turnNOLabelTweenTime).onComplete = () =>
                                    {
                                    };
                                    // The continue handler is registered after the extra count-up
                                    // finishes when an extra award was earned, otherwise
                                    // immediately after the reward block arrives.
                                    if (CanGetExtraAward)
                                    {
                                        _extraNoLabel.gameObject.SetActive(true);
                                        UpdateExtraNO(0);
                                        LeanTween.value(_extraNoLabel.gameObject, UpdateExtraNO, 0, battleMode.battlefieldMirror.Mission.ExtraAward, turnNOLabelTweenTime).onComplete = () =>
                                        {
                                            RegisterWinContinue(matchResult);
                                        };
                                    }
                                    else
                                    {
                                        RegisterWinContinue(matchResult);
                                    }

                                }
                                else
                                {
                                    RegisterWinContinue(matchResult);
                                }


                            };

                        };


                    };
                };

				// True only when a post-mission story exists and fades out music while it is
				// viewed; the negated value is passed to Interrupt, and the flag is read again on
				// continue.
				restartMusicWhenExiting = postBattleReport.HasValue && postBattleReport.Value.StoryToShowAfterMission.HasValue && postBattleReport.Value.StoryToShowAfterMission.Value.FadeOutMusicWhileViewing;
				IW_GameGlobal.MusicController.Interrupt(Music.InterludeWin, !restartMusicWhenExiting);
				break;
			case MatchResult.Loss:
                int missionIdx2 = IW_CampaignTypes.Main.Missions.IndexOf(battleMode.battlefieldMirror.Mission).Value;
                Umeng.GA.FailLevel(missionIdx2.ToString());
				
			    // A loss shows the exit, hint and store buttons, which ShowHide(true) wires up
			    // after the fade.
			    exitButton.SetActive(true);
				viewHint.SetActive(true);
				gotoStore.SetActive(true);
				
				loss.SetActive(true);
				lostHintLabel.text = text;
				
				// Fades the loss title and hint from alpha 0 to 1; everything after it waits for
				// completion.
				LeanTween.value(base.gameObject, UpdateLossAlpha, 0f, 1f, lossTweenTime).onComplete = () =>
				{
					
					    // Offers the mission's gift widget after giftWidgetDelayTime, but only if
					    // the mission has a gift and the profile has not yet recorded it for this
					    // mission.
					    if (battleMode.battlefieldMirror.Mission.HaveRMBGift && !IW_GameGlobal.CurrentProfile.Slot.MissionAndGetGift.Contains(battleMode.battlefieldMirror.Mission)&&matchResult!=MatchResult.Win)
					    {
						    LeanTween.delayedCall(giftWidgetDelayTime, new System.Action(() =>{ _creator.GiftWidget.Show(battleMode.battlefieldMirror.Mission, () => {}); }));
						    
						
					    }
					
					    // No afterClick on loss; RegisterContinue must precede ShowHide(true) so
					    // the exit button inherits this handler.
					    RegisterContinue(null, matchResult);
					    ShowHide(true);
					
				};

			
				// A loss never restarts mission music on continue.
				restartMusicWhenExiting = false;
				IW_GameGlobal.MusicController.Interrupt(Music.InterludeTie, !restartMusicWhenExiting);
				break;
			case MatchResult.Stalemate:
                int missionIdx3 = IW_CampaignTypes.Main.Missions.IndexOf(battleMode.battlefieldMirror.Mission).Value;
                Umeng.GA.FailLevel(missionIdx3.ToString());

				exitButton.SetActive(false);
				viewHint.SetActive(false);
				gotoStore.SetActive(false);
				
				stalemate.SetActive(true);
				stalemateHintLabel.text = text;

				// The stalemate labels fade in over lossTweenTime, and the continue handler is
				// registered only after that.
				LeanTween.value(base.gameObject, UpdateStalemateAlpha, 0f, 1f, lossTweenTime).onComplete = () =>
				{
				    // If the guide is still at Guide19 when continuing from a stalemate, the guide
				    // overlay is shown again, pointed at the first child of the lobby's third
				    // frame pivot, and the lobby's start button parent is reset.
				    RegisterContinue(() =>
				    {
				        var guide = _creator.GuideWidget;
				        switch (guide.CurrentGuide)
				        {
				            case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
                                guide.GuideWidgetGo.SetActive(true);
                                guide.CreateGuide(IroncladWar_GuideWidget.GuideName.Guide3StartGame1, _creator.LobbyWidget._framePivots[2].GetChild(0));
                                _creator.LobbyWidget.SetStartOrCannotParent();
				                break;
                            case IroncladWar_GuideWidget.GuideName.Guide37FinalHint:
				                break;
				        }
				    }, matchResult);

                    ShowHide(false);
					
				};
				break;
			}
		}
		
		
		void UpdateLossAlpha(float alpha) {
			lossLabel.alpha = alpha;
			lostHintLabel.alpha = alpha;
			
		}
		void UpdateStalemateAlpha(float alpha) {
			stalemateLabel.alpha = alpha;
			stalemateHintLabel.alpha = alpha;
		}
		
		void UpdateContinueAlpha(float alpha) {
			continueLabel.alpha = alpha;
		}
		
		
        /// <summary>
        /// Resets the continue label to transparent and starts a ping-pong fade between 0 and 1
        /// lasting continueLabelTweenTime per leg. It then replaces the continue button's click
        /// handler, so only the latest registration is active.
        /// </summary>
        void RegisterContinue(System.Action afterClick = null, MatchResult matchResult = MatchResult.Win)
        {
            UpdateContinueAlpha(0f);
            continueLabelTwn = LeanTween.value(continueLabel.gameObject, UpdateContinueAlpha, 0f, 1f, continueLabelTweenTime).setLoopType(LeanTweenType.pingPong);
            UIEventListener.Get(continueButton).onClick = (a) =>
            {

                Sounds.UI.Click.All.PlayRandom();
                // Stops the pulse first so it does not keep driving the label after the screen
                // moves on.
                continueLabelTwn.cancel();

                if (restartMusicWhenExiting)
                    IW_GameGlobal.MusicController.Play(battleMode.battlefieldMirror.Mission.Music, loop: true);
                // The stored continue callback always runs before the result-specific afterClick
                // action.
                missionSummaryContinue();

                if (afterClick != null)
                {
                    afterClick();
                }
            };
        }
		
		/// <summary>
		/// A report with a winning team decides win or loss by comparing it to your team. A quick
		/// skirmish without a report counts as a loss only if a goodbye message was initiated, and
		/// as a win otherwise. Every other case, including a report with no winning team, is a
		/// stalemate.
		/// </summary>
		public MatchResult DetermineMatchResult() {
			if (postBattleReport.HasValue && postBattleReport.Value.WinningTeam.HasValue 
				&& postBattleReport.Value.WinningTeam.Value == postBattleReport.Value.YourTeam)
				return MatchResult.Win;
			
			if (postBattleReport.HasValue && postBattleReport.Value.WinningTeam.HasValue 
				&& postBattleReport.Value.WinningTeam.Value != postBattleReport.Value.YourTeam)
				return MatchResult.Loss;
			
			if (battleMode.isQuickSkirmish && !postBattleReport.HasValue)
			{
				if (battleMode.initiatedGoodbyeMessage)
					return MatchResult.Loss;
				else
					return MatchResult.Win;
			}
			
			return MatchResult.Stalemate;
		}
	}

}
