/*
 * Drives one mission icon on the campaign map. It builds the icon's look from its tile-state
 * flags, sends clicks to the lobby's mission selection only when the current tutorial step allows
 * it, and plays the unlock sequence. Init sets the sprites, the click handler and the first state,
 * and later changes to State recompose the icon. BuildUnlockPathScene lays a dotted path of pooled
 * pips from the previous icon to this one. For a newly unlocked mission it draws the path pip by
 * pip, then drops the icon in with a tween and may advance the guide and show a gift. Pips are
 * recorded in the lobby's PathPips dictionary under this icon's parent, so rebuilding a path skips
 * dots that already exist.
 */
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_MapIconWidget : MonoBehaviour
    {
        [SerializeField]
        private UISprite baseSprite = null;
        [SerializeField]
        private UISprite levelSprite = null;

        public IW_MissionType Mission = null;

        /// <summary>
        /// Holds the flags last applied. Init writes it directly, while the State setter recomposes
        /// the icon only when the flags differ from this value.
        /// </summary>
        private IroncladWar_LobbyWidget.MissionTileState state = IroncladWar_LobbyWidget.MissionTileState.None;
        private bool isSelected = false;
        /// <summary>
        /// Set by ComposeMapIcon for newly unlocked or newly cleared tiles. StartAnimations starts
        /// the unlock timer only while this is true.
        /// </summary>
        private bool animationsPending = false;
        //Start pos of the twn
        public float twnStartY = 200;
        public float twnTime = 0.3f;
        public float dustStartTime = 0.2f;
        /// <summary>
        /// A value of -1 means the unlock timer has not started. StartAnimations moves it to 0, and
        /// nothing here resets it.
        /// </summary>
        private float unlockAnimTime = -1.0f;
        /// <summary>
        /// Index of the next pip in the step-by-step path chain. It starts at 3, so the first three
        /// steps beside the previous icon stay empty.
        /// </summary>
        private int counter = 3;
        public LeanTweenType twnType = LeanTweenType.easeOutBounce;


        [SerializeField]
        private GameObject _glow = null;
        public Transform FramePivot;

        public IroncladWar_LobbyWidget.MissionTileState State
        {
            get { return this.state; }
            set
            {
                if (value == this.state) return;
                // Runs only on a real change, so setting the same flags twice neither reactivates
                // the object nor re-arms the animations.
                ComposeMapIcon(value);
                this.state = value;
            }
        }
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                this._glow.SetActive(value);
                // True while the lobby's card-unlock page is open.
                bool isSelectedFirstPackCard = IW_Creator.Instance().LobbyWidget.CardUnlockWidget.UnlockPageWidget.gameObject.gameObject.activeSelf;
                // A newly unlocked icon keeps its glow off while that page is showing, even when
                // selected.
                if (State.HasFlag(IroncladWar_LobbyWidget.MissionTileState.NewlyUnlocked) && isSelectedFirstPackCard){
                    this._glow.SetActive(false);
                }
				// When this icon is selected while the lobby holds an after-click mission
				// different from its current selection, the glow stays off.
				if (value && IW_Creator.Instance().LobbyWidget._selectionMissionAfterClick != null && IW_Creator.Instance().LobbyWidget._selectionMission != IW_Creator.Instance().LobbyWidget._selectionMissionAfterClick) {
					_glow.SetActive (false);
				}
            }
        }

        public void Init(IW_MissionType mission, IroncladWar_LobbyWidget.MissionTileState state)
        {
            // Swaps the sprite on this GameObject's own UISprite, not on baseSprite.
            if (state.HasFlag(IroncladWar_LobbyWidget.MissionTileState.FullyCleared))
            {
                GetComponent<UISprite>().spriteName = "UI_Map_Icon_Base_Star_00001";
            }
            Mission = mission;

            this.levelSprite.spriteName = mission.mapIconSpriteName;
            this.levelSprite.MakePixelPerfect();

            // The handler captures Init's mission and state parameters. A later change to State
            // does not change which clicks get through.
            UIEventListener.Get(gameObject).onClick = delegate (GameObject a)
            {
                // Clicks are ignored while the campaign map is scaled away from (1,1,1).
                if (IW_Creator.Instance().LobbyWidget._campaignMapTrans.localScale != Vector3.one)
                {
                    return;
                }
                if (state.HasFlag(IroncladWar_LobbyWidget.MissionTileState.Enabled))
                {

					IW_Creator iwManager = IW_Creator.Instance ();
					// Each tutorial step allows only its own mission; any other enabled icon does
					// nothing until the guide reaches guide95FifthMissionAward.
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide2SelectMission1 && mission == IW_MissionTypes.SecondTutorial) {

						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					}
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide20SelectMission2 && mission == IW_MissionTypes.ThirdTutorial) {
						
						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					}
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide46SelectMission3 && mission == IW_MissionTypes.WashingtonDC) {
						
						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					}
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide76SelectMission4 && mission == IW_MissionTypes.SwampVA) {
						
						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					}
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide84SelectMission5 && mission == IW_MissionTypes.CharlestonSC) {
						
						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					}
					// During any of these three steps, every enabled mission can be selected, not
					// only one tutorial mission.
					if (iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide65StartGame3 
						|| iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck 
						|| iwManager.GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess)
						{
						
						IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
					} 
                    // This relies on the GuideName enum order: every step from guide95FifthMissionAward on
                    // lets any enabled mission be selected.
                    if (iwManager.GuideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.guide95FifthMissionAward)
                    {
                        IW_Creator.Instance().LobbyWidget.SelectMission(this.Mission, this.transform);
                    }
                }
                return;
            };

            ComposeMapIcon(state);
            this.state = state;
        }

        public void StartAnimations()
        {
            // Starts the timer only once: the first call moves it from -1 to 0, and later calls
            // see 0 and do nothing.
            if (this.animationsPending && this.unlockAnimTime < 0.0f)
            {
                this.unlockAnimTime = 0;
            }
        }

        private void ComposeMapIcon(IroncladWar_LobbyWidget.MissionTileState newState)
        {
            // A locked tile returns without touching the object's active state, so the icon stays
            // as it was.
            if (!newState.HasFlag(IroncladWar_LobbyWidget.MissionTileState.Unlocked))
            {
                return;
            }
            // A newly unlocked icon is not activated here. ShowNewlyunlocked activates it when it
            // drops in.
            if (newState.HasFlag(IroncladWar_LobbyWidget.MissionTileState.NewlyUnlocked))
            {
                this.animationsPending = true;
            }
            else if (newState.HasFlag(IroncladWar_LobbyWidget.MissionTileState.NewlyCleared))
            {
                gameObject.SetActive(true);
                this.animationsPending = true;
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public void BuildUnlockPathScene(Transform previousMapIcon, bool draw=true)
        {
            if (!State.HasFlag(IroncladWar_LobbyWidget.MissionTileState.Unlocked))
            {
                return;
            }
            if (previousMapIcon == null)
            {
                return;
            }

            // The path runs between the two icons' parent transforms, measured in their parents'
            // local space.
            Vector3 pathVector = this.transform.parent.localPosition - previousMapIcon.parent.localPosition;
            Vector3 drawPos = previousMapIcon.parent.localPosition;
            // Each pip step is 10 units along the path direction.
            Vector3 dotOffset = pathVector.normalized * 10.0f;
            float targettedTime = (this.unlockAnimTime >= 0) ? ((this.state.HasFlag(IroncladWar_LobbyWidget.MissionTileState.NewlyUnlocked)) ? (this.unlockAnimTime * 100.0f) : float.MaxValue) : ((this.animationsPending) ? -1.0f : float.MaxValue);
            if (State.HasFlag(IroncladWar_LobbyWidget.MissionTileState.NewlyUnlocked))
            {
                // Without drawing, the path is skipped and the icon drops in at once.
                if (!draw)
                {
                    ShowNewlyunlocked();
                }
                else
                {
                    counter = 3;
                    DrawPathAndShowNewlyUnlocked(pathVector, drawPos, dotOffset);
                }
            }
            else
            {
                if (!draw)
                {
                    return;
                }
                // For a distance of 65, magnitude/10 is 6.5, so i runs from 3 to 6 and places pips
                // at 30, 40, 50 and 60 units from the previous icon.
                for (int i = 3; i < pathVector.magnitude / 10; i++)
                {
                    this.SpawnPathPipOrNot(i, drawPos, dotOffset);
                }
            }
        }


        private void DrawPathAndShowNewlyUnlocked(Vector3 pathVector, Vector3 drawPos, Vector3 dotOffset)
        {
            // The pip is placed before the bound check, so index 3 is always spawned, even on a
            // path shorter than 30 units.
            SpawnPathPipOrNot(counter, drawPos, dotOffset);
            counter++;
            if (counter < (pathVector.magnitude / 10))
            {
                // Adds one pip every 0.01 s. The chain shares the counter field, so calling
                // BuildUnlockPathScene again mid-chain resets it to 3.
                LeanTween.delayedCall(0.01f, () =>
                {
                    DrawPathAndShowNewlyUnlocked(pathVector, drawPos, dotOffset);
                });
            }
            else
            {
                ShowNewlyunlocked();
                // After the path finishes, a click on the lobby's ColorEgg replays the drop-in for
                // this icon.
                UIEventListener.Get(IW_Creator.Instance().LobbyWidget.ColorEgg).onClick = delegate (GameObject a)
                {
                    ShowNewlyunlocked();
                };
            }

        }

        private void ShowNewlyunlocked()
        {
            // These three missions each open a map tab: its click handler is invoked with null,
            // its button is enabled and its "Disable" child is hidden.
            if (Mission == IW_MissionTypes.WickenbergAZ)
            {
                UIEventListener.Get(IW_Creator.Instance().LobbyWidget.ButtonMaps[1]).onClick.Invoke(null);
                IW_Creator.Instance().LobbyWidget.ButtonMaps[1].GetComponent<UIButton>().isEnabled = true;
                IW_Creator.Instance().LobbyWidget.ButtonMaps[1].transform.Find("Disable").gameObject.SetActive(false);
            }
            else if (Mission == IW_MissionTypes.DLC2_Mission2)
            {
                UIEventListener.Get(IW_Creator.Instance().LobbyWidget.ButtonMaps[2]).onClick.Invoke(null);
                IW_Creator.Instance().LobbyWidget.ButtonMaps[2].GetComponent<UIButton>().isEnabled = true;
                IW_Creator.Instance().LobbyWidget.ButtonMaps[2].transform.Find("Disable").gameObject.SetActive(false);
            }
            else if (Mission == IW_MissionTypes.DLC1_Mission1)
            {
                UIEventListener.Get(IW_Creator.Instance().LobbyWidget.ButtonMaps[3]).onClick.Invoke(null);
                IW_Creator.Instance().LobbyWidget.ButtonMaps[3].GetComponent<UIButton>().isEnabled = true;
                IW_Creator.Instance().LobbyWidget.ButtonMaps[3].transform.Find("Disable").gameObject.SetActive(false);
            }
            gameObject.SetActive(true);
            this._glow.SetActive(false);

            // The icon starts twnStartY above its rest spot and tweens to y = 0. With the defaults
            // it falls 200 units in 0.3 s with a bounce.
            this.gameObject.transform.localPosition = new Vector3(0, this.twnStartY, 0);

            LeanTween.moveLocalY(this.gameObject, 0, this.twnTime).setEase(twnType).onComplete = delegate ()
            {
                IroncladWar_LobbyWidget lobbyWidget = IW_Creator.Instance().LobbyWidget;
                IroncladWar_GuideWidget guideWidget = IW_Creator.Instance().GuideWidget;
        
                // Guide checks wait DelayTime3 after landing, while the landing sound and glow
                // below fire at once.
                LeanTween.delayedCall(guideWidget.DelayTime3, () =>
                {
                    // Each case acts only when this icon is the Main campaign mission at the index
                    // given. The last three cases also advance the guide and save the profile
                    // before showing the gift.
                    switch (guideWidget.CurrentGuide)
                    {
                            case IroncladWar_GuideWidget.GuideName.Guide19PraiseRepairSuccess:
						if (Mission == IW_CampaignTypes.Main.Missions [1]) {
                            IW_Creator.Instance().LobbyWidget.ShowGuideGift();
						}
						break;
					case IroncladWar_GuideWidget.GuideName.Guide37FinalHint:
						if (Mission == IW_CampaignTypes.Main.Missions [2]) {
                            IW_Creator.Instance().LobbyWidget.ShowGuideGift();
						}
						break;
					case IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck:
					case IroncladWar_GuideWidget.GuideName.Guide65StartGame3:
						if (Mission == IW_CampaignTypes.Main.Missions [3]) {
							guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide66ThirdMissionComplete;
							IW_GameGlobal.CurrentProfile.Save ();
                            IW_Creator.Instance().LobbyWidget.ShowGuideGift();
						}
						break;
					case IroncladWar_GuideWidget.GuideName.Guide83PraiseFlagSuccess:
						if (Mission == IW_CampaignTypes.Main.Missions [4]) {
							guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide84FourthMissionComplete;
							IW_GameGlobal.CurrentProfile.Save ();
                            IW_Creator.Instance().LobbyWidget.ShowGuideGift();
						}
						break;
					case IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother:
						if (Mission == IW_CampaignTypes.Main.Missions [5]) {
							guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide94FifthMissionComplete;
							IW_GameGlobal.CurrentProfile.Save ();
                            IW_Creator.Instance().LobbyWidget.ShowGuideGift();
						}
						break;
					}
                });
                Sounds.UI.MapIconLands.Play();
                this._glow.SetActive(true);
            };
        }

        private void SpawnPathPipOrNot(int i, Vector3 drawPos, Vector3 dotOffset)
        {
            // Pip i sits at drawPos + i × dotOffset. For example, i = 4 with a 10-unit offset
            // gives a point 40 units along the path.
            var pos = drawPos + (i * dotOffset);
            System.Collections.Generic.List<Transform> pathPoints = null;
            Transform parent = transform.parent;
            // Pips are grouped per path, keyed by this icon's parent.
            if (IW_Creator.Instance().LobbyWidget.PathPips.ContainsKey(parent))
            {
                pathPoints = IW_Creator.Instance().LobbyWidget.PathPips[parent];

                for (int j = 0; j < pathPoints.Count; j++)
                {
                    // Unity's Vector3 == compares within a small tolerance. A pip already at this
                    // spot means no new one is spawned.
                    if (pathPoints[j].localPosition == pos)
                    {
                        return;
                    }
                }
            }
            else
            {
                pathPoints = new System.Collections.Generic.List<Transform>();
                IW_Creator.Instance().LobbyWidget.PathPips.Add(parent, pathPoints);
            }

            Transform tempPip = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_PathPip);
            // The pip comes from the persistent UI pool and is parented to PathPipsPivot, so pos
            // is applied in that pivot's local space.
            Transform pip = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName, tempPip, IW_Creator.Instance().LobbyWidget.PathPipsPivot);

            pip.localPosition = pos;
            pathPoints.Add(pip);
            IW_Creator.Instance().LobbyWidget.PathPips[parent] = pathPoints;
        }
    }
}
