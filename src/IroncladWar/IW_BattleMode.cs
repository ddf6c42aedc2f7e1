/*
 * Runs the client side of one battle as a program state. It wraps outgoing battle messages for the
 * lobby server, drains incoming server messages every frame, and routes them to the battlefield
 * mirror, the player UI or its own handlers. Update advances the network proxy, the unit
 * population (unless paused) and chat. Once the battle has concluded, Update returns a transition
 * to the lobby or the title screen. BuildScene starts the mission story intro, whose portraits
 * play one queued line at a time until a click dismisses it and asks the server to skip the intro.
 * At game end the post-battle report becomes unlock events, card unlocks and upgrade counts, which
 * are saved to the current profile and handed to the lobby.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public sealed class IW_BattleMode : IProgramState, IW_IClientChannel
	{

		readonly IW_IServerProxy 			serverProxy;
		readonly IW_PartyState 				partyState;
		/// <summary>
		/// Set from the constructor's returnToQuickSkirmish flag. When true, no unlock events are
		/// computed at game end, and the server proxy is left when the state transitions away.
		/// </summary>
		public readonly bool isQuickSkirmish;

		/// <summary>
		/// Wraps each battle message in a lobby message tagged with this battle's network key. The
		/// battlefield mirror is given this same delegate for its own requests.
		/// </summary>
		Action<IW_BattleServerMessage> 		sendToServer;
		readonly IroncladWar_PlayerUIWidget playerUI;
		public readonly IW_BattlefieldMirror battlefieldMirror;

		readonly IW_Deck yourDeck; // for convenience

		/// <summary>
		/// Present or Nothing per challenge slot. When absent, the Act calls in
		/// Handle_DescribeAchievementEvent and the checks in
		/// DetermineUnlockEventsCompletedInThisMission do nothing for that slot.
		/// </summary>
		readonly Maybe<IW_UnlockChallengeTracker> challengeTracker1;
		readonly Maybe<IW_UnlockChallengeTracker> challengeTracker2;
		readonly Maybe<IW_UnlockChallengeTracker> challengeTracker3;

		/// <summary>
		/// Once this holds a value, the next Update stops the soundscape loop and returns a
		/// transition to it.
		/// </summary>
		Maybe<IProgramState> nextProgramState = Maybe.Nothing;

		readonly IW_BattlefieldChatWidget chatOverlayWidget;
		/// <summary>
		/// Set by LeaveChannelVoluntarily just before the Left message is sent.
		/// </summary>
		public bool initiatedGoodbyeMessage;
		bool receivedGoodbyeMessage;
		bool showEscapeMenu;
		float timeSpentChoosingDecks;
		/// <summary>
		/// Seconds since the post-battle report arrived. It drives PostBattleScrollProgress and
		/// stays at zero until a report exists.
		/// </summary>
		float matchSummaryDisplayTimer;
		/// <summary>
		/// Set by Action_PostStoryComplete. From then on every Update queues the lobby or title
		/// state as the next program state.
		/// </summary>
		bool continueAfterBattleConcluded;
		/// <summary>
		/// Collects unlock events, the newly-cleared flag and upgrade counts during the match. It
		/// is passed to the mission summary and then to the lobby state.
		/// </summary>
		readonly IW_CardUnlockReport cardUnlockReport = new IW_CardUnlockReport();
		/// <summary>
		/// Set when a story must be shown after the mission. It also stops Update from calling
		/// Action_MissionSummaryContinue again.
		/// </summary>
		bool fadeIntoLobby;
		/// <summary>
		/// Becomes true on the first turn-progress message. Update waits for it before discarding
		/// the intro animation.
		/// </summary>
		bool matchStarted;
		DateTime matchStartTime = DateTime.Now;
		bool votedToSkipIntro;
		/// <summary>
		/// Chooses the title screen instead of the lobby when the battle concludes.
		/// </summary>
		bool hostLeft;

		/// <summary>
		/// Seconds the post-battle scroll takes to go from fully offscreen (0) to fully onscreen
		/// (1) once the delay has passed.
		/// </summary>
		static readonly float PostBattleReportScrollTime = 0.6f;

		bool haveRecordedMatchResults;
		/// <summary>
		/// Total seconds this state has been updated. Used as the clock for the intro animation
		/// status check.
		/// </summary>
		float lastUpdateTime;
		float missionIntroTimer;
		/// <summary>
		/// Story lines still to be spoken in the mission intro, consumed one per ShowStoryIntroduce
		/// call.
		/// </summary>
		Queue<IW_MissionType.CharacterIntro> _storyIntrosQueue = new Queue<IW_MissionType.CharacterIntro>();
		/// <summary>
		/// One spawned portrait per character, so a character who speaks again reuses their
		/// portrait instead of spawning a new one.
		/// </summary>
		Dictionary<StoryCharacter, IroncladWar_Portrait> _portraits = new Dictionary<StoryCharacter, IroncladWar_Portrait>();
		Maybe<Impeller.ZIAnim> introAnimation;
		/// <summary>
		/// Gate that keeps ShowStoryIntroduce idle until the intro's opening tween finishes, and
		/// again after the intro is dismissed.
		/// </summary>
		bool _canShowStoryIntroduce = false;

		/// <summary>
		/// Indicates overall status of the game and where to transition to next
		/// </summary>
		Maybe<IW_PostBattleReport> postBattleReport = Maybe.Nothing;

		/// <summary>
		/// Client side
		/// </summary>
		public IW_BattleMode(IW_FixedGameInformation fixedGameInformation, int yourPlayerID, IW_Deck yourDeck, IW_IServerProxy serverProxy, IW_PartyState partyState, bool returnToQuickSkirmish = false)
		{
			// Keeps the proxy, party state and deck for later calls. The proxy is also captured by
			// sendToServer below.
			this.serverProxy = serverProxy;
			this.partyState = partyState;
			isQuickSkirmish = returnToQuickSkirmish;

			// Plays the start-of-game sound at the default position.
			Sounds.StartGame.Play (default(Impeller.Vector3));

			sendToServer = 
				(message) => 
				{
					this.serverProxy.Send(new IW_LobbyServerMessage.NestedBattleServerMessage
					                      {
						BattleServerMessage = message,
						NetworkKeyForBattle = fixedGameInformation.NetworkKeyForBattle,
					});
				};

			// The mirror needs sendToServer so its own requests, such as pausing or skipping the
			// intro, reach the server wrapped with this battle's key.
			battlefieldMirror = new IW_BattlefieldMirror(
				sendToServer, 
				fixedGameInformation, 
				yourPlayerID, 
				yourDeck
			);

			this.yourDeck = yourDeck;

			// Chat defaults to the team channel when the local player has a teammate, and to
			// everyone otherwise.
			chatOverlayWidget = new IW_BattlefieldChatWidget(
				this.partyState,
				Action_OnSendChatMessage,
				battlefieldMirror.LocalPlayer.HasTeammate ? ChatTarget.Team : ChatTarget.All
			);

			// Tags the unlock report with this mission so the summary and lobby know which mission
			// it describes.
			cardUnlockReport.Mission = battlefieldMirror.Mission;

			// Only Campaign and GrudgeMatch look into the profile's unlock progress for this
			// mission's three challenges. Every other mode leaves all three trackers empty.
			switch (fixedGameInformation.GameMode)
			{
				case GameMode.Campaign:
				case GameMode.GrudgeMatch:
				{
					var challengeState = IW_GameGlobal.CurrentProfile.Slot;

					// Each lookup checks whether the profile already records the matching
					// challenge event for this mission.
					var markedUnlocked1 = challengeState.UnlockProgress.Contains(new IW_Profile.UnlockProgressKey(battlefieldMirror.Mission, CardUnlockEvent.Challenge1));
					var markedUnlocked2 = challengeState.UnlockProgress.Contains(new IW_Profile.UnlockProgressKey(battlefieldMirror.Mission, CardUnlockEvent.Challenge2));
					var markedUnlocked3 = challengeState.UnlockProgress.Contains(new IW_Profile.UnlockProgressKey(battlefieldMirror.Mission, CardUnlockEvent.Challenge3));
					break;
				}
				default:
				{
					challengeTracker1 = Maybe.Nothing;
					challengeTracker2 = Maybe.Nothing;
					challengeTracker3 = Maybe.Nothing;
					break;
				}
			}

			// Caches the shared player UI widget. Init wires three callbacks into it: pause, exit
			// the match through LeaveChannelVoluntarily, and resume.
			playerUI = IW_Creator.Instance().PlayerUIWidget;
			IW_Creator.Instance().PlayerUIWidget.Init(
				battlefieldMirror,
				battlefieldMirror.LocalPlayer.Team,
				this.partyState,
				() => 
				{
					battlefieldMirror.RequestPauseOrResume(paused: true);
				},
				() => Action_ExitMatch(),
				() => 
				{
					// return to battle button
					battlefieldMirror.RequestPauseOrResume(paused: false);
				}
			);

			// Starts the mission's ambient loop, which Update stops when leaving this state, and
			// loops the workshop music.
			IW_GameGlobal.SoundController.PlayLoop (battlefieldMirror.Mission.Soundscape);
			IW_GameGlobal.MusicController.Play (Music.Workshop, loop: true);
		}

		/// <summary>
		/// Runs once per frame. The order is: network, intro animation, all queued server messages,
		/// the post-battle timer, population commit and update, chat, and finally the transition
		/// check.
		/// </summary>
		ProgramStateCommand IProgramState.Update(double elapsedSeconds)
		{
			lastUpdateTime += (float)elapsedSeconds;
			
			// Lets the proxy do its network work, with this object as the channel for host-left
			// and lobby-join callbacks, before queued messages are drained below.
			serverProxy.Update(elapsedSeconds, this, partyState);
			if(introAnimation.HasValue)
			{
				if(introAnimation.Value.GetStatus(lastUpdateTime) == Impeller.AnimationStatus.Done)
				{
					// Once the current intro animation finishes on the running clock, it is
					// switched to its "Enter" variant.
					introAnimation.Value.Variant = new Impeller.AnimationVariant("Enter");
				}
			}

			if(matchStarted && introAnimation.HasValue && introAnimation.Value.GetStatus(missionIntroTimer) == Impeller.AnimationStatus.Done)
			{
				introAnimation = Maybe.Nothing;
			}

			// Handles every queued message in this frame. The loop ends when HandleNextMessage
			// reports it had nothing to process.
			bool didEvenSomething = true;
			while(didEvenSomething)
			{
				didEvenSomething = serverProxy.HandleNextMessage(HandleMessage);
			}

			if (postBattleReport.HasValue)
			{
				matchSummaryDisplayTimer += (float)elapsedSeconds;
			}

			// The scroll progress turns positive only after the delay. For example, with a 2 s
			// delay progress is still negative at 1.5 s and becomes positive after 2 s. The
			// !fadeIntoLobby check limits this to one call, because Action_MissionSummaryContinue
			// sets fadeIntoLobby whenever a story is pending.
			if (postBattleReport.HasValue && PostBattleScrollProgress > 0.0f && postBattleReport.Value.StoryToShowAfterMission.HasValue && battlefieldMirror.FixedGameInformation.Mission.GetSettings(battlefieldMirror.FixedGameInformation.GameMode).SkipPostBattleReportIfStoryNotSeen && !fadeIntoLobby)
			{
				// Trigger Action_MissionSummaryContinue() immediately if the flag SkipPostBattleReportIfStoryNotSeen is set and the report is ready
				Action_MissionSummaryContinue();
			}

			// APPLY ALL UPDATES TO THE BATTLEFIELD PRIOR TO UPDATING THE COMBAT POPULATION

			battlefieldMirror.Population.CommitChanges();

			// While paused, both the background animation clock and the population stop, but chat
			// below still updates.
			if(!battlefieldMirror.Paused)
			{
				IW_GameGlobal.BackgroundAnimationTime += TimeSpan.FromSeconds(elapsedSeconds);
				battlefieldMirror.Population.Update(elapsedSeconds);
			}
			chatOverlayWidget.Update((float)elapsedSeconds);

			if(continueAfterBattleConcluded)
			{
				// back to lobby

				if(hostLeft)
				{
					// we have to go back to the title screen
					nextProgramState = new IW_TitleState();
				}
				else
				{
					// The same unlock report collected during the match is passed to the lobby for
					// display.
					nextProgramState = new IW_LobbyMode(serverProxy, partyState, connecting: false, cardUnlockReport: cardUnlockReport);
				}
			}

			if(nextProgramState.HasValue)
			{
				IW_GameGlobal.SoundController.StopLoop();
				// A quick skirmish also leaves the server session before handing over to the next
				// state.
				if(isQuickSkirmish)
				{
					serverProxy.Leave();
				}
				return ProgramStateCommand.TransitionTo(nextProgramState.Value);
			}
			else
			{
				return ProgramStateCommand.Continue();
			}
		}

		/// <summary>
		/// Building the scene starts the mission story intro sequence.
		/// </summary>
		void IProgramState.BuildScene()
		{
			BuildMissionIntro();
		}
		/// <summary>
		/// Marking hostLeft first makes the conclusion route to the title screen. The premature-end
		/// handler then clears the battlefield and sets continueAfterBattleConcluded, so the next
		/// Update transitions.
		/// </summary>
		void IW_IClientChannel.HostLeft()
		{
			hostLeft = true;
			Handle_EndGamePrematurely(new IW_BattleClientMessage.EndGamePrematurely());
		}

		void IW_IClientChannel.LocalPlayerWantsToJoinLobby(Impeller.SteamLobby lobby)
		{
			// IGNORE--WE SHOULD BE CHECKING THIS BEFORE LAUNCHING THE BATTLE
		}

		bool IsSinglePlayer
		{
			// True only when exactly one player in the match is human; zero or several humans give
			// false.
			get { return battlefieldMirror.Players.Values.Where(player => player.IsHuman).Count() == 1; }
		}

		/// <summary>
		/// Seconds to wait after the report arrives before the scoreboards start scrolling in.
		/// Without a report the stalemate constant is used; otherwise the mission's per-mode
		/// setting for the left or right team winning is used.
		/// </summary>
		float PostBattleReportScrollDelay
		{
			get 
			{
				if (!postBattleReport.HasValue)
				{
					return IW_GameConstants.EndOfBattleDelayWhenStalemated;
				}

				if (postBattleReport.Value.WinningTeam.ValueEquals(TeamChoice.LeftTeam))
				{
					return battlefieldMirror.Mission.GetSettings(battlefieldMirror.FixedGameInformation.GameMode).EndOfBattleDelayWhenLeftTeamWins;
				}
				else
				{
					return battlefieldMirror.Mission.GetSettings(battlefieldMirror.FixedGameInformation.GameMode).EndOfBattleDelayWhenRightTeamWins;
				}
			}
		}

		/// <summary>
		/// 0.0f means the chat and scoreboards are offscreen, 1.0f means completely onscreen
		/// </summary>
		float PostBattleScrollProgress
		{
			get
			{
				// Linear in time and not clamped. With a 2 s delay and a timer of 2.3 s, progress
				// is (2.3 − 2) / 0.6 = 0.5. Before the delay it is negative, and past delay + 0.6
				// s it exceeds 1.
				return (matchSummaryDisplayTimer - PostBattleReportScrollDelay) / PostBattleReportScrollTime;
			}
		}

		void Action_OnSendChatMessage(string message, ChatTarget target)
		{
			// Chat goes straight through the lobby channel, not through the battle wrapper.
			serverProxy.Send(new IW_LobbyServerMessage.SendChatMessage
			                 {
				Message = message,
				Target = target,
			});
		}

		void Action_TogglePauseResume()
		{
			// Asks the server for the opposite of the current pause state. The local state changes
			// only through the mirror.
			battlefieldMirror.RequestPauseOrResume(!battlefieldMirror.Paused);
		}

		public void LeaveChannelVoluntarily()
		{
			initiatedGoodbyeMessage = true;
			sendToServer(new IW_BattleServerMessage.Left());
		}

		void Action_ExitMatch()
		{
			LeaveChannelVoluntarily();
		}

		void RecordQuickSkirmishResults(MatchResult result)
		{
			// Counts each match at most once. For example, a stored count of 2 for this result
			// becomes 3, and a result with no entry yet becomes 1. The profile is saved right
			// away.
			if (false == haveRecordedMatchResults)
			{
				IW_GameGlobal.CurrentProfile.Slot.QuickSkirmishStatus[result] = 1 +
					IW_GameGlobal.CurrentProfile.Slot.QuickSkirmishStatus.Get(result).Or(0);
				IW_GameGlobal.CurrentProfile.Save();
				haveRecordedMatchResults = true;
			}
		}

		/// <summary>
		/// When a post-mission story is pending, this only sets fadeIntoLobby and leaves the
		/// cleanup for later. Otherwise it tears down the battle immediately.
		/// </summary>
		public void Action_MissionSummaryContinue()
		{
			if (postBattleReport.HasValue && postBattleReport.Value.StoryToShowAfterMission.HasValue)
			{
				fadeIntoLobby = true;
			}
			else
			{
				Action_PostStoryComplete();
			}
		}

		/// <summary>
		/// Setting the flag makes the next Update queue the lobby or title state. The pools are
		/// emptied and the battlefield and player UI are switched off so nothing from this battle
		/// stays visible.
		/// </summary>
		void Action_PostStoryComplete()
		{
			continueAfterBattleConcluded = true;
			PathologicalGames.PoolManager.Pools[IW_GameConstants._effectPoolName].DespawnAllToSelf();
			PathologicalGames.PoolManager.Pools[IW_GameConstants._marcherPoolName].DespawnAll();
			PathologicalGames.PoolManager.Pools[IW_GameConstants._effectPoolName].DespawnAllToSelf();
			PathologicalGames.PoolManager.Pools[IW_GameConstants._uiTmpPoolName].DespawnAllToSelf();
			IW_Creator.Instance().BattlefieldWidget.Exit();
			IW_Creator.Instance().BattlefieldWidget.gameObject.SetActive(false);
			IW_Creator.Instance().PlayerUIWidget.gameObject.SetActive(false);
		}

		/// <summary>
		/// Plays one story line per call. Each new portrait gets a callback that calls this method
		/// again, so the lines chain until the queue is empty and the dismiss click handler is
		/// installed.
		/// </summary>
		void ShowStoryIntroduce()
		{
			if(!_canShowStoryIntroduce)
				return;

			if(_storyIntrosQueue.Count > 0)
			{
				IW_MissionType.CharacterIntro intro = _storyIntrosQueue.Dequeue();
				StoryCharacter charName = intro.Character;
				
				// For a character who already has a portrait, that portrait speaks and every other
				// one listens. Matching is by reference.
				if(_portraits.ContainsKey(charName))
				{
					foreach(StoryCharacter p in _portraits.Keys)
					{
						if((object)p == (object)intro.Character)
						{
							_portraits[p].Talk(intro, false);
						}
						else
						{
							_portraits[p].Listen();
						}
					}
				}
				else
				{
					// spawn portrait and talk
					string pool = IW_GameConstants._uiPersistPoolName;
					Transform resSource = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
						IroncladWar_GlobalConfig.ResourcePath.UI,
						IroncladWar_GlobalConfig.ResourceKey.UI_Portrait
					);
					Transform t = IW_Creator.Instance().PlayerUIWidget.PortraitsPivot;
					// A new portrait is spawned from the persistent UI pool under PortraitsPivot
					// and initialised with this line and the mission's pivots.
					Transform trans = Impeller.Utility.Spawn( pool, resSource, t );
					IroncladWar_Portrait portrait = trans.GetComponent<IroncladWar_Portrait>();

					portrait.Init(intro, battlefieldMirror.Mission.Pivots, () =>
					              {
						ShowStoryIntroduce()	;
					});
					// Deactivates and reactivates the spawned object after Init.
					trans.gameObject.SetActive(false);
					trans.gameObject.SetActive(true);

					// Existing portraits are set to listen before the new one is added, so only
					// the new speaker talks.
					foreach(IroncladWar_Portrait other in _portraits.Values)
					{
						other.Listen();
					}
					_portraits.Add(charName, portrait);
				}
			}
			else // after talk to all of portraits
			{
				// All lines are done: every portrait listens and the prompt to click appears,
				// while the name and dialogue text are hidden.
				foreach(IroncladWar_Portrait p in _portraits.Values)
				{
					p.Listen();
				}
				
				IW_Creator.Instance().PlayerUIWidget.ClickToContinue.SetActive(true);
				IW_Creator.Instance().PlayerUIWidget.CharacterName.gameObject.SetActive(false);
				IW_Creator.Instance().PlayerUIWidget.CharacterDialogue.gameObject.SetActive(false);
				// On click, the dialog text and portraits fade out. Then the intro bars slide away
				// and the mission backdrop fades. After that the server is asked to skip the
				// intro, and further story lines are blocked.
				UIEventListener.Get(IW_Creator.Instance().PlayerUIWidget.MissionStoryBack).onClick = (UnityEngine.GameObject go) =>{
					IroncladWar_PlayerUIWidget playerUIWidget = IW_Creator.Instance().PlayerUIWidget;
					UIWidget textWidget = playerUIWidget.MissionStoryDialog.GetComponent<UIWidget>();
					UIWidget portraitsWidget = playerUIWidget.PortraitsPivot.GetComponent<UIWidget>();
					LeanTween.value(textWidget.gameObject, (float alpha) =>{ textWidget.alpha = alpha; }, 1f, 0f, playerUIWidget.MissionStoryTwnOutTime);
					LeanTween.value(portraitsWidget.gameObject, (float alpha) =>{ portraitsWidget.alpha = alpha; }, 1f, 0f, playerUIWidget.MissionStoryTwnOutTime).onComplete = () =>
					{
						textWidget.gameObject.SetActive(false);
						portraitsWidget.gameObject.SetActive(false);
						// Alphas are reset to 1 after the objects are hidden, so the widgets are
						// visible the next time they are shown.
						textWidget.alpha = 1f;
						portraitsWidget.alpha = 1f;
						int centerX = Impeller.Utility.GetNGUIScreenWidth() / 2;
						LeanTween.moveLocalY(playerUIWidget.StoryMissionIntroTop.gameObject, playerUIWidget._storyMissionIntroTopToY, playerUIWidget.BeforeMissionStoryHideDuration);
						LeanTween.moveLocalY(playerUIWidget.StoryMissionIntroBottom.gameObject, playerUIWidget._storyMissionIntroBottomToY, playerUIWidget.BeforeMissionStoryHideDuration).setEase(playerUIWidget.MissionIntroTweenType);

						// hide mission text
						float orgAlpha = playerUI.StoryMissionBack.alpha;
						LeanTween.value(playerUI.StoryMissionBack.gameObject, (float alpha) =>
						                {
							playerUI.StoryMissionBack.alpha = alpha;	
						}, orgAlpha, 0f, playerUIWidget.BeforeMissionStoryHideDuration)
							.onComplete = () => 
							{
								// The backdrop's alpha is restored after the story root is
								// switched off, ready for the next intro.
								playerUI.StoryMissionBack.alpha = orgAlpha;
								IW_Creator.Instance().PlayerUIWidget.MissionStory.SetActive(false);

								playerUIWidget.deckWidget.SetSpeed();
								playerUIWidget.MissionStoryDialog.SetActive(true);
								playerUIWidget.PortraitsPivot.gameObject.SetActive(true);

								playerUIWidget.ShowLeftRightUI();
								
								// write narrate
								var npcs = IW_Creator.Instance().BattlefieldWidget.GetComponentsInChildren<IroncladWar_NPC>(true);
								for(int index = 0; index < npcs.Length; index++)
								{
									// Each NPC with a "DialogPivot" child has it scaled up from
									// zero using that NPC's own time and easing. NPCs without one
									// are skipped.
									Transform t = npcs[index].transform.Find("DialogPivot");
									if(t != null)
									{
										t.localScale = Vector3.zero;
										LeanTween.scale(t.gameObject, Vector3.one, npcs[index]._twnScaleTime).setEase(npcs[index]._twnScaleType);
									}
								}

								// Marks the vote locally, closes the intro gate and sends the skip
								// request through the mirror.
								votedToSkipIntro = true;
								_canShowStoryIntroduce = false;
								battlefieldMirror.RequestToSkipMissionIntro();
								
							}
						;
					};
					// The handler removes itself as soon as the tweens are started, so a second
					// click cannot start them again.
					UIEventListener.Get(IW_Creator.Instance().PlayerUIWidget.MissionStoryBack).onClick = null;
				};
			}
		}

		/// <summary>
		/// Resets the story UI and the portrait state, loads the mission's opening dialogue into
		/// the queue, and starts a tween shrinking the centre panel.
		/// </summary>
		void BuildMissionIntro()
		{
			// Despawns portraits left over from an earlier intro before the portrait dictionary is
			// cleared below.
			Impeller.Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, IW_Creator.Instance().PlayerUIWidget.PortraitsPivot);
			var widget = IW_Creator.Instance().PlayerUIWidget;
			var go = widget.StoryMissionIntroCenter.gameObject;
			var fromValue = widget.StoryMissionIntroCenter.width;
			var toValue = 0;
			widget.ResetLeftRightUIToStart();

			var storyMissionGameObject = IW_Creator.Instance().PlayerUIWidget.MissionStory;
			storyMissionGameObject.SetActive(true);

			IW_Creator.Instance().PlayerUIWidget.ClickToContinue.SetActive(false);
			IW_Creator.Instance().PlayerUIWidget.CharacterName.gameObject.SetActive(true);
			IW_Creator.Instance().PlayerUIWidget.CharacterDialogue.gameObject.SetActive(true);

			var chat = battlefieldMirror.Mission.StartingDialogueForStory;
			_storyIntrosQueue.Clear();
			_portraits.Clear();

			for(int i = 0; i < chat.Length; i++)
			{
				_storyIntrosQueue.Enqueue(chat[i]);
			}
			
			// ShowStoryIntroduce stays blocked while the centre panel shrinks. The tween's
			// completion opens the gate and plays the first line.
			_canShowStoryIntroduce = false;

			// Each tween step passes the current width, truncated to an int, to the widget. It
			// runs from the panel's current width down to 0.
			LeanTween.value(go, (float width)=>{

				// apply changed center width
				widget.BeforeBuildMissionIntro((int)width);

			}, fromValue, toValue, widget.BeforeBuildMissionIntroDuration).setEase(widget.MissionIntroTweenType).onComplete = () => 
			{
				_canShowStoryIntroduce = true;
				ShowStoryIntroduce();
			};
		}

		/// <summary>
		/// Only battle messages nested inside lobby messages are handled here; any other lobby
		/// message is ignored. Each SwitchOnType line pairs one message type with its handler.
		/// Display work goes to the player UI, battlefield state to the mirror, and end-of-game,
		/// achievement, turn and deck messages to this class.
		/// </summary>
		public void HandleMessage(IW_LobbyClientMessage wrappedMessageFromServer)
		{
			if (wrappedMessageFromServer is IW_LobbyClientMessage.NestedBattleClientMessage)
			{
				var message = ((IW_LobbyClientMessage.NestedBattleClientMessage)wrappedMessageFromServer).BattleClientMessage;

				message.SwitchOnType<IW_BattleClientMessage.PlayAnimation>(this.playerUI.Handle_PlayAnimation);
				message.SwitchOnType<IW_BattleClientMessage.PlaySound>(this.playerUI.Handle_PlaySound);
				message.SwitchOnType<IW_BattleClientMessage.MoveMarcher>(this.playerUI.Handle_MoveMarcher);

				message.SwitchOnType<IW_BattleClientMessage.ShowTeamGainingVictoryPoints>(this.playerUI.Handle_ShowTeamGainingVictoryPoints);
				message.SwitchOnType<IW_BattleClientMessage.ShowTeamLosingVictoryPoints>(this.playerUI.Handle_ShowTeamLosingVictoryPoints);

				message.SwitchOnType<IW_BattleClientMessage.DescribeHand>(this.playerUI.Handle_DescribeHand);
				message.SwitchOnType<IW_BattleClientMessage.PlayCardResponse>(this.playerUI.Handle_PlayCardResponse);

				message.SwitchOnType<IW_BattleClientMessage.DescribeStatus>(this.battlefieldMirror.Handle_DescribeStatus);
				message.SwitchOnType<IW_BattleClientMessage.RemoveUnit>(this.playerUI.Handle_RemoveUnit);
				message.SwitchOnType<IW_BattleClientMessage.DescribeTrap>(this.battlefieldMirror.Handle_DescribeTrap);
				message.SwitchOnType<IW_BattleClientMessage.PlayTrapAnimation>(this.battlefieldMirror.Handle_PlayTrapAnimation);

				message.SwitchOnType<IW_BattleClientMessage.DescribeActionPointProgress>(this.battlefieldMirror.Handle_DescribeActionPointProgress);

				message.SwitchOnType<IW_BattleClientMessage.DescribeTurnProgress>(Handle_DescribeTurnProgress);

				message.SwitchOnType<IW_BattleClientMessage.EndGameInformation>(Handle_EndGameInformation);
				message.SwitchOnType<IW_BattleClientMessage.EndGamePrematurely>(Handle_EndGamePrematurely);
				message.SwitchOnType<IW_BattleClientMessage.DescribeAchievementEvent>(Handle_DescribeAchievementEvent);
				message.SwitchOnType<IW_BattleClientMessage.DescribeActionPlayed>(Handle_DescribeActionPlayed);

				message.SwitchOnType<IW_BattleClientMessage.AddUnit>(Handle_AddUnit);
				message.SwitchOnType<IW_BattleClientMessage.AddUnitPreview>(Handle_AddUnitPreview);

				message.SwitchOnType<IW_BattleClientMessage.DescribeUnits>(Handle_DescribeUnits);

				message.SwitchOnType<IW_BattleClientMessage.BeginStageTransition>(this.playerUI.Handle_BeginStageTransition);

				message.SwitchOnType<IW_BattleClientMessage.ShowDeckSelectionDialog>(Handle_ShowDeckSelectionDialog);
				message.SwitchOnType<IW_BattleClientMessage.HideDeckSelectionDialog>(Handle_HideDeckSelectionDialog);
			}
		}

		public void Handle_AddUnit(IW_BattleClientMessage.AddUnit message)
		{
			battlefieldMirror.Handle_AddUnit(message);
		}

		public void Handle_AddUnitPreview(IW_BattleClientMessage.AddUnitPreview message)
		{
			battlefieldMirror.Handle_AddUnitPreview(message);
		}

		public void Handle_DescribeUnits(IW_BattleClientMessage.DescribeUnits message)
		{
			battlefieldMirror.Handle_DescribeUnits(message);
		}
		
		public void Handle_DescribeActionPlayed(IW_BattleClientMessage.DescribeActionPlayed message)
		{
			playerUI.Handle_DescribeActionPlayed(message);
		}
		
		/// <summary>
		/// Stores the report, which starts the summary timer in Update, and opens the mission
		/// summary after the configured wait. It then records unlock events and upgrade counts in
		/// the profile and the unlock report.
		/// </summary>
		void Handle_EndGameInformation(IW_BattleClientMessage.EndGameInformation message)
		{
			postBattleReport = message.Report;

			LeanTween.delayedCall(IW_Creator.Instance().GlobalConfig.MissionSummaryWaitTime, ()=> 
             {
				IW_Creator.Instance().PlayerUIWidget.missionSummaryWidget.Init(this, message.Report, cardUnlockReport, Action_MissionSummaryContinue);
			});

			// The list is empty for a quick skirmish, so no unlocks or upgrades follow from it.
			var newUnlockEvents = DetermineUnlockEventsCompletedInThisMission(message.Report);

			foreach(var evt in newUnlockEvents)
			{
				// An event already in the profile is not added to the report, but its cards are
				// still unlocked below.
				var alreadyRecorded = IW_GameGlobal.CurrentProfile.Slot.UnlockProgress.Contains(new IW_Profile.UnlockProgressKey(battlefieldMirror.Mission, evt));

				if (false == alreadyRecorded)
				{
					// Those whose progress was already recorded get no further consideration here
					if (false == cardUnlockReport.Unlocks.Contains(evt))
					{
						cardUnlockReport.Unlocks.Add(evt);
					}
				}

				// The mission's unlock count is compared before and after unlocking. For example,
				// 2 of 3 before and 3 of 3 after sets NewlyCleared. A mission already at 3 of 3 is
				// skipped, so its flag is left alone.
				int currentCount, totalCount;
				battlefieldMirror.Mission.CountUnlocks(IW_GameGlobal.CurrentProfile.Slot, out currentCount, out totalCount);
				IW_GameGlobal.CurrentProfile.Slot.UnlockCards(battlefieldMirror.Mission, evt);

				if (currentCount != totalCount)
				{
					battlefieldMirror.Mission.CountUnlocks(IW_GameGlobal.CurrentProfile.Slot, out currentCount, out totalCount);
					cardUnlockReport.NewlyCleared = currentCount == totalCount;
				}
			}

			// Saves once, after all events have been applied.
			IW_GameGlobal.CurrentProfile.Save();

			// Now determine whether we've unlocked any upgrades as a consequence of these new unlock events
			foreach (var evt in cardUnlockReport.Unlocks)
			{
				foreach (var cardUnlocked in battlefieldMirror.Mission.GetCardsUnlockedByUnlockEvent(evt))
				{
					var currentCard = cardUnlocked;

					// Walks each unlocked card's upgrade chain. Every card whose stored upgrade
					// progress meets its required points adds one to its newly-unlocked count, and
					// the walk moves on to the upgraded card. It stops at the first card short of
					// its points or with no upgrade.
					while (currentCard.Upgrade.HasValue)
					{
						var currentStatus = IW_GameGlobal.CurrentProfile.Slot.UpgradeProgress.Get(currentCard).Or(0);

						if (currentStatus < currentCard.Upgrade.Value.RequiredPoints)
						{
							break;
						}

						// Starts from (0, 0) when the card has no entry yet. Only the
						// newly-unlocked count is kept here; the total is filled in by
						// FinalizeCardUnlockReport.
						var result = new IW_CardUnlockReport.Upgrade(0, 0);
						cardUnlockReport.Upgrades.TryGetValue(currentCard, out result);
						cardUnlockReport.Upgrades[currentCard] = new IW_CardUnlockReport.Upgrade(
							0, // we'll just write this to 0 for now, we'll fill it in after saving the profile
							result.NewlyUnlockedCount + 1
						);

						currentCard = currentCard.Upgrade.Value.UpgradedCard;
					}
				}
			}

			FinalizeCardUnlockReport();
		}

		/// <summary>
		/// A premature end tears down the battlefield right away and finalizes the report without
		/// computing unlock events.
		/// </summary>
		void Handle_EndGamePrematurely(IW_BattleClientMessage.EndGamePrematurely message)
		{
			Action_PostStoryComplete();
			FinalizeCardUnlockReport();
		}

		/// <summary>
		/// Replaces each upgrade entry's total with the profile's current unlock count for that
		/// card, keeping its newly-unlocked count. Cards with no unlock info get a total of 0.
		/// </summary>
		void FinalizeCardUnlockReport()
		{
			var unlockInfo = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo;

			// The keys are copied first, because each entry is rewritten while looping.
			foreach (var entry in cardUnlockReport.Upgrades.Keys.ToArray())
			{
				var newTotal = unlockInfo.Get(entry).Or(0);
				var newlyUnlocked = cardUnlockReport.Upgrades[entry].NewlyUnlockedCount;

				cardUnlockReport.Upgrades[entry] = new IW_CardUnlockReport.Upgrade(
					newTotal, newlyUnlocked
				);
			}
		}

		public void Handle_DescribeTurnProgress(IW_BattleClientMessage.DescribeTurnProgress message)
		{
			// The first turn-progress message marks the match as started and records its start
			// time.
			if (false == matchStarted)
			{
				matchStarted = true;
				matchStartTime = DateTime.Now;
			}
			playerUI.OnTurnPhaseAdvance(message);
			battlefieldMirror.Handle_DescribeTurnProgress(message);
		}

		/// <summary>
		/// Builds the unlock events earned by this report. For example, a Campaign win with only
		/// the second challenge complete gives BeatMission and Challenge2. A Puzzle win gives
		/// BeatPuzzle.
		/// </summary>
		List<CardUnlockEvent> DetermineUnlockEventsCompletedInThisMission(IW_PostBattleReport report)
		{	
			if (isQuickSkirmish)
			{
				return new List<CardUnlockEvent>();
			}

			var result = new List<CardUnlockEvent>();

			if (report.WinningTeam.ValueEquals(report.YourTeam) && report.GameMode == GameMode.Campaign)
			{
				result.Add(CardUnlockEvent.BeatMission);
			}

			if (report.WinningTeam.ValueEquals(report.YourTeam) && report.GameMode == GameMode.GrudgeMatch)
			{
				result.Add(CardUnlockEvent.BeatGrudgeMatch);
			}

			if (report.GameMode == GameMode.Campaign)
			{
				var wonMission = report.WinningTeam.ValueEquals(report.YourTeam);
				var completedGauntlet = battlefieldMirror.Mission.IsGauntletMission;

				// Don't check for challenges if you lost
				if (wonMission || completedGauntlet)
				{
					if (challengeTracker1.HasValue)
					{
						if (challengeTracker1.Value.Completed)
						{
							result.Add(CardUnlockEvent.Challenge1);
						}
					}

					if (challengeTracker2.HasValue)
					{
						if (challengeTracker2.Value.Completed)
						{
							result.Add(CardUnlockEvent.Challenge2);
						}
					}

					if (challengeTracker3.HasValue)
					{
						if (challengeTracker3.Value.Completed)
						{
							result.Add(CardUnlockEvent.Challenge3);
						}
					}
				}
			}

			// PvP credit comes from Nemesis on a mission that allows Nemesis, or from Skirmish on
			// a mission that does not.
			if ((report.GameMode == GameMode.Nemesis && battlefieldMirror.Mission.NemesisAllowed) ||
			    (report.GameMode == GameMode.Skirmish && false == battlefieldMirror.Mission.NemesisAllowed))
			{
				result.Add(CardUnlockEvent.PlayPvP);
			}

			if (report.WinningTeam.ValueEquals(report.YourTeam) && report.GameMode == GameMode.Puzzle)
			{
				result.Add(CardUnlockEvent.BeatPuzzle);
			}

			return result;
		}

		/// <summary>
		/// Progresses a card's upgrade only when the event matches the card's upgrade event and
		/// came from a unit owned by the local player. The profile is saved after every attempt.
		/// </summary>
		void AttemptToUpgradeCard(IW_CardType card, IW_AchievementEvent achievementEvent)
		{
			if (card.Upgrade.HasValue)
			{
				if (card.Upgrade.Value.UpgradeEvent == achievementEvent.Type &&
				    achievementEvent.Source.HasValue &&
				    achievementEvent.Source.Value.OwnerPlayerID == battlefieldMirror.LocalPlayer.PlayerID)
				{
					// Called with the progress and the goal. Chat shows a message at the first
					// point, at half the goal (integer division) and at completion. For example, a
					// goal of 10 reports at 1, 5 and 10; a goal of 3 reports at 1 and 3.
					Action<int, int> updateFunction = (progress, goal) =>
					{
						if (progress == goal)
						{
							chatOverlayWidget.DisplayProgressMessage(string.Format(L._("UPGRADE PROGRESS: {0} upgrade complete - {1} unlocked!", null), card.Name, card.Upgrade.Value.UpgradedCard.Name));
						}
						else if (progress == goal / 2 || progress == 1)
						{
							chatOverlayWidget.DisplayProgressMessage(string.Format(L._("UPGRADE PROGRESS: {0} upgrade progress is now {1}/{2}.", null), card.Name, progress, goal));
						}
					};

					var madeThisUpgradeProgress = IW_GameGlobal.CurrentProfile.Slot.PartiallyUpgradeCard(
						card, updateFunction
					);

					IW_GameGlobal.CurrentProfile.Save();

					if (madeThisUpgradeProgress)
					{
						// When progress was made and the profile holds unlocked copies, the card's
						// report entry is replaced with those copies as the newly-unlocked count.
						// Its total is filled in later.
						var unlockCopies = IW_GameGlobal.CurrentProfile.Slot.UnlockInfo.Get(card).Or(0);

						if (unlockCopies > 0)
						{
							cardUnlockReport.Upgrades[card] = new IW_CardUnlockReport.Upgrade(0, unlockCopies);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the achievement event with local entities in place of remote IDs. It then
		/// completes every achievement type whose checker accepts it, attempts upgrades, and feeds
		/// the event to any challenge trackers.
		/// </summary>
		public void Handle_DescribeAchievementEvent(IW_BattleClientMessage.DescribeAchievementEvent message)
		{
			var achievementEvent = new IW_AchievementEvent
			{
				Type = message.Type,
				Source = message.SourceMarcher.HasValue ? battlefieldMirror.Population.GetEntityByRemoteID(message.SourceMarcher.Value) : Maybe.Nothing,
				Target = message.TargetMarcher.HasValue ? battlefieldMirror.Population.GetEntityByRemoteID(message.TargetMarcher.Value) : Maybe.Nothing,
				Team = message.Team,
			};

			foreach(var type in IW_Archetypes.GetByType<IW_AchievementType>())
			{
				if (type.EventChecker(achievementEvent, battlefieldMirror.LocalPlayer))
				{
					type.Completed();
				}
			}

			// UPGRADE CHECKING
			if ( battlefieldMirror.FixedGameInformation.GameMode == GameMode.Campaign ||
			     battlefieldMirror.FixedGameInformation.GameMode == GameMode.GrudgeMatch ||
			     battlefieldMirror.FixedGameInformation.GameMode == GameMode.Skirmish ||
			     (battlefieldMirror.FixedGameInformation.GameMode == GameMode.Nemesis && battlefieldMirror.LocalPlayer.Team != battlefieldMirror.Mission.OpponentTeam))
			{
				if (achievementEvent.Source.HasValue)
				{
					// Both the unit's own stats card and each equipped card are tried against the
					// event.
					AttemptToUpgradeCard(achievementEvent.Source.Value.MarcherAspect.MarcherStats, achievementEvent);

					achievementEvent.Source.Value.MarcherAspect.Equipment.Values.ForEach(state => 
					{
						AttemptToUpgradeCard(state.Card, achievementEvent);
					});
				}
			}
			// UPGRADE CHECKING

			challengeTracker1.Act(tracker => tracker.RecordAchievementEvent( achievementEvent, battlefieldMirror.LocalPlayer));
			challengeTracker2.Act(tracker => tracker.RecordAchievementEvent( achievementEvent, battlefieldMirror.LocalPlayer));
			challengeTracker3.Act(tracker => tracker.RecordAchievementEvent( achievementEvent, battlefieldMirror.LocalPlayer));
		}

		public void Handle_ShowDeckSelectionDialog(IW_BattleClientMessage.ShowDeckSelectionDialog message)
		{
			// The deck-choice timer restarts only when the message carries both decks.
			if (message.Deck.HasValue && message.SecondDeck.HasValue)
			{
				timeSpentChoosingDecks = 0.0f;
			}
		}

		public void Handle_HideDeckSelectionDialog(IW_BattleClientMessage.HideDeckSelectionDialog message)
		{
		}

		/// <summary>
		/// Does the same as the click handler installed at the end of ShowStoryIntroduce, in the
		/// form of a method taking the clicked GameObject. It fades the text and portraits, slides
		/// the intro bars and fades the backdrop. It then re-enables the dialog for later, scales
		/// in NPC dialog pivots, blocks further story lines, requests the intro skip and clears the
		/// click handler.
		/// </summary>
		void OnMissionStoryBackClicked(UnityEngine.GameObject go)
		{
			var playerUIWidget = IW_Creator.Instance().PlayerUIWidget;
			UIWidget textWidget = playerUIWidget.MissionStoryDialog.GetComponent<UIWidget>();
			UIWidget portraitsWidget = playerUIWidget.PortraitsPivot.GetComponent<UIWidget>();
			LeanTween.value(textWidget.gameObject, (float alpha) =>{ textWidget.alpha = alpha; }, 1f, 0f, playerUIWidget.MissionStoryTwnOutTime);
			LeanTween.value(portraitsWidget.gameObject, (float alpha) =>{ portraitsWidget.alpha = alpha; }, 1f, 0f, playerUIWidget.MissionStoryTwnOutTime).onComplete = () =>
			{
				textWidget.gameObject.SetActive(false);
				portraitsWidget.gameObject.SetActive(false);
				textWidget.alpha = 1f;
				portraitsWidget.alpha = 1f;
				int centerX = Impeller.Utility.GetNGUIScreenWidth() / 2;
				LeanTween.moveLocalY(playerUIWidget.StoryMissionIntroTop.gameObject, playerUIWidget._storyMissionIntroTopToY, playerUIWidget.BeforeMissionStoryHideDuration);
				LeanTween.moveLocalY(playerUIWidget.StoryMissionIntroBottom.gameObject, playerUIWidget._storyMissionIntroBottomToY, playerUIWidget.BeforeMissionStoryHideDuration).setEase(playerUIWidget.MissionIntroTweenType);

				// hide mission text
				float orgAlpha = playerUI.StoryMissionBack.alpha;
				LeanTween.value(playerUI.StoryMissionBack.gameObject, (float alpha) =>
				                {
					playerUI.StoryMissionBack.alpha = alpha;	
				}, orgAlpha, 0f, playerUIWidget.BeforeMissionStoryHideDuration)
					.onComplete = () => 
					{
						playerUI.StoryMissionBack.alpha = orgAlpha;
						IW_Creator.Instance().PlayerUIWidget.MissionStory.SetActive(false);

						playerUIWidget.deckWidget.SetSpeed();
						playerUIWidget.MissionStoryDialog.SetActive(true);
						playerUIWidget.PortraitsPivot.gameObject.SetActive(true);

						playerUIWidget.ShowLeftRightUI();
						
						// write narrate
						var npcs = IW_Creator.Instance().BattlefieldWidget.GetComponentsInChildren<IroncladWar_NPC>(true);
						for(int index = 0; index < npcs.Length; index++)
						{
							Transform t = npcs[index].transform.Find("DialogPivot");
							if(t != null)
							{
								t.localScale = Vector3.zero;
								LeanTween.scale(t.gameObject, Vector3.one, npcs[index]._twnScaleTime).setEase(npcs[index]._twnScaleType);
							}
						}

						votedToSkipIntro = true;
						_canShowStoryIntroduce = false;
						battlefieldMirror.RequestToSkipMissionIntro();
						
					}
					;
			};
			UIEventListener.Get(IW_Creator.Instance().PlayerUIWidget.MissionStoryBack).onClick = null;
		}
	}
}
