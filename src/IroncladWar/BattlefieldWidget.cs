/*
 * Runs the battlefield view of a battle each frame. It turns logical grid indices into logical or
 * screen rectangles, spawns pooled background and highlight objects, and tests mouse input against
 * marchers and target regions. Card play goes through a small selection protocol:
 * BeginTargetSelection queues one target enumerator per step, and Update asks the front enumerator
 * for valid targets and draws a glow for each. A mouse release over a glowing target moves it into
 * the output list, and the callback runs once the queue is empty. Without a selection, a long
 * press shows card tooltips for the pressed marcher and a short click toggles its stop or go
 * order. Tutorial guide steps gate and advance many of these paths, and Update also steps the
 * bloom, blust and camera shake values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using PathologicalGames;
using ProtoBuf;
using UnityEngine;
using Utility = Impeller.Utility;
using Vector2 = Impeller.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
    /// <summary>
    /// Also implements IW_IBattlefieldVisualEffects; Update passes this widget to the mission
    /// whenever it asks for the next background effect.
    /// </summary>
    public class BattlefieldWidget : MonoBehaviour, IW_IBattlefieldVisualEffects
    {
        /// <summary>
        /// World-space y threshold: during a selection, a mouse release produces a hint message
        /// only when its world y is above this value.
        /// </summary>
        private const float _battleFieldLowestY = -0.3129f;

        public const float HighlightLowIntensity = 0.1f;
        public const float HighlightHighIntensity = 0.3f;
        /// <summary>
        /// Bloom level. Update steps it each frame by BloomFadeDirection times the frame time and
        /// clamps it to 0..0.98.
        /// </summary>
        public float BloomAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Signed rate per second applied to BloomAmount: positive raises it, negative lowers it,
        /// zero holds it.
        /// </summary>
        public float BloomFadeDirection
        {
            get;
            set;
        }
        public float BloomAmountFromLightning
        {
            get;
            set;
        }
        /// <summary>
        /// Stepped like BloomAmount, using BlustFadeDirection, but clamped to 0..1 instead.
        /// </summary>
        public float BlustAmount
        {
            get;
            set;
        }
        public float BlustFadeDirection
        {
            get;
            set;
        }

        /// <summary>
        /// TRANSFORMs
        /// </summary>
        [SerializeField]
        private Transform _backgroundPivot;
        /// <summary>
        /// Most recently spawned background. Init and Handle_BeginStageTransition both overwrite
        /// it, while earlier backgrounds stay as children of the background pivot until Init
        /// despawns them.
        /// </summary>
        public Transform BackgroundTrans;
        /// <summary>
        /// Both corners feed every Rect helper below. Square width and height are the distance
        /// between the corners divided by the grid count on that axis.
        /// </summary>
        public Transform gridBottomLeft; // also known as region1, it`s bottom left corner
        public Transform gridTopRight; // also known as region2, it`s top right corner
        /// <summary>
        /// Upper limit for tooltip cards: a card's centre is kept at least half a card height below
        /// this local y.
        /// </summary>
        public Transform ScreenTop;
        /// <summary>
        /// Parent of the tooltip cards spawned by a long press; DespawnTipsPivotChildren returns
        /// all of them to the pool together.
        /// </summary>
        [SerializeField]
        private Transform _tipsPivot;

        public Transform OffScreenPivot;
        public Transform InScreenPivot;
        public Transform MarcherPreviewsPivot;
        public Transform ParticlesPivot;
        /// <summary>
        /// Parent of the pooled glow objects. Update despawns every glow in the pool at the start
        /// of each frame and respawns only the ones still needed.
        /// </summary>
        public Transform SelectionGlowPivot;
        /// <summary>
        /// Its duration is set once in Init: the fast value in the second and third tutorial
        /// missions, the normal value elsewhere.
        /// </summary>
        public TweenAlpha SelectionGlowTwn;
        public float SelectionGlowTwnFast = 0.4f;
        public float SelectionGlowTwnNormal = 0.5f;
        /// <summary>
        /// Multiplier on the height of a glowing target's hit area in the second and third
        /// tutorials. A value of 1.1 makes the area 10 percent taller, split evenly above and
        /// below.
        /// </summary>
        public float NewPlayerSelectGlowHeightTime = 1.1f;

        /// <summary>
        /// Glow colours chosen by GetSelectionGlowColor. Square targets always use the high colour;
        /// other targets use one of the three depending on the mission.
        /// </summary>
        public Color normarlSelectionGlowColor;
        public Color middleSelectionGlowColor;
        public Color highSelectionGlowColor;

        public Transform battleMessagePivot;
        public GameObject battleMessage;
        public UILabel battleMessageLabel;
        /// <summary>
        /// Pending delayed start of the fade. It is kept so that a newer message can cancel it and
        /// restart the display time.
        /// </summary>
        public LTDescr battleMessageDelayCall;
        public TweenAlpha battleMessageTwnAlpha;
        /// <summary>
        /// Seconds a message stays fully visible before its fade tween starts.
        /// </summary>
        public float battleMessageShowTime = 3.0f;

        public Transform LeftBall;
        public Transform RightBall;

        public IW_BattlefieldMirror BattlefieldMirror;

        /// <summary>
        /// Has a value only while a target selection is in progress; Update checks its presence to
        /// enter selection mode.
        /// </summary>
        private Maybe<Action<IEnumerable<IW_IBattlefieldTarget>>> _selectionCallback = Maybe.Nothing;
        /// <summary>
        /// One enumerator per remaining selection step. Update peeks the front one each frame and
        /// dequeues it when the player confirms a target.
        /// </summary>
        private Queue<TargetEnumerationDelegate> _selectionTargetInputQueue = new Queue<TargetEnumerationDelegate>();
        /// <summary>
        /// Targets confirmed so far, in step order. The list is passed to each enumerator so that
        /// later steps can depend on earlier picks.
        /// </summary>
        private List<IW_IBattlefieldTarget> _selectionTargetOutputList = new List<IW_IBattlefieldTarget>();
        /// <summary>
        /// Card whose targets are being picked. It is handed to the enumerators and used to choose
        /// hint messages.
        /// </summary>
        private IW_CardType selectionCardBeingPlayed;

        /// <summary>
        /// _timeIn is true while a press on a marcher is being timed toward a tooltip; _tipsShow is
        /// true while tooltip cards are on screen.
        /// </summary>
        private bool _timeIn;
        private bool _tipsShow;
        private Maybe<IW_IBattlefieldTarget> hoveredCardTarget = Maybe.Nothing;
        /// <summary>
        /// Seconds the current press has lasted, compared each frame with _maxPressDownTime.
        /// </summary>
        private float _pressDownTime;
        /// <summary>
        /// When false, the background effect countdown freezes, so a positive countdown never
        /// reaches zero and no new effect is requested.
        /// </summary>
        [HideInInspector]
        public bool PlayBackgroundEffects = true;
        private bool tooltipTouchDown;
        private bool ignoreNextMouseMotion;

        /// <summary>
        /// Accumulates frame time, but only while the mirror reports the game as started.
        /// </summary>
        private float tutorialSpeechBubbleTimer;
        private static readonly float TutorialSpeechBubbleDelay = 2f;

        /// <summary>
        /// Current shake strength. Update multiplies it by CameraShakeDecayFactor raised to the
        /// frame time and snaps it to zero once it drops below 1.
        /// </summary>
        private float cameraShakeIntensity;
        private static float CameraShakeFrequencyX = 30f;
        private static float CameraShakeFrequencyY = 20f;
        /// <summary>
        /// ShakeCameraGently starts at half of this value, which is 2 with the default.
        /// </summary>
        private static float CameraShakeInitialIntensity = 4f;
        private static float CameraShakeDecayFactor = 0.05f;

        /// <summary>
        /// Seconds over which each background child slides during a stage transition.
        /// </summary>
        private static float StageTransitionDuration = 1f;
        /// <summary>
        /// Countdown to the next background effect. At or below zero, Update asks the mission for
        /// another effect and stores the delay it returns.
        /// </summary>
        private float nextBattlefieldEffectTime;

        public float selectionBoxScaleY = 0.8f;
        /// <summary>
        /// Tutorial guide controller, fetched in Init. Most guide checks in Update dereference it,
        /// and Update returns early until Init has set the mirror, which happens after this field
        /// is set.
        /// </summary>
        private IroncladWar_GuideWidget _guideWidget;
        /// <summary>
        /// Set once the guide hand has been shown for the row-2 hint. CancelTargetSelection clears
        /// it so the hand can be shown again in a later selection.
        /// </summary>
        private bool teachManeuver;
        public bool guideFired;

        /// <summary>
        /// Current pulse colour. The ping-pong tween started in Init writes it, and Update applies
        /// it to entity targets that can be selected.
        /// </summary>
        private Color _EmissionColor;
        /// <summary>
        /// Peak of the pulse: the tween runs from transparent black to this colour and back, taking
        /// _EmissionTime each way.
        /// </summary>
        public Color _EmissionMaxColor = new Color(0.5f, 0.5f, 0.5f, 0f);
        public float _EmissionTime = 0.5f;
        public float _EmissionTimeFast = 0.5f;
        public float _EmissionTimeNormal = 0.5f;

        /// <summary>
        /// When false, a long press still ends the timer and marks tips as shown, but spawns no
        /// cards.
        /// </summary>
        private bool _useFullCard = true;

        private enum SelectionBoxStyle
        {
            LightFill, HeavyFill
        }

        private static readonly BattlefieldLayer[] LayersWithLighting =
                    {
                            BattlefieldLayer.TrapsBehindRanges,
                            BattlefieldLayer.HigherTrapBehindUnits,
                            BattlefieldLayer.Marchers,
                            BattlefieldLayer.TrapsAboveUnits,
                    };

        /// <summary>
        /// Only deactivates the game object; it prepares no battle state.
        /// </summary>
        public void Setup()
        {
            gameObject.SetActive(false);
        }

        public void Init(IW_BattlefieldMirror battlefield)
        {
            // The mission's position in the main campaign's list is reported to the analytics
            // service as a level start. The .Value call expects the mission to be in that list.
            var missionIdx = IW_CampaignTypes.Main.Missions.IndexOf(battlefield.Mission).Value;
            Umeng.GA.StartLevel(missionIdx.ToString());

            // Cached first because CancelTargetSelection and Update rely on it.
            _guideWidget = IW_Creator.Instance().GuideWidget;

            // Setting the mirror is what lets Update do work; until then Update returns at once.
            BattlefieldMirror = battlefield;
            // reset background if any 
            IW_GameConstants._backgroundPoolName.DespawnChildren(_backgroundPivot);
            //initialize the background
            var bgTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Background, battlefield.FixedGameInformation.Mission.backgroundSprite);
            // Spawned from the background pool under the pivot and kept as the current background.
            BackgroundTrans = IW_GameConstants._backgroundPoolName.Spawn(bgTrans, _backgroundPivot);
            // Pulses _EmissionColor without end between transparent black and _EmissionMaxColor.
            // Estimated time keeps the pulse going independently of the game's time scale.
            LeanTween.value(gameObject, (c) =>
            {
                _EmissionColor = c;
            }, new Color(0, 0, 0, 0), _EmissionMaxColor, _EmissionTime).
            setLoopPingPong().setUseEstimatedTime(true);

            // Tutorial missions two and three get the faster glow tween.
            if ((BattlefieldMirror.Mission == IW_MissionTypes.SecondTutorial) || (BattlefieldMirror.Mission == IW_MissionTypes.ThirdTutorial))
            {
                SelectionGlowTwn.duration = SelectionGlowTwnFast;
            }
            else
            {
                SelectionGlowTwn.duration = SelectionGlowTwnNormal;
            }

            // Starts hidden, and the fade's finish handler hides it again after each message, so
            // only ShowBattleMessage makes it visible.
            battleMessage.SetActive(false);
            EventDelegate.Set(battleMessageTwnAlpha.onFinished, () =>
            {
                battleMessage.SetActive(false);
            });
        }

        private void ShowBattleMessage(string msg)
        {
            battleMessage.SetActive(true);
            battleMessageLabel.text = msg;
            // Cancelling the pending fade makes a new message restart the display time. Example: a
            // second message sent 2 s into a 3 s display stays fully visible for 3 s from the
            // second call.
            if (battleMessageDelayCall != null)
            {
                battleMessageDelayCall.cancel();
            }
            // Resets the alpha tween to its start, so a fade already under way is undone before
            // the new text shows.
            battleMessageTwnAlpha.ResetToBeginning();
            // After battleMessageShowTime the fade plays, and the onFinished handler set in Init
            // hides the object. Clearing the field records that no fade is pending.
            battleMessageDelayCall = LeanTween.delayedCall(battleMessageShowTime, () =>
            {
                battleMessageTwnAlpha.PlayForward();
                battleMessageDelayCall = null;
            }).setUseEstimatedTime(true);
        }

        public void ShakeCameraGently()
        {
            // Only when the player has enabled shake in settings. This overwrites any stronger
            // shake still decaying.
            if (IW_GameGlobal.Settings.EnableCameraShake)
            {
                this.cameraShakeIntensity = CameraShakeInitialIntensity / 2;
            }
        }

        /// <summary>
        /// Maps a logical position to a square index, clamped to 0..GridSquareCount - 1 on each axis.
        /// The upper clamp is count - 1, so a point at or past the far edge yields the last
        /// square. Example: with a square size of 10 and a grid
        /// origin of 0, position (25, 7) gives (2, 0).
        /// </summary>
        public static Index2 GetGridIndexClosestTo(Vector2 position)
        {
            // Offset from the grid origin, in square units. The clamp keeps it inside the grid,
            // and the int cast then truncates, which for these non-negative values is a floor;
            // negative positions give 0.
            Vector2 beginningFactor = Vector2.Divide(position - IW_GameConstants.GridBounds.Position, IW_GameConstants.GridSquareSize);
            return new Index2(
                    (int)Utility.Clamp(0, (float)(IW_GameConstants.GridSquareCount.I - 1), beginningFactor.X),
                    (int)Utility.Clamp(0, (float)(IW_GameConstants.GridSquareCount.J - 1), beginningFactor.Y));
        }

        public static Rectangle GetRegionOfBattlefieldSquares1(Index2 topLeftIndex, Index2 bottomRightIndex)
        {
            // Starts at the top-left corner of the first square and ends at the last square's
            // BottomRight minus one unit on each axis. The size is the difference between the two
            // corners.
            Vector2 topLeft = GetRegionOfGridIndex1(topLeftIndex).TopLeft;
            Vector2 bottomRight = GetRegionOfGridIndex1(bottomRightIndex).BottomRight - Vector2.One;
            return new Rectangle(topLeft, bottomRight - topLeft);
        }

        public static Rectangle GetRegionOfGridIndex1(Index2 index)
        {
            // Square index times square size, measured from the grid's top-left corner; the
            // rectangle is one unit smaller than the square step on each axis. Example: step (10,
            // 10), corner (0, 0) and index (2, 1) give a rectangle at (20, 10) of size (9, 9).
            return new Rectangle(IW_GameConstants.GridBounds.TopLeft + Vector2.Multiply(index.ToVector(), IW_GameConstants.GridSquareSize), IW_GameConstants.GridSquareSize - Vector2.One);
        }

        public static Vector2 GetCenterOfSquare(Index2 square)
        {
            // Corner of the square plus half of the one-unit-smaller size. Example: step (10, 10),
            // corner (0, 0) and square (2, 1) give (24.5, 14.5).
            return IW_GameConstants.GridBounds.TopLeft + Vector2.Multiply(square.ToVector(), IW_GameConstants.GridSquareSize) + (IW_GameConstants.GridSquareSize - Vector2.One) * 0.5f;
        }

        public void Handle_BeginStageTransition(IW_BattleClientMessage.BeginStageTransition message)
        {
            // Read before the increment below, so stage index 0 picks the first additional stage.
            var attr = BattlefieldMirror.FixedGameInformation.Mission.GetSettings(BattlefieldMirror.FixedGameInformation.GameMode).AdditionalStages[BattlefieldMirror.CurrentStage];

            var bgTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Background, attr.BackgroundSprite);
            BackgroundTrans = IW_GameConstants._backgroundPoolName.Spawn(bgTrans, _backgroundPivot);
            Vector3 pivotPos = BackgroundTrans.localPosition;
            // The new background is placed at local x 1290, then every child of the pivot,
            // including it, slides left by 1290 over StageTransitionDuration. The new background
            // ends at x 0 and the older ones move off by the same distance.
            pivotPos.x = 1290f;
            BackgroundTrans.localPosition = pivotPos;
            for (int i = 0; i < _backgroundPivot.childCount; i++)
            {
                Transform child = _backgroundPivot.GetChild(i);
                LeanTween.moveLocalX(child.gameObject, child.localPosition.x - 1290, StageTransitionDuration);
            }
            // Pending animations are dropped before the stage counter advances.
            BattlefieldMirror.Population.AnimationBin.Clear();

            BattlefieldMirror.CurrentStage++;
        }

        public void Handle_RemoveUnit(IW_BattleClientMessage.RemoveUnit message)
        {
            // The mirror removes the unit first. If that unit had already been picked in the
            // running selection, the whole selection is dropped and the callback is never called.
            BattlefieldMirror.Handle_RemoveUnit(message);
            if (_selectionTargetOutputList.OfType<IW_BattlefieldTargetEntity>().Any(target => target.Entity.RemoteID == message.RemoteID))
            {
                CancelTargetSelection();
            }
        }

        public void BeginTargetSelection(IW_CardType cardBeingPlayed, Action<IEnumerable<IW_IBattlefieldTarget>> callback)
        {
            // Drops any earlier selection, so its callback is never invoked.
            CancelTargetSelection();

            _selectionCallback = callback;
            // Copies the card's enumerators in order. The card needs at least one, because Update
            // peeks this queue whenever the callback is set.
            _selectionTargetInputQueue = new Queue<TargetEnumerationDelegate>(cardBeingPlayed.TargetEnumerators);
            selectionCardBeingPlayed = cardBeingPlayed;
        }

        public void CancelTargetSelection()
        {
            // Also hides the guide hand and re-arms the row-2 hand hint. All selection state
            // returns to idle, so Update stops drawing glows from the next frame.
            _guideWidget.hand.SetActive(false);
            teachManeuver = false;
            _selectionCallback = Maybe.Nothing;
            _selectionTargetInputQueue.Clear();
            _selectionTargetOutputList.Clear();
        }

        public UnityEngine.Vector2 GetGridSize(bool inWorld = true)
        {
            // All squares share one size, so square (0, 0) gives it.
            Rect rect = this.GetRegionOfGridIndex(Index2.Zero, inWorld);
            return new UnityEngine.Vector2(rect.width, rect.height);
        }

        public Rect GetRegionOfGridIndex(Index2 index, bool InWorld = true)
        {
            // World or local coordinates of the two grid corners. Update uses the local ones for
            // objects it positions with localPosition.
            Vector3 region2Pos = InWorld ? gridTopRight.position : gridTopRight.localPosition;
            Vector3 region1Pos = InWorld ? gridBottomLeft.position : gridBottomLeft.localPosition;
            // Square width and height are the corner distance divided by the grid count on each
            // axis.
            float width = (region2Pos.x - region1Pos.x) / IW_GameConstants.GridSquareCount.I;
            float height = (region2Pos.y - region1Pos.y) / IW_GameConstants.GridSquareCount.J;
            float rectX = region1Pos.x + index.I * (width);
            // J is flipped: rectY = bottom + (3 - J) * height. Example: corners (0, 0) and (800,
            // 400) with 8 by 4 squares give 100 by 100 squares, and index (2, 0) yields a rect at
            // (200, 300).
            float rectY = region1Pos.y + (3 - index.J) * height;
            return new Rect(rectX, rectY, width, height);
        }

        public Rect GetRegionOfBattlefieldSquares(Index2 topLeftIndex, Index2 bottomRightIndex, bool InWorld = true)
        {
            // Larger J lies lower, so the bottom edge comes from the bottom-right square and the
            // top edge from the top-left square. Example with 100-unit squares: (1, 0) to (3, 2)
            // gives x 100, width 300, y 100 and height 300.
            Rect topLeftRect = GetRegionOfGridIndex(topLeftIndex, InWorld);
            Rect bottomRightRect = GetRegionOfGridIndex(bottomRightIndex, InWorld);
            float rectX = topLeftRect.xMin;
            float rectY = bottomRightRect.yMin;
            float rectW = bottomRightRect.xMax - rectX;
            float rectH = topLeftRect.yMax - rectY;
            return new Rect(rectX, rectY, rectW, rectH);
        }

        public Rect GetGridRect(bool InWorld = true)
        {
            // The whole grid, from the bottom-left corner to the top-right corner, in world or
            // local coordinates.
            Vector3 region1Pos = InWorld ? gridBottomLeft.position : gridBottomLeft.localPosition;
            Vector3 region2Pos = InWorld ? gridTopRight.position : gridTopRight.localPosition;
            float width = region2Pos.x - region1Pos.x;
            float height = region2Pos.y - region1Pos.y;
            return new Rect(region1Pos.x, region1Pos.y, width, height);
        }

        public void PlayMoveMarcherAnimation(IW_Entity marcher, Index2 oldSquare, Index2 newSquare, float duration, MoveFlags moveFlags)
        {
            // Only the new square is passed to the marcher; the old square is not used.
            marcher.Marcher.Move(duration, moveFlags, newSquare, null);
        }

        private Maybe<IEnumerable<IW_IBattlefieldTarget>> EnumerateValidTargetsIfCurrentlySelecting()
        {
            if (_selectionCallback.HasValue)
            {
                // Peeks without dequeuing, so the step stays current until a release over one of
                // its targets. The enumerator receives the card, the mirror, the local player and
                // the picks so far.
                var nextTargetInput = _selectionTargetInputQueue.Peek();
                var nextTargetOutputList = nextTargetInput(selectionCardBeingPlayed, BattlefieldMirror, BattlefieldMirror.LocalPlayer, _selectionTargetOutputList);
                return Maybe.Just(nextTargetOutputList);
            }
            else
            {
                return Maybe.Nothing;
            }
        }

        public IW_MarcherAndLocation FindHoveredThing(IW_BattlefieldMirror battlefieldMirror, Vector3 mousePosition)
        {
            // Returns the first thing, in the mirror's order, whose marcher bounds contain the
            // point. Things without a marcher component are skipped, and null means nothing is
            // under the point.
            foreach (var thing in battlefieldMirror.Things)
            {
                var currentMarcher = thing.Marcher;
                var currentMarcherComponent = currentMarcher.Marcher;
                if (currentMarcherComponent == null)
                {
                    continue;
                }
                var currentMarcherTransform = currentMarcherComponent.transform;

                if (Ishovered(currentMarcherTransform, mousePosition))
                {
                    return thing;
                }
            }
            return null;
        }

        public bool Ishovered(Transform marcherTrans, Vector3 mousePosition)
        {
            // The root must carry a SpriteRenderer, whose bounds start the union.
            var renderer = marcherTrans.GetComponent<SpriteRenderer>();
            var bounds = new Bounds(renderer.bounds.center, renderer.bounds.size);
            // Covers the root and every child sprite except the listed weapon parts, any sprite
            // named exactly Light, and any sprite whose parent is named Secondary. Those excluded
            // sprites never widen the hit area.
            foreach (var child in marcherTrans.GetComponentsInChildren<SpriteRenderer>())
            {
                var name = child.transform.name;
                var parentName = child.transform.parent.name;
                if (!name.Contains("UI_U2DSpriteRenderer") &&
                    !name.Contains("Part_OfficerSaber") &&
                    !name.Contains("Part_CavalrySaber") &&
                    !name.Contains("Part_AssaultSaber") &&
                    !name.Contains("Part_InfernoCannon") &&
                    !name.Contains("Part_Epee") &&
                    name != "Light" &&
                    parentName != "Secondary")
                {
                    bounds.Encapsulate(child.bounds);
                }
            }
            // The point takes the marcher's z, so only x and y decide the hit.
            var mousePos = new Vector3(mousePosition.x, mousePosition.y, marcherTrans.position.z);
            if (bounds.Contains(mousePos))
            {
                return true;
            }
            return false;
        }

        public void RefreshTooltip(Maybe<IW_IBattlefieldTarget> possibleTarget)
        {
        }

        static private bool ThisPlayerCanStopGoThisTarget(Int32 byPlayerWithID, IW_Entity target)
        {
            // A null target gives false. Otherwise the owner must match and the marcher's control
            // must not be locked.
            return target != null && target.OwnerPlayerID == byPlayerWithID && !target.MarcherAspect.ControlLocked;
        }

        public void Exit()
        {
            // Ends selection without calling the callback and removes all glows. Unlike
            // CancelTargetSelection, it leaves the confirmed list and the guide hand as they are.
            _selectionCallback = Maybe.Nothing;
            _selectionTargetInputQueue.Clear();
            PoolManager.Pools[IW_GameConstants._selectionGlowPoolName].DespawnAll();
        }

        IEnumerator ShowTipsPivot()
        {
            // Waits one frame before showing the tips pivot.
            yield return 1;
            _tipsPivot.gameObject.SetActive(true);
        }

        private void DespawnTipsPivotChildren()
        {
            // Returns the tooltip cards to the pool and resets the whole long-press state.
            IW_GameConstants._uiTmpPoolName.DespawnChildren(_tipsPivot);
            _tipsShow = false;
            _timeIn = false;
            _pressDownTime = 0;
        }

        /// <summary>
        /// Seconds a press must last on a marcher before its tooltip cards appear.
        /// </summary>
        [SerializeField]
        private float _maxPressDownTime = 0.5f;

        Color GetSelectionGlowColor(IW_IBattlefieldTarget validTarget)
        {
            // Square targets always use the high colour. Other targets use the middle colour in
            // the second tutorial, the high colour in the third, and the normal colour elsewhere.
            if (validTarget is IW_BattlefieldTargetSquare)
            {
                return highSelectionGlowColor;
            }
            else
            {
                if (BattlefieldMirror.Mission == IW_MissionTypes.SecondTutorial)
                {
                    return middleSelectionGlowColor;
                }
                else if (BattlefieldMirror.Mission == IW_MissionTypes.ThirdTutorial)
                {
                    return highSelectionGlowColor;
                }
                else
                {
                    return normarlSelectionGlowColor;
                }
            }
        }

        float GetSelectionGlowHeightTimes()
        {
            // Only the second and third tutorials enlarge the hit area; elsewhere the factor 1
            // leaves it unchanged.
            if (BattlefieldMirror.Mission == IW_MissionTypes.SecondTutorial || BattlefieldMirror.Mission == IW_MissionTypes.ThirdTutorial)
            {
                return NewPlayerSelectGlowHeightTime;
            }
            return 1;
        }

        public void Update()
        {
            // True when guide mode is on and the current guide step is one of those listed. These
            // steps keep Update handling input while the battle is paused.
            bool guideModeDoesntStop = _guideWidget != null &&
                (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide29SelectCarbineMusketTarget ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide22HowToPass ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide11SelectDeployLine ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide14SelectManenverTarget ||
            _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine ||
            _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide18SelectRepairTarget ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide32StopIronclad ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide82SelectDeployLine ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine ||
            _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide92StopInfantry ||
                _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide35ContinueIronclad) && IW_Creator.Instance().GlobalConfig.GuideMode;

            // Nothing runs before Init sets the mirror. While the battle is paused, only the
            // listed guide steps keep Update going.
            if (BattlefieldMirror == null || (!guideModeDoesntStop && BattlefieldMirror.Paused))
            {
                return;
            }

            // Mouse position in world units; the hit tests for marchers and selection rects use
            // it.
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // All glows are despawned every frame and respawned below, so only the glows for the
            // current step remain.
            PoolManager.Pools[IW_GameConstants._selectionGlowPoolName].DespawnAll();

            // Clears the pulse on every marcher. Selectable entity targets get _EmissionColor back
            // further down in the same frame.
            foreach (IW_MarcherAndLocation thing in BattlefieldMirror.Things)
            {
                Color emissionColor = new Color(0, 0, 0, 0);
                if (thing.Marcher.Marcher != null)
                {
                    thing.Marcher.Marcher.EmissionOrNot(emissionColor);
                }
            }
            if (_selectionCallback.HasValue)
            {
                // Always has a value here, since the callback was just checked.
                Maybe<IEnumerable<IW_IBattlefieldTarget>> maybePossibleTargets = this.EnumerateValidTargetsIfCurrentlySelecting();
                if (maybePossibleTargets.HasValue)
                {
                    // Some guide steps get fixed glows on top of the valid targets: row 1 for the
                    // deploy and maneuver line steps, and rows 0, 2 and 3 for the later deploy
                    // steps. These glows are only drawn; picking still goes through the enumerated
                    // targets below.
                    switch (_guideWidget.CurrentGuide)
                        {
                            case IroncladWar_GuideWidget.GuideName.Guide11SelectDeployLine:
                            case IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine:
                                IW_IBattlefieldTarget _curTarget = new IW_BattlefieldTargetRow(1);
                                // The local-space rect, used to position the glow under the pivot.
                                Maybe<Rect> selectionRegion = _curTarget.GetSelectionRect(false);

                                if (BattlefieldMirror.Mission.StartEndJ != IW_GameConstants.StartEndJ && _curTarget is IW_BattlefieldTargetColumn)
                                {
                                    selectionRegion = Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetRegionOfBattlefieldSquares(
                                    new Index2((_curTarget as IW_BattlefieldTargetColumn).I, BattlefieldMirror.Mission.StartEndJ.I),
                                    new Index2((_curTarget as IW_BattlefieldTargetColumn).I, BattlefieldMirror.Mission.StartEndJ.J), false));
                                }
                                if (selectionRegion.HasValue)
                                {
                                    var selectionGlowTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_SelectionGlow);
                                    var selectionGlow = IW_GameConstants._selectionGlowPoolName.Spawn(selectionGlowTrans, IW_Creator.Instance().BattlefieldWidget.SelectionGlowPivot);
                                    // The glow is centred on the rect and its sprite is sized to
                                    // it, truncated to whole pixels.
                                    selectionGlow.localPosition = selectionRegion.Value.center;
                                    var selectionGlowSprite = selectionGlow.GetComponentInChildren<UISprite>();
                                    selectionGlowSprite.width = (int)selectionRegion.Value.width;
                                    selectionGlowSprite.height = (int)selectionRegion.Value.height;
                                    selectionGlowSprite.color = GetSelectionGlowColor(_curTarget);
                                    Maybe<Rect> gCurTargetRange = _curTarget.GetSelectionRect(true);
                                }
                                break;
                            case IroncladWar_GuideWidget.GuideName.Guide82SelectDeployLine:
                            case IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine:
                                IW_IBattlefieldTarget[] curTargets = new IW_IBattlefieldTarget[3] { 
                                new IW_BattlefieldTargetRow(0),
                                new IW_BattlefieldTargetRow(2),
                                new IW_BattlefieldTargetRow(3)
                            };
                                foreach (IW_IBattlefieldTarget target in curTargets)
                                {
                                    Maybe<Rect> selectionRect = target.GetSelectionRect(false);
                                    if (selectionRect.HasValue)
                                    {
                                        var canCommanTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_SelectionGlow);
                                        var _canCommandGlow = IW_GameConstants._selectionGlowPoolName.Spawn(canCommanTrans, IW_Creator.Instance().BattlefieldWidget.SelectionGlowPivot);
                                        _canCommandGlow.localPosition = selectionRect.Value.center;
                                        var selectionGlowSprite = _canCommandGlow.GetComponentInChildren<UISprite>();
                                        selectionGlowSprite.width = (int)selectionRect.Value.width;
                                        selectionGlowSprite.height = (int)selectionRect.Value.height;
                                        selectionGlowSprite.color = GetSelectionGlowColor(target);
                                        Maybe<Rect> gRange = target.GetSelectionRect(true);
                                    }
                                }
                                break;
                        }

                    // found records whether the pointer is over any valid target this frame.
                    // possibleTarget ends as the last target examined, or as the one confirmed.
                    bool found = false;
                    IW_IBattlefieldTarget possibleTarget =  null;
                    foreach (IW_IBattlefieldTarget target in maybePossibleTargets.Value)
                    {
                        possibleTarget = target;
                        Maybe<Rect> selectionRect = target.GetSelectionRect(false);
                        // In missions whose StartEndJ differs from the default, a column glow
                        // covers only the squares from StartEndJ.I to StartEndJ.J of that column,
                        // not the full column.
                        if (BattlefieldMirror.Mission.StartEndJ != IW_GameConstants.StartEndJ && target is IW_BattlefieldTargetColumn)
                        {
                            selectionRect = Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetRegionOfBattlefieldSquares(
                                    new Index2((target as IW_BattlefieldTargetColumn).I, BattlefieldMirror.Mission.StartEndJ.I),
                                    new Index2((target as IW_BattlefieldTargetColumn).I, BattlefieldMirror.Mission.StartEndJ.J), false));
                        }
                        if (selectionRect.HasValue)
                        {
                            // In the step after the repair guide, the hand shows once when a row-2
                            // target is valid; teachManeuver keeps it from being switched on again
                            // every frame.
                            if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess && !teachManeuver && target is IW_BattlefieldTargetRow && ((IW_BattlefieldTargetRow)target).J == 2)
                            {
                                _guideWidget.hand.SetActive(true);
                                teachManeuver = true;
                            }
                            var selectionGlowTrans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_SelectionGlow);
                            var selectionGlow = IW_GameConstants._selectionGlowPoolName.Spawn(selectionGlowTrans, IW_Creator.Instance().BattlefieldWidget.SelectionGlowPivot);
                            selectionGlow.localPosition = selectionRect.Value.center;
                            var selectionGlowSprite = selectionGlow.GetComponentInChildren<UISprite>();
                            selectionGlowSprite.width = (int)selectionRect.Value.width;
                            selectionGlowSprite.height = (int)selectionRect.Value.height;
                            selectionGlowSprite.color =  GetSelectionGlowColor(target);

                            // Hit testing uses the world-space rect, grown vertically in
                            // tutorials. Example: height 100 with factor 1.1 gives yOffset 5, so
                            // the rect spans 110 units.
                            Rect trueSelectionRect = new Rect(target.GetSelectionRect(true).Value);
                            float yOffset = trueSelectionRect.height * (GetSelectionGlowHeightTimes() - 1) / 2;
                            trueSelectionRect.yMax += yOffset;
                            trueSelectionRect.yMin -= yOffset;
                            // With the pointer outside, the target still glows but cannot be
                            // picked this frame.
                            if (!trueSelectionRect.Contains(mousePosition))
                            {
                                continue;
                            }
                        }
                        else if (target is IW_BattlefieldTargetEntity && !((target as IW_BattlefieldTargetEntity).Entity.MarcherAspect.MarcherStats.Marcher.PreventSelection))
                        {
                            // Entity targets whose stats do not forbid selection pulse with
                            // _EmissionColor and are hit-tested against their sprite bounds.
                            IW_BattlefieldTargetEntity curTarget = target as IW_BattlefieldTargetEntity;
                            IroncladWar_Marcher pmarcher = curTarget.Entity.Marcher;
                            Transform mTrans = pmarcher.transform;
                            pmarcher.EmissionOrNot(_EmissionColor);

                            // In that guide step, the battle is asked to pause on every frame that
                            // an entity target is shown.
                            if(_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide14SelectManenverTarget && IW_Creator.Instance().GlobalConfig.GuideMode)
                                IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(true);

                            if (!Ishovered(pmarcher.transform, mousePosition))
                                continue;
                        }
                        else
                        {
                            // Other targets, such as entities that forbid selection, neither glow
                            // nor can be picked.
                            continue;
                        }
                        // Reached only when the pointer is over this target.
                        found = true;
                        // A release over a target confirms the current step: that step leaves the
                        // queue and the target joins the output. Only the first matching target
                        // consumes a step on a release.
                        if (Input.GetMouseButtonUp(0))
                        {
                            // Guide steps advance on the release. Each case hides the current
                            // guide, and some resume the battle or schedule the next guide after a
                            // delay.
                            if (IW_Creator.Instance().GlobalConfig.GuideMode)
                            {
                                switch (_guideWidget.CurrentGuide)
                                {
                                    case IroncladWar_GuideWidget.GuideName.Guide11SelectDeployLine:
                                        _guideWidget.MakeBgTransparent();
                                        _guideWidget.DespawnCurrentGuide();
                                        IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(false);
                                        break;
                                    case IroncladWar_GuideWidget.GuideName.Guide14SelectManenverTarget:
                                        _guideWidget.DespawnCurrentGuide();
                                        _guideWidget.MakeBgTransparent();
                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                        {
                                            _guideWidget.CreateNextGuide();
                                            _guideWidget.RecoverBg();
                                            _guideWidget.RedrawBg();
                                        });
                                        break;
                                    case IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine:
                                    case IroncladWar_GuideWidget.GuideName.Guide82SelectDeployLine:
                                    case IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine:
                                        BattlefieldMirror.RequestPauseOrResume(false);
                                        _guideWidget.MakeBgTransparent();
                                        _guideWidget.DespawnCurrentGuide();
                                        break;
                                    case IroncladWar_GuideWidget.GuideName.Guide18SelectRepairTarget:
                                        BattlefieldMirror.RequestPauseOrResume(false);
                                        _guideWidget.DespawnCurrentGuide();
                                        _guideWidget.MakeBgTransparent();
                                        // The next guide appears after the guide delay plus 0.75
                                        // s. Its button handler does nothing while the guide is
                                        // not clickable, and it destroys its own listener so it
                                        // runs only once.
                                        LeanTween.delayedCall(_guideWidget.DelayTime + .75f, () =>
                                        {
                                            _guideWidget.CreateNextGuide();
                                            _guideWidget.RecoverBg();
                                            UIEventListener.Get(_guideWidget.Button).onClick = (a) =>
                                            {
                                                if (!_guideWidget.Clickable)
                                                {
                                                    return;
                                                }
                                                UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
                                                _guideWidget.DespawnCurrentGuide();
                                                _guideWidget.GuideBg.SetActive(false);
                                            };
                                        });
                                        break;
                                }
                            }
                            // Dequeue and Add happen in guide and normal play alike; break ends
                            // the loop, so one release confirms exactly one target.
                            _selectionTargetInputQueue.Dequeue();
                            _selectionTargetOutputList.Add(target);
                            break;
                        }
                    }
                    // Hint messages need a release above the low threshold and no guide on screen.
                    if (Input.GetMouseButtonUp(0) && mousePosition.y > _battleFieldLowestY&& _guideWidget._currentGuideTrans == null)
                     {
                         string msg = string.Empty;
                         if (possibleTarget!=null)
                         {
                             // If valid targets existed but none was under the pointer, the hint
                             // names the kind of the last target examined. When found is true, msg
                             // stays empty and nothing is shown.
                             if (!found)
                             {
                                 if (possibleTarget is IW_BattlefieldTargetRow || possibleTarget is IW_BattlefieldTargetColumn)
                                 {
                                     msg = "点击选择【闪烁的白条】";
                                 }
                                 else if (possibleTarget is IW_BattlefieldTargetSquare)
                                 {
                                     msg = "点击选择【闪烁的白块】";
                                 }
                                 else if (possibleTarget is IW_BattlefieldTargetEntity)
                                 {
                                     msg = "点击选择【闪烁的单位】";
                                 }
                             }
                         }
                         else
                         {
                             // If there were no valid targets at all, a marcher under the pointer
                             // gets a not-valid hint. Otherwise the hint depends on the card being
                             // played, and other cards give none.
                             var possibleThing = FindHoveredThing(BattlefieldMirror, mousePosition);
                             if (possibleThing != null)
                             {
                                 msg = "这不是一个有效的目标";
                             }
                             else if (selectionCardBeingPlayed == IW_CardTypes.PopupChassis)
                             {
                                 msg = "部署在【友方机甲】身后一格";
                             }
                             else if (selectionCardBeingPlayed == IW_CardTypes.Repair || selectionCardBeingPlayed.Suit == CardSuit.Part)
                             {
                                 msg = "需要以【友方机甲】为目标";
                             }
                         }
                         // Skipped while the mission story panel is showing.
                         if (msg != string.Empty && !IW_Creator.Instance().PlayerUIWidget.MissionStory.activeSelf)
                         {
                             ShowBattleMessage(msg);
                         }
                     }
                    // The final step has just been consumed. The callback receives the confirmed
                    // list, which CancelTargetSelection then clears, so a callback that keeps the
                    // list must copy it.
                    if (_selectionTargetInputQueue.Count == 0)
                    {
                        _selectionCallback.Value(_selectionTargetOutputList);
                        CancelTargetSelection();
                    }
                }
            }
            else
            {
                // Outside selection, a press on a marcher starts the tooltip timer.
                if (Input.GetMouseButtonDown(0))
                {
                    IW_MarcherAndLocation curThing = FindHoveredThing(BattlefieldMirror, mousePosition);

                    if (curThing != null)
                    {
                        _timeIn = true;
                        _pressDownTime = 0;
                    }
                }

                if (_timeIn)
                    {
                        // Frame time adds up while the press lasts. The pointer is re-tested only
                        // when the limit is crossed, so by then it may rest on a different
                        // marcher.
                        _pressDownTime += Time.deltaTime;
                        if (_pressDownTime > _maxPressDownTime)
                        {
                            IW_MarcherAndLocation curThing = FindHoveredThing(BattlefieldMirror, mousePosition);
                            if (curThing != null)
                            {
                                Index2 curThingLoc = curThing.Location;
                                // The tooltip anchors on the marcher's square in local space,
                                // raised by half the pixel height of the marcher's sprite.
                                Rect curThingRect = GetRegionOfGridIndex(curThingLoc, false);
                                Vector3 ptipsPos = curThingRect.center;
                                ptipsPos.y += curThing.Marcher.Marcher.MarcherSpriteRenderer.sprite.rect.height / 2;
                                // Ratio of the hand's scale to this widget's scale, so tooltip
                                // cards under the tips pivot appear at the hand's card size.
                                float bfwScale = IW_Creator.Instance().PlayerUIWidget.handWidget.transform.localScale.x / IW_Creator.Instance().BattlefieldWidget.transform.localScale.x;
                                IW_CardType curCard = curThing.Marcher.Marcher.PrimaryCard;
                                if (_useFullCard)
                                {
                                    var card = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card);
                                    var cardDir = 1;
                                    if (curThingLoc.I >= 4)
                                    {
                                        cardDir = -1;
                                    }
                                    var cardTrans = IW_GameConstants._uiTmpPoolName.Spawn(card, _tipsPivot);
                                    cardTrans.localScale = new Vector3(bfwScale, bfwScale, 1);
                                    var cardWidget = cardTrans.GetComponent<UIWidget>();
                                    float cardW = cardWidget.width * bfwScale;
                                    float cardH = cardWidget.height * bfwScale;
                                    // Vertical clamp: the card centre stays at least half a card
                                    // height above the grid's bottom corner and at least half a
                                    // card height below ScreenTop.
                                    if (ptipsPos.y < gridBottomLeft.localPosition.y + cardH / 2)
                                    {
                                        ptipsPos.y = gridBottomLeft.localPosition.y + cardH / 2;
                                    }
                                    if (ptipsPos.y > ScreenTop.localPosition.y - cardH / 2)
                                    {
                                        ptipsPos.y = ScreenTop.localPosition.y - cardH / 2;
                                    }
                                    // The card's near edge meets the square's edge. Example:
                                    // square centre x 250, width 100, card width 120 and direction
                                    // 1 give x = 250 + 50 + 60 = 360.
                                    ptipsPos.x = curThingRect.center.x + cardDir * curThingRect.width / 2 + cardDir * cardW / 2;
                                    cardTrans.localPosition = ptipsPos;
                                    cardTrans.GetComponent<IroncladWar_CardWidget>().Init(curCard, CardSize.Full, 0);

                                    // Each equipped Part card goes one card width further in the
                                    // same direction, at the same height; cards of other suits are
                                    // skipped.
                                    foreach (var part in curThing.Marcher.MarcherAspect.Equipment)
                                    {
                                        var curpart = part.Value.Card;
                                        if (curpart.Suit == CardSuit.Part)
                                        {
                                            ptipsPos.x += cardDir * cardW;
                                            cardTrans = IW_GameConstants._uiTmpPoolName.Spawn(card, _tipsPivot);
                                            cardTrans.localScale = new Vector3(bfwScale, bfwScale, 1);
                                            cardTrans.localPosition = ptipsPos;
                                            cardTrans.GetComponent<IroncladWar_CardWidget>().Init(curpart, CardSize.Full, 0);
                                        }
                                    }
                                }
                                // The timer stops and tips are marked shown even when no card was
                                // spawned.
                                _timeIn = false;
                                _pressDownTime = 0;
                                _tipsShow = true;
                            }
                        }
                    }
                    // Tooltips disappear as soon as the pointer leaves every marcher.
                    if (_tipsShow)
                    {
                        IW_MarcherAndLocation curThing = FindHoveredThing(BattlefieldMirror, mousePosition);
                        if (curThing == null)
                        {
                            DespawnTipsPivotChildren();
                        }
                    }
                    // A release after tooltips were shown only closes them, and the early return
                    // also skips the effect updates at the end of Update for that frame. Otherwise
                    // the release counts as a click: the press timer resets and the clicked
                    // marcher is handled.
                    if (Input.GetMouseButtonUp(0))
                    {
                        if (_tipsShow)
                        {
                            DespawnTipsPivotChildren();
                            return;
                        }
                        else
                        {
                            _tipsShow = false;
                            _timeIn = false;
                            _pressDownTime = 0;
                            IW_MarcherAndLocation curThing = FindHoveredThing(BattlefieldMirror, mousePosition);
                            if (!_selectionCallback.HasValue)
                            {
                                if (curThing != null && curThing.Marcher != null)
                            {
                                // Clicking a marcher owned by another player shows an enemy hint,
                                // unless a guide or the mission story is on screen.
                                if (BattlefieldMirror.LocalPlayer.PlayerID != curThing.Marcher.OwnerPlayerID && _guideWidget._currentGuideTrans == null && !IW_Creator.Instance().PlayerUIWidget.MissionStory.activeSelf)
                                {
                                    ShowBattleMessage("    敌方单位    ");

                                }
                                if (curThing.Marcher != null)
                                {
                                    if (ThisPlayerCanStopGoThisTarget(BattlefieldMirror.LocalPlayer.PlayerID, curThing.Marcher))
                                    {
                                        var target = curThing.Marcher;
                                        // Toggles the order: Go becomes Stop, and any other value
                                        // becomes Go.
                                        var stopOrGo = target.MarcherAspect.Control == StopOrGo.Go ? StopOrGo.Stop : StopOrGo.Go;
                                        // In guide mode, these branches refuse to toggle guide
                                        // marchers at steps where that toggle is not yet allowed,
                                        // and show a hint on the marcher instead. The < tests
                                        // depend on the declaration order of the guide name
                                        // values.
                                        if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide32StopIronclad2 && stopOrGo == StopOrGo.Stop && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide32StopIronclad && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide < IroncladWar_GuideWidget.GuideName.Guide35ContinueIronclad && stopOrGo == StopOrGo.Go && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide83AfterSelectDeployLine && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine && target.Marcher.GuideMarcher)
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else if (IW_Creator.Instance().GlobalConfig.GuideMode && _guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide93PraiseAndTellAnother && target.Marcher.GuideMarcher && curThing.Marcher.Marcher.PrimaryCard == IW_CardTypes.InexperiencedRiflemen && curThing.Location == new Index2(2, 1))
                                        {
                                            target.Marcher.SpawnNotControlledSameHint(stopOrGo);
                                            return;
                                        }
                                        else
                                        {
                                            IroncladWar_Marcher marcher = curThing.Marcher.Marcher;
                                            // Marchers in column 8 cannot be toggled; a message is
                                            // shown instead.
                                            if (marcher.Square.I == 8)
                                            {
                                                ShowBattleMessage("【敌方单位出生点】无法暂停");
                                                return;
                                            }
                                            // The request goes to the mirror; the marcher's order
                                            // changes there, not here.
                                            BattlefieldMirror.RequestStartOrStopMarcher(target, stopOrGo);
                                            if (IW_Creator.Instance().GlobalConfig.GuideMode)
                                            {
                                                switch (_guideWidget.CurrentGuide)
                                                {
                                                    // After the ironclad is stopped, the next guide
                                                    // appears after the guide delay. Its button resumes
                                                    // the battle once the guide is clickable.
                                                    case IroncladWar_GuideWidget.GuideName.Guide32StopIronclad:
                                                        _guideWidget.MakeBgTransparent();
                                                        _guideWidget.DespawnCurrentGuide();
                                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                                        {
                                                            _guideWidget.CreateNextGuide();
                                                            _guideWidget.RecoverBg();
                                                            _guideWidget.RedrawBg();
                                                            UIEventListener.Get(_guideWidget.Button).onClick = (a) =>
                                                            {
                                                                if (!_guideWidget.Clickable)
                                                                {
                                                                    return;
                                                                }
                                                                UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
                                                                _guideWidget.MakeBgTransparent();
                                                                _guideWidget.DespawnCurrentGuide();
                                                                BattlefieldMirror.RequestPauseOrResume(false);
                                                            };
                                                        });
                                                        break;
                                                    case IroncladWar_GuideWidget.GuideName.Guide92StopInfantry:
                                                        _guideWidget.MakeBgTransparent();
                                                        _guideWidget.DespawnCurrentGuide();
                                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                                        {
                                                            _guideWidget.CreateNextGuide();
                                                            _guideWidget.RecoverBg();
                                                            _guideWidget.RedrawBg();
                                                            UIEventListener.Get(_guideWidget.Button).onClick = (a) =>
                                                            {
                                                                if (!_guideWidget.Clickable)
                                                                {
                                                                    return;
                                                                }
                                                                UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
                                                                _guideWidget.MakeBgTransparent();
                                                                _guideWidget.DespawnCurrentGuide();
                                                                BattlefieldMirror.RequestPauseOrResume(false);
                                                                // Stores the guide step reached in the profile slot
                                                                // and saves the profile.
                                                                IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
                                                                IW_GameGlobal.CurrentProfile.Save();
                                                            };
                                                        });
                                                        break;
                                                    // Pauses the battle and hides every NPC dialog pivot
                                                    // under this widget, including inactive ones. It
                                                    // then shows two more guides in a chain; the second
                                                    // button resumes the battle and hides the guide
                                                    // widget.
                                                    case IroncladWar_GuideWidget.GuideName.Guide35ContinueIronclad:
                                                        BattlefieldMirror.RequestPauseOrResume(true);
                                                        _guideWidget.MakeBgTransparent();
                                                        _guideWidget.DespawnCurrentGuide();
                                                        IroncladWar_NPC[] mNocs = IW_Creator.Instance().BattlefieldWidget.GetComponentsInChildren<IroncladWar_NPC>(true);
                                                        for (int i = 0; i < mNocs.Length; i++)
                                                        {
                                                            Transform dialogPivot = mNocs[i].transform.Find("DialogPivot");
                                                            if (dialogPivot != null)
                                                            {
                                                                dialogPivot.gameObject.SetActive(false);
                                                            }
                                                        }
                                                        LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                                        {
                                                            _guideWidget.CreateNextGuide();
                                                            _guideWidget.RecoverBg();
                                                            _guideWidget.RedrawBg();
                                                            UIEventListener.Get(_guideWidget.Button).onClick = (a) =>
                                                            {
                                                                if (!_guideWidget.Clickable)
                                                                {
                                                                    return;
                                                                }
                                                                UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
                                                                _guideWidget.MakeBgTransparent();
                                                                _guideWidget.DespawnCurrentGuide();
                                                                LeanTween.delayedCall(_guideWidget.DelayTime, () =>
                                                                {
                                                                    _guideWidget.CreateNextGuide();
                                                                    _guideWidget.RecoverBg();
                                                                    _guideWidget.RedrawBg();
                                                                    UIEventListener.Get(_guideWidget.Button).onClick = (b) =>
                                                                    {
                                                                        if (!_guideWidget.Clickable)
                                                                        {
                                                                            return;
                                                                        }
                                                                        UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
                                                                        BattlefieldMirror.RequestPauseOrResume(false);
                                                                        _guideWidget.MakeBgTransparent();
                                                                        _guideWidget.DespawnCurrentGuide();
                                                                        _guideWidget.GuideWidgetGo.SetActive(false);
                                                                    };
                                                                });
                                                            };
                                                        });
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The effect updates below run on every frame that Update does not return early, both
            // in and out of selection.
            float deltaTime = Time.deltaTime;

            // Example: BloomAmount 0.5 with direction 1 and a frame of 0.02 s becomes 0.52, and it
            // never passes 0.98.
            BloomAmount = Utility.Clamp(0, .98f, BloomAmount + BloomFadeDirection * deltaTime);
            BlustAmount = Utility.Clamp(0, 1f, BlustAmount + BlustFadeDirection * deltaTime);

            //round up time for tutorial speech bubbles
            if (BattlefieldMirror.GameStarted)
            {
                tutorialSpeechBubbleTimer += deltaTime;
            }

            if (PlayBackgroundEffects)
            {
                nextBattlefieldEffectTime -= deltaTime;
            }
            // The countdown starts at 0, so the first Update that gets this far requests an
            // effect.
            if (nextBattlefieldEffectTime <= 0)
            {
                nextBattlefieldEffectTime = BattlefieldMirror.Mission.GetNextBackgroundEffect(BattlefieldMirror.Population, this,false);
            }

            foreach (var square in BattlefieldMirror.Squares)
            {
                // Trap animations on every square advance by the same frame time.
                square.Square.TrapAnimationManager.Update(deltaTime);
            }

            // Frame-rate independent decay: after one second the strength has been multiplied by
            // 0.05. A gentle shake of 2 falls below 1 after about 0.23 s and is then set to zero.
            cameraShakeIntensity *= (float)Math.Pow(CameraShakeDecayFactor, deltaTime);
            if (cameraShakeIntensity < 1f)
            {
                cameraShakeIntensity = 0f;
            }
        }
    }
}
