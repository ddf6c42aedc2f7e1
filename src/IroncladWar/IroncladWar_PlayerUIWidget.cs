/*
 * Drives the in-match player HUD and turns battle client messages into on-screen effects. Setup
 * runs once to record layout positions and hide the object, and Init prepares it for each match.
 * Init initialises the battlefield, deck, hand and team info widgets, binds menu, sound and
 * recycle buttons, and zeroes the per-team victory counters. The hand widget calls back through
 * the IW_IHandOfCardsCommands members, which start target selection and play the card. The Handle_
 * methods forward messages to the battlefield widget and animation helpers. The victory-coin
 * animation shares the animatedVictoryAmount counts with both team info widgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using PathologicalGames;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
    public class IroncladWar_PlayerUIWidget : MonoBehaviour, IW_IHandOfCardsCommands
    {
        public GameObject menuButton;
        public GameObject escapeMenu;
        public GameObject escapeIcons;
        public LeanTweenType escapeIconsOpenTweenType = LeanTweenType.easeOutBounce;
        public float escapeIconsOpenTweenTime = 0.5f;
        public LeanTweenType escapeIconsCloseTweenType = LeanTweenType.linear;
        public float escapeIconsCloseTweenTime = 0.5f;
        public GameObject exitMatchButton;
        public GameObject soundButton;
        public UILabel soundLabel;
        public UISprite soundSprite;
        public GameObject returnMatchButton;
        public Vector3 flyingCoinDownOffset = new Vector3(0.1f, 0.1f, 0.0f);
        public float flyingCoinDownTime = 0.5f;
        public float flyingCoinTime = 1f;
        public float flyingCoinDelayTime = 0.5f;
        public float SlowflyingCoinDelayTime = 0.25f;
        public LeanTweenType flyingCoinUpTwnType = LeanTweenType.easeOutQuad;
        public LeanTweenType flyingCoinDownTwnType = LeanTweenType.easeInQuad;

        public float MissionStoryTwnOutTime = 0.3f;
        public int NormalCharsPerSecond = 20;
        public int MaxCharsPerSecond = 100;
        
        /// <summary>
        /// Counts, per team, the victory points whose flying coin has landed; it is zeroed in Init,
        /// handed to both team info widgets, and incremented as each coin arrives, so it trails the
        /// real score while coins are in flight.
        /// </summary>
        private readonly Dictionary<TeamChoice, int> animatedVictoryAmount = new Dictionary<TeamChoice, int>
        {
            {TeamChoice.LeftTeam, 0},
            {TeamChoice.RightTeam, 0},
        };

        public IroncladWar_TeamInfoWidget leftTeamInfo;
        public IroncladWar_TeamInfoWidget rightTeamInfo;
        public IroncladWar_HandOfCardsWidget handWidget;
        public IroncladWar_DeckWidget deckWidget;
        public IroncladWar_MissionSummaryWidget missionSummaryWidget;
        public GameObject MissionStoryBack;
        /// <summary>
        /// Filled in Setup from the story back's UIWidget width and added to the center tail width
        /// in Init.
        /// </summary>
        public int MissionStoryBackWidth = 0;
        public GameObject MissionStory;
        public IW_BattlefieldMirror battlefield;
        private BattlefieldWidget battlefieldWidget;

        public GameObject colorEgg;
        private IW_PartyState partyState;
        public Transform PortraitsPivot;
        public GameObject MissionStoryDialog;
        public UILabel CharacterName;
        public UILabel CharacterDialogue;
        public GameObject ClickToContinue;
        [SerializeField]
        public UISprite StoryMissionBack = null;

        [SerializeField]
        public Transform StoryMissionIntroTop = null;
        /// <summary>
        /// Captured in Setup and restored in Init so each match's intro starts from the same
        /// layout.
        /// </summary>
        private Vector3 _storyMissionIntroTopOriginalPos;
        [SerializeField]
        public Transform StoryMissionIntroBottom = null;
        private Vector3 _storyMissionIntroBottomOriginalPos;
        /// <summary>
        /// Init sets the intro center width to this plus MissionStoryBackWidth, e.g. 638 + 400 =
        /// 1038.
        /// </summary>
        [SerializeField]
        private int _storyMissionIntroCenterTailWidth = 638;
        public UIWidget StoryMissionIntroCenter = null;
        [SerializeField]
        public float _storyMissionIntroTopToY;
        [SerializeField]
        public float _storyMissionIntroBottomToY;

        public float BeforeBuildMissionIntroDuration = 1.0f;
        public float BeforeMissionStoryHideDuration = 1.0f;

        public LeanTweenType MissionIntroTweenType = LeanTweenType.easeInOutQuad;

        public GameObject LeftUI;
        public Transform LeftUIStart;
        public GameObject RightUI;
        public Transform RightUIStart;
        public Transform CardParent;

        public float LeftRightUITwnTime = 0.5f;
        public LeanTweenType LeftRightUITwnType = LeanTweenType.easeInOutQuad;

        public Transform[] FramePivots;
        private IroncladWar_GuideWidget _guideWidget;
        private IW_Creator _creator;
        
        [SerializeField]
        private Transform _clock;
        [SerializeField]
        private SpriteRenderer _clockHand;
        
        private GameObject recycleButton;
        [SerializeField]
        private Transform _recycleButtonParent;

        [SerializeField]
        private int victoryExpXOffset = 60;
        [SerializeField]
        private int victoryExpYOffset = 14;
        
        /// <summary>
        /// The parameterless Handle_PlayAnimation plays this message and then sets it to null, so a
        /// stored message is played once.
        /// </summary>
        private IW_BattleClientMessage.PlayAnimation _playAnimMsg;
        /// <summary>
        /// Consumed the same way by the parameterless Handle_ShowTeamGainingVictoryPoints.
        /// </summary>
        private IW_BattleClientMessage.ShowTeamGainingVictoryPoints _gainVPMsg;

        void IW_IHandOfCardsCommands.SelectCard(Maybe<IW_ICardInstance> card)
        {
            // Nothing passes through as Nothing, which cancels targeting; a present card is cast
            // with as to the concrete card type.
            Action_CardSelected(!card.HasValue ? Maybe<IW_CardInstance>.Nothing : Maybe.Just(card.Value as IW_CardInstance));
        }

        bool IW_IHandOfCardsCommands.IsLegendaryInPlay(Maybe<LegendaryIdentity> identity)
        {
            // False when no identity is given; otherwise true if any battlefield thing's marcher
            // carries an equal legendary identity.
            return identity.HasValue && battlefield.Things.Any(x => x.Marcher.MarcherAspect.MarcherStats.Marcher.Legendary.ValueEquals(identity.Value));
        }

        bool IW_IHandOfCardsCommands.HasGameStarted
        {
            get { return battlefield.GameStarted; }
        }

        int IW_IHandOfCardsCommands.AvailableActionPoints
        {
            get { return battlefield.LocalPlayer.AvailableActionPoints; }
        }

        /// <summary>
        /// Must run before Init, which restores the positions and uses the width recorded here; the
        /// object stays inactive until Init reactivates it.
        /// </summary>
        public void Setup()
        {
            _storyMissionIntroTopOriginalPos = StoryMissionIntroTop.localPosition;
            _storyMissionIntroBottomOriginalPos = StoryMissionIntroBottom.localPosition;
            MissionStoryBackWidth = MissionStoryBack.GetComponent<UIWidget>().width;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Turn timers advance only while a battlefield is set and not paused, and the action
            // point timer advances only during the React phase.
            if (battlefield != null && !battlefield.Paused)
            {
                battlefield.CurrentTurnProgress.Update(Time.deltaTime);
	            if (battlefield.CurrentTurnProgress.CurrentTurnPhase == BattlefieldTurnPhase.React)
		            battlefield.CurrentActionPointProgress.Update(Time.deltaTime);
            }
        }

        private void UpdateSoundsUI()
        {
            // Sprite name becomes "sound_on" or "sound_off", and the label shows the sound on/off
            // state.
            soundSprite.spriteName = "sound_" + (IW_GameGlobal.Settings.VolumeOn ? "on" : "off");
            soundLabel.text = "声音：" + (IW_GameGlobal.Settings.VolumeOn ? "开" : "关");
        }

        public void SetRecycleButtonParent(Transform parent = null)
        {
            // A null argument falls back to the default parent.
            if (parent == null) parent = _recycleButtonParent;

            // recycleButton is taken from the deck widget in Init, so this needs Init to have run
            // first.
            IW_Creator.Instance().LobbyWidget.SetParentAndSetActive(recycleButton.transform, parent);
        }

        /// <summary>
        /// Callers pass callbacks that Init wraps with a click sound; it also resets the intro
        /// layout and the victory counters before initialising the child widgets.
        /// </summary>
        public void Init(IW_BattlefieldMirror battlefield, TeamChoice team, IW_PartyState partyState, Action requestPause, Action exitMatch, Action requestContinue)
        {
            _creator = IW_Creator.Instance();
            _guideWidget = _creator.GuideWidget;
            StoryMissionIntroTop.localPosition = _storyMissionIntroTopOriginalPos;
            StoryMissionIntroBottom.localPosition = _storyMissionIntroBottomOriginalPos;
            StoryMissionIntroCenter.width = _storyMissionIntroCenterTailWidth + MissionStoryBackWidth;
            CharacterName.text = string.Empty;
            CharacterDialogue.text = string.Empty;
            this.battlefield = battlefield;
            this.partyState = partyState;

            // Zeroing here makes coin slot indices start from 0 in each match.
            animatedVictoryAmount[TeamChoice.LeftTeam] = 0;
            animatedVictoryAmount[TeamChoice.RightTeam] = 0;

            gameObject.SetActive(true);
            IW_Creator.Instance().BattlefieldWidget.gameObject.SetActive(true);

            battlefieldWidget = IW_Creator.Instance().BattlefieldWidget;
            battlefieldWidget.Init(this.battlefield);
            deckWidget.Init(this.battlefield);
            handWidget.Init(this, team);

            escapeMenu.SetActive(false);
            missionSummaryWidget.gameObject.SetActive(false);

            leftTeamInfo.Init(TeamChoice.LeftTeam, this.battlefield, animatedVictoryAmount);
            rightTeamInfo.Init(TeamChoice.RightTeam, this.battlefield, animatedVictoryAmount);

            // Wrapped once here, so every button handler below plays the click sound through the
            // callback.
            requestPause = requestPause.WithButtonClickSound();
            requestContinue = requestContinue.WithButtonClickSound();
            exitMatch = exitMatch.WithButtonClickSound();
            
            UpdateSoundsUI();

            UIEventListener.Get(menuButton).onClick = delegate
            {
                // While the tutorial guide is before Guide13, or within [Guide22, Guide28) or
                // [Guide32, Guide37), the menu click is ignored; this depends on the guide enum's
                // declared order.
                if (_guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver) return;
                if (_guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide22HowToPass &&
                    _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide28SelectCarbineMusket) return;
                if (_guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide32StopIronclad &&
                    _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide37FinalHint) return;

                requestPause();
                escapeMenu.SetActive(true);
                // The icons start at zero scale and grow to full size with the open tween.
                escapeIcons.transform.localScale = Vector3.zero;
                LeanTween
                    .scale(escapeIcons, Vector3.one, escapeIconsOpenTweenTime)
                    .setEase(escapeIconsOpenTweenType);
            };

            UIEventListener.Get(exitMatchButton).onClick = delegate
            {
                // Restores normal time scale first, because a winning victory point animation may
                // have switched to slow motion.
                IW_Creator.Instance().GlobalConfig.timeScale = 1f;
                exitMatch();
                escapeMenu.SetActive(false);
            };
            
            UIEventListener.Get(soundButton).onClick = delegate
            {
                IW_GameGlobal.Settings.VolumeOn = !IW_GameGlobal.Settings.VolumeOn;
                Sounds.UI.Click.All.PlayRandom();

                UpdateSoundsUI();
            };

            UIEventListener.Get(returnMatchButton).onClick = delegate
            {
                // The match resumes at once; the menu is hidden only after the icons finish
                // shrinking, so the close tween stays visible.
                requestContinue();
                LeanTween
                    .scale(escapeIcons, Vector3.zero, escapeIconsCloseTweenTime)
                    .setEase(escapeIconsCloseTweenType)
                    .onComplete = delegate
                    {
                        escapeMenu.SetActive(false);
                    };
            };

            recycleButton = deckWidget.RecycleButton;
            // Recycling is offered in every mode except Puzzle; in tutorial missions it also needs
            // EnableRecycleButton.
            if (battlefield.FixedGameInformation.GameMode != GameMode.Puzzle &&
                (!battlefield.Mission.Tutorial.HasValue || battlefield.Mission.Tutorial.Value.EnableRecycleButton))
            {
                deckWidget.SkillButtons.SetActive(true);
                UIEventListener.Get(recycleButton).onClick = delegate
                {
                    // Same tutorial guide gating as the menu button.
                    if (_guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver) return;
                    if (_guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide22HowToPass &&
                        _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide28SelectCarbineMusket) return;
                    if (_guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide32StopIronclad &&
                        _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide37FinalHint) return;

                    Sounds.UI.Click.All.PlayRandom();
                    // Always requests recycling with the fixed index 1.
                    var selectedCardTypeIndex = 1;
                    battlefield.RequestRecycleCard(selectedCardTypeIndex);
                };
            }
            else
            {
                deckWidget.SkillButtons.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the center width that Init computed from the story back width.
        /// </summary>
        public void BeforeBuildMissionIntro(int width)
        {
            StoryMissionIntroCenter.width = width;
        }

        private void Action_CardSelected(Maybe<IW_CardInstance> cardInstance)
        {
            if (!cardInstance.HasValue)
            {
                battlefieldWidget.CancelTargetSelection();
            }
            else
            {
                // The callback plays the card only once the battlefield widget reports the chosen
                // targets.
                battlefieldWidget.BeginTargetSelection(cardInstance.Value.Type,
                targets => Action_TargetsSelected(cardInstance.Value, targets));
            }
        }

        private void Action_TargetsSelected(IW_CardInstance cardInstance, IEnumerable<IW_IBattlefieldTarget> targets)
        {
            // Targets are materialised once so the same array is sent to PlayCard.
            var t = targets.ToArray();
            handWidget.DeselectSelectedCard();
            // The card stays marked pending until Handle_PlayCardResponse reports the outcome for
            // its handle.
            handWidget.MarkAsPending(cardInstance);
            battlefield.PlayCard(cardInstance, t);
        }

        public void Handle_DescribeHand(IW_BattleClientMessage.DescribeHand message)
        {
            handWidget.DescribeHand(
                message.Cards.Select(c => !c.HasValue ? Maybe<IW_ICardInstance>.Nothing : Maybe.Just(c.Value as IW_ICardInstance)).ToArray(), message.CardPushedOutOfHand);
        }

        public void Handle_PlayCardResponse(IW_BattleClientMessage.PlayCardResponse message)
        {
            handWidget.PlayCardResponse(message.CardHandle, message.Success);
        }

        public void Handle_PlayAnimation()
        {
            Handle_PlayAnimation(_playAnimMsg);
            _playAnimMsg = null;
        }

        public void Handle_PlayAnimation(IW_BattleClientMessage.PlayAnimation message)
        {
            // Bombardment and fort explosion have their own players; every other animation is
            // dispatched on whether the message carries a marcher ID or an explicit location.
            if (message.Animation == Animation.AirshipBombardment)
            {
                IW_Animations.PlayAirshipBombardment(battlefield.Population, message.AdditionalExplicitLocations);
            }
            else if (message.Animation == Animation.FactoryFortExplode)
            {
                IW_Animations.PlayFactoryFortExplode(battlefield.Population, battlefieldWidget);
            }
            else
            {
                message.MarcherIDOrExplicitLocation.Match(marcherID =>
                {
                    var entity = battlefield.Population.GetEntityByRemoteID(marcherID);
                    // A position is looked up only if the entity exists; when either lookup fails,
                    // the animation is silently skipped.
                    var location = entity.Apply(x => battlefield.GetPositionOfEntity(x)).Collapse();

                    if (entity.HasValue && location.HasValue)
                    {
                        var _entity = entity.Value;
                        var _location = location.Value;

                        var settings = battlefield.FixedGameInformation.Mission.GetSettings(battlefield.FixedGameInformation.GameMode);

                        // A generic death of Dmitry also runs the mission's defeat effects, when
                        // the mission defines them, before the normal animation.
                        if (_entity.MarcherAspect.MarcherStats == IW_CardTypes.Dmitry &&
                            message.Animation == Animation.UnitDiesGenerically &&
                            settings.DmitryDefeatEffects.HasValue)
                        {
                            settings.DmitryDefeatEffects.Value(battlefieldWidget, battlefield,
                                battlefield.Population);
                        }

                        IW_Animations.Play(battlefield, battlefield.Population, message.Animation,
                            _location, _entity, battlefieldWidget);
                    }
                },
                    explicitLocation =>
                {
                    if (message.Animation == Animation.DmitryFlyby)
                    {
                        // The flyby uses only the J coordinate of the location, and its jetpack
                        // sound is played at the default vector.
                        IW_Animations.PlayDmitryFlyby(battlefield.Population, explicitLocation.J);
                        Sounds.Walk.Jetpack4.Play(default(Impeller.Vector3));
                    }
                    else
                    {
                        IW_Animations.Play(battlefield, battlefield.Population, message.Animation,
                            explicitLocation, Maybe.Nothing, battlefieldWidget);
                    }
                });
            }
        }

        public void Handle_PlaySound(IW_BattleClientMessage.PlaySound message)
        {
            IW_Animations.PlaySound(message.Sound);
        }

        public void Handle_MoveMarcher(IW_BattleClientMessage.MoveMarcher message)
        {
            var marcher = battlefield.Population.GetEntityByRemoteID(message.Marcher);
            // A move for a marcher that is no longer present is ignored.
            if (marcher.HasValue)
            {
                battlefieldWidget.PlayMoveMarcherAnimation(marcher.Value, message.OldPosition, message.NewPosition, message.Duration, message.MoveFlags);
            }
        }

        public void Handle_RemoveUnit(IW_BattleClientMessage.RemoveUnit message)
        {
            battlefieldWidget.Handle_RemoveUnit(message);
        }

        public void Handle_BeginStageTransition(IW_BattleClientMessage.BeginStageTransition message)
        {
            battlefieldWidget.Handle_BeginStageTransition(message);
        }

        public void Handle_ShowTeamGainingVictoryPoints()
        {
            Handle_ShowTeamGainingVictoryPoints(_gainVPMsg);
            _gainVPMsg = null;
        }

        public void Handle_ShowTeamGainingVictoryPoints(IW_BattleClientMessage.ShowTeamGainingVictoryPoints message)
        {
            // In campaign tutorials that hide enemy stats, the explosion and its sound are
            // skipped, but coins still fly.
            var hideVictoryExpAndPoints = battlefield.FixedGameInformation.GameMode == GameMode.Campaign &&
                battlefield.Mission.Tutorial.HasValue &&
                !battlefield.Mission.Tutorial.Value.ShowEnemyStats;

            var victoryExpPosition = Vector3.zero;
            // A left-team gain faces right, which sets both the explosion's screen side and its
            // mirroring.
            var faceRight = message.Team == TeamChoice.LeftTeam;
            
            if (message.TargetLane.HasValue && !hideVictoryExpAndPoints)
            {
                var expStartDelay = message.ExplosionStartDelay;
                battlefield.Population.ScheduleSound(expStartDelay, IW_Animations.GetVictorySound(message.VictoryPoints));
                // Places the explosion near a screen edge, e.g. with width 1280 and offset 60 the
                // left team gets +580 and the right team -580.
                var x = (faceRight ? 1 : -1) * (Impeller.Utility.GetNGUIScreenWidth() / 2 - victoryExpXOffset);
                var victoryLane = IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(new Index2(0, message.TargetLane.Value));
                // The height comes from the centre of the target lane's grid region, lowered by
                // the Y offset.
                var y = victoryLane.center.y - victoryExpYOffset;
                victoryExpPosition = new Vector3(x, y, 0);
                LeanTween.delayedCall(expStartDelay, delegate
                {
                    var expPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect,
                               IroncladWar_GlobalConfig.ResourceKey.Effect_VictoryMediumExplosion);
                    var exp = Impeller.Utility.Spawn(IW_GameConstants._effectPoolName, expPrefab, battlefieldWidget.transform);
                    // The explosion is a child of the battlefield widget, so the position is
                    // divided by that widget's scale, e.g. scale 2 halves it.
                    exp.localPosition = victoryExpPosition / IW_Creator.Instance().BattlefieldWidget.transform.localScale.x;
                    // The left team's explosion is mirrored horizontally.
                    exp.localScale = new Vector3(faceRight ? -1 : 1, 1, 1);
                    exp.GetComponent<IroncladWar_DespawnOnComplete>().poolName = IW_GameConstants._effectPoolName;
                    exp.GetComponent<SpriteRenderer>().sortingLayerName = SortingLayer.EffectsBehindForegroundArt.ToString();
                });
            }

            
            var currentFlyingCoinDelayTime = flyingCoinDelayTime;
            // Slow motion starts when the left team's landed coins plus this gain reach the goal,
            // e.g. 8 + 2 >= 10, and coins then launch 0.25 s apart instead of 0.5 s.
            if (message.Team == TeamChoice.LeftTeam && animatedVictoryAmount[message.Team] + message.VictoryPoints >= battlefield.FixedGameInformation.CalculatedVictoryPointGoal)
            {
                IW_Creator.Instance().GlobalConfig.timeScale = IW_Creator.Instance().GlobalConfig.SlowMotionTimeScale;
                currentFlyingCoinDelayTime = SlowflyingCoinDelayTime;
            }
            for (var i = 0; i < message.VictoryPoints; i++)
            {
                var team = message.Team == TeamChoice.LeftTeam ? leftTeamInfo : rightTeamInfo;
                // return, not continue: an inactive tracker or a missing slot stops every
                // remaining coin of this message.
                if (!team.victoryPointsTracker.gameObject.activeSelf) return;

                // Slots follow the landed count, e.g. 3 landed and 2 gained fill slots 3 and 4.
                var victorySlot = team.victoryPointsTracker.GetVictorySlot(animatedVictoryAmount[message.Team] + i);
                if (victorySlot == null) return;

                var flyingCoinPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
                    IroncladWar_GlobalConfig.ResourceKey.UI_FlyingVictory);
                var flyingCoin = Impeller.Utility.Spawn(IW_GameConstants._uiTmpPoolName, flyingCoinPrefab, battlefieldWidget.transform);
                flyingCoin.GetComponent<UIWidget>().depth = 20;
                var m = Vector3.zero;
                // A marcher ID of -1 means the coin starts at the explosion position, which stays
                // Vector3.zero if the explosion was skipped; a marcher start is a world position,
                // an explosion start is local.
                if (message.Marcher != -1)
                {
                    var marcherMirror = battlefield.Population.GetEntityByRemoteID(message.Marcher);
                    var marcher = marcherMirror.Value.Marcher;
                    m = marcher.VictoryCoinPosition;
                    flyingCoin.transform.position = m;
                }
                else
                {
                    m = victoryExpPosition;
                    flyingCoin.transform.localPosition = m;
                }
                // Turns the coin's star to face its slot.
                flyingCoin.Find("Star").LookAt(victorySlot, Vector3.forward);

                var downPosition = flyingCoinDownOffset;
                // The dip offset is mirrored for the right team; each coin dips, then flies to its
                // slot over the remaining time (default 1 - 0.5 = 0.5 s), staggered by i times the
                // delay.
                downPosition.x = downPosition.x*(faceRight ? 1 : -1);

                LeanTween
                    .move(flyingCoin.gameObject, flyingCoin.position - downPosition, flyingCoinDownTime)
                    .setEase(flyingCoinDownTwnType)
                    .setDelay(i*currentFlyingCoinDelayTime)
                    .onComplete = delegate
                    {
                        LeanTween
                            .move(flyingCoin.gameObject, victorySlot.position, flyingCoinTime - flyingCoinDownTime)
                            .setEase(flyingCoinUpTwnType)
                            .onComplete = delegate
                            {
                                // On arrival the coin returns to its pool, the landed count rises,
                                // and fireworks spawn on the slot.
                                PoolManager.Pools[IW_GameConstants._uiTmpPoolName].Despawn(flyingCoin);
                                animatedVictoryAmount[message.Team]++;
                                var fireworksPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
                                    IroncladWar_GlobalConfig.ResourceKey.UI_VictoryFireworks);
                                var fireworks = Impeller.Utility.Spawn(IW_GameConstants._uiTmpPoolName, fireworksPrefab, IW_Creator.Instance().PlayerUIWidget.transform);
                                fireworks.position = victorySlot.position;
                                fireworks.GetComponent<IroncladWar_DespawnOnComplete>().poolName = IW_GameConstants._uiTmpPoolName;
                            };
                    };

                LeanTween
                    .delayedCall(i*0.3f, delegate { Sounds.Victory.Coin.Play(default(Impeller.Vector3)); });
            }
        }

        public void Handle_ShowTeamLosingVictoryPoints(IW_BattleClientMessage.ShowTeamLosingVictoryPoints message)
        {
            // Both trackers are updated from the landed counts; the message's fields are not read.
            leftTeamInfo.victoryPointsTracker.ShowTeamLosingVictoryPoints(animatedVictoryAmount,TeamChoice.LeftTeam);
            rightTeamInfo.victoryPointsTracker.ShowTeamLosingVictoryPoints(animatedVictoryAmount, TeamChoice.RightTeam);
        }

        public void Handle_DescribeActionPlayed(IW_BattleClientMessage.DescribeActionPlayed message)
        {
            battlefield.Population.GetEntityByRemoteID(message.RemoteID).Act(entity =>
            {
                entity.NotifyPlayedOrPendingCard(message.CardType.Name, message.Type);
            });
        }

        public void OnTurnPhaseAdvance(IW_BattleClientMessage.DescribeTurnProgress message)
        {
            // Passes the new phase and turn number to the mission settings' client hook.
            battlefield.Mission.GetSettings(battlefield.FixedGameInformation.GameMode).OnClientTurnPhaseAdvance(battlefieldWidget, battlefield, battlefield.Population, Tuple.Create(message.CurrentTurnPhase, message.TurnNumber));
        }

        public void ResetLeftRightUIToStart()
        {
            // Puts both side panels back at their start markers, from which ShowLeftRightUI slides
            // them to local x 0.
            LeftUI.transform.localPosition = LeftUIStart.localPosition;
            RightUI.transform.localPosition = RightUIStart.localPosition;
        }

        public void ShowLeftRightUI()
        {
            LeanTween.moveLocalX(LeftUI, 0, LeftRightUITwnTime).setEase(LeftRightUITwnType);
            LeanTween.moveLocalX(RightUI, 0, LeftRightUITwnTime).setEase(LeftRightUITwnType);
        }
    }
}
