/*
 * Runs the battle HUD from the mirrored battlefield, which Init must set before SetSpeed or Update
 * run. Each frame it redraws the two action-point digits when the count changes, eases the
 * progress bar toward the next action point, and turns the turn-counter hand toward the angle for
 * the current phase. SetSpeed cycles the global time scale. At set guide steps it requests a
 * pause, and the paused flag, which CreateNextGuide toggles, freezes the hand's target in later
 * phases.
 */
using System;
using Impeller;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

namespace IroncladWar
{
public class IroncladWar_DeckWidget : MonoBehaviour
{
    const string topPrefix = "UI_Bottom_APCounter_Top";
    const string bottomPrefix = "UI_Bottom_APCounter_Bottom";

    public UISprite ApProgress;
    public Transform ApProgressStart;
    public Transform ApProgressEnd;

    public UISprite leftTop;
    public UISprite leftBottom;
    public UISprite rightTop;
    public UISprite rightBottom;

    public Transform turnCounterHand;
    public GameObject SkillButtons;

    public GameObject RecycleButton;

    public GameObject SpeedButton;

    float[] speeds = new[] { 1f, 1.5f, 2f };
    int speedsIndex = 0;

    IW_BattlefieldMirror battlefield;
    bool paused;

    int lastDisplayedAP = -1;
    float desiredHandLocation = 90f;
    float currentHandLocation = 90f;

    static readonly float barResetSpeed = 4.34f;
    static readonly float barMoveSpeed = 8f;

    static readonly float rotationSpeed = 400f; // in degrees over second

    BattlefieldTurnPhase lastKnownPhase = BattlefieldTurnPhase.React;

    public void SetSpeed()
    {
        // The mission's SpeedIndex must be 0, 1 or 2 to index speeds.
        speedsIndex = battlefield.Mission.SpeedIndex;
        IW_Creator.Instance().GlobalConfig.timeScale = speeds[speedsIndex];
        SpeedButton.transform.Find("Label").GetComponent<UILabel>().text = speeds[speedsIndex].ToString() + "X";
        UIEventListener.Get(SpeedButton).onClick = delegate
        {
            speedsIndex++;
            // Clicks cycle 1, 1.5, 2 and back to 1, shown as for example "1.5X".
            if (speedsIndex >= speeds.Length) speedsIndex = 0;
            IW_Creator.Instance().GlobalConfig.timeScale = speeds[speedsIndex];
            SpeedButton.transform.Find("Label").GetComponent<UILabel>().text = speeds[speedsIndex].ToString() + "X";
        };
    }

    public void Init(IW_BattlefieldMirror battlefield)
    {
        this.battlefield = battlefield;
    }

    static readonly Vector2 TurnPhaseWarningBasePosition = new Vector2(13f, 480f);
    public void Update()
    {
        var guideWidget = IW_Creator.Instance().GuideWidget;

        // Update AP static things
        {
            // Digit sprites change only when the count does; 37 gives tens 3 and ones 7, while 125
            // clamps the tens to 9 and shows 95.
            if (lastDisplayedAP != battlefield.LocalPlayer.AvailableActionPoints)
            {
                lastDisplayedAP = battlefield.LocalPlayer.AvailableActionPoints;

                int posTens = Mathf.Clamp(lastDisplayedAP / 10, 0, 9);
                leftTop.spriteName = topPrefix + posTens.ToString();
                leftBottom.spriteName = bottomPrefix + posTens.ToString();

                int posOnes = lastDisplayedAP % 10;
                rightTop.spriteName = topPrefix + posOnes.ToString();
                rightBottom.spriteName = bottomPrefix + posOnes.ToString();
            }

            UpdateAPProgress();
        }

        // Update Turn Counter
        {
            // Only rotate as needed, instead of altering the constant rotation based on the clock
            var config = IW_Creator.Instance().GlobalConfig;

            switch (battlefield.CurrentTurnProgress.CurrentTurnPhase)
            {
                case BattlefieldTurnPhase.Deploy:
                    desiredHandLocation = 90f;
                    if(guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide3StartGame1)
                    {
                        IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(true);
                    }
                    break;
                case BattlefieldTurnPhase.React:
                    // The hand sweeps from 90 to -90 as the react progress grows; progress 0.5
                    // gives 0.
                    desiredHandLocation = 90f - 180f * battlefield.CurrentTurnProgress.GetProgress();
                    if(guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide80StartGame4 ||
                        guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide89StartGame5)
                    {
                        IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror.RequestPauseOrResume(true);
                    }
                    break;
                case BattlefieldTurnPhase.PostReact:
                    // While paused, the later phases keep the previous target, so the hand holds
                    // still.
                    if (!paused)
                    {
						desiredHandLocation = -90f;
                        if(guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide29SelectCarbineMusketTarget)
                        {
						    IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume (true);
                        }
					}
                    break;
                case BattlefieldTurnPhase.Attack:
                    if (!paused)
                    {
						desiredHandLocation = -120f;
					}
                    break;
                case BattlefieldTurnPhase.Kill:
                    if (!paused)
                    {
						desiredHandLocation = -180f;
					}
                    break;
                case BattlefieldTurnPhase.Move:
                    if (!paused)
                    {
						desiredHandLocation = 120f;
					}
                    break;
            }

            // Adding whole turns makes the current angle at least the target, so the hand only
            // turns toward lower angles. Going from Kill at -180 to Move at 120 lifts it to 180
            // and then turns down 60 degrees.
            while (currentHandLocation < desiredHandLocation)
            {
                currentHandLocation += 360f;
            }

            // It turns at most 400 degrees per second and stops exactly on the target.
            currentHandLocation = Math.Max(desiredHandLocation, currentHandLocation - Time.deltaTime * rotationSpeed);
            turnCounterHand.rotation = Quaternion.AngleAxis(currentHandLocation, Vector3.forward);
        }
    }

    #region Guide

    /// <summary>
    /// Pauses the battlefield and the hand, then shows the next guide after DelayTime. A click on
    /// the guide button, only while Clickable, removes its listener, hides the guide and resumes.
    /// </summary>
    void CreateNextGuide(Transform source = null)
    {
        var guideWidget = IW_Creator.Instance().GuideWidget;
        battlefield.RequestPauseOrResume(true);
        paused = true;

        guideWidget.MakeBgTransparent();
        guideWidget.DespawnCurrentGuide();
        LeanTween.delayedCall(guideWidget.DelayTime, delegate ()
        {
            guideWidget.CreateNextGuide(source);
            guideWidget.RecoverBg();

            UIEventListener.Get(guideWidget.Button).onClick = delegate (GameObject go)
            {
                if (!guideWidget.Clickable)
                {
                    return;
                }
                Destroy(guideWidget.Button.GetComponent<UIEventListener>());
                guideWidget.DespawnCurrentGuide();
                guideWidget.MakeBgTransparent();
                battlefield.RequestPauseOrResume(false);
                paused = false;
            };
        });
    }
    #endregion

    #region AP To Next Turn Bar

    /// <summary>
    /// currentBarProgress is the drawn value, which trails desiredBarProgress.
    /// </summary>
    private float currentBarProgress = 0f;
    private float desiredBarProgress = 0f;
    private bool barProgressResettingToZero = false;

    private void UpdateAPProgress()
    {
        desiredBarProgress = battlefield.CurrentActionPointProgress.GetProgress();

        var barProgressChange = desiredBarProgress - currentBarProgress;
        // A drop of more than half the bar is taken as a new cycle: the bar runs back to 0 at 4.34
        // per second before easing again, for example from 0.95 in about 0.22 seconds.
        if (barProgressChange < -.5f)
        {
            barProgressResettingToZero = true;
        }

        if (barProgressResettingToZero)
        {
            currentBarProgress -= barResetSpeed * Time.deltaTime;
            if (currentBarProgress <= 0f)
            {
                currentBarProgress = 0f;
                barProgressResettingToZero = false;
            }
        }
        else
        {
            // Moves a share of the gap each frame: current 0.2, target 0.6 and 0.02 seconds give
            // 0.2 + 8 × 0.4 × 0.02 = 0.264.
            currentBarProgress += barMoveSpeed * barProgressChange * Time.deltaTime;
        }

        // The marker sits between the start and end transforms, with the progress passed through
        // Utility.Clamp with bounds 0 and 1.
        var desiredPos = ApProgressStart.localPosition + (ApProgressEnd.transform.localPosition - ApProgressStart.transform.localPosition) * Utility.Clamp(0f, 1f, currentBarProgress);
        ApProgress.transform.localPosition = desiredPos;
    }
    #endregion
}
}
