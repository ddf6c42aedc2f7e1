/*
 * Describes one mission archetype: its fixed configuration plus helpers that read it. Each game
 * mode has a GameplaySettings object (campaign, skirmish, and optional puzzle and grudge match)
 * holding goals, starting board contents and callbacks. GetSettings picks which of these a mode
 * uses, and GetPreviewScene, GetSkirmishVariant and IsGameModeAllowed build on that choice. The
 * containing campaign is found by a lazy search over all campaign archetypes, then cached, and it
 * feeds IsNewGamePlus, SkirmishAllowed and IsPlayableByAll. Unlock helpers expand CardUnlockConfig
 * into one entry per card with a numeric slot ID, and Validate rejects bad tutorial hand sizes and
 * AI decks.
 */
using Impeller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public sealed class IW_MissionType : IW_IArchetype
	{
		public bool IncludedInTheDemo;

		#region Gameplay Settings

		/// <summary>
		/// Per-mode rules for a battle. Optional rules use Maybe.Nothing to mean "not in effect".
		/// Callback fields start as empty delegates, so callers can invoke them without a null
		/// check.
		/// </summary>
		public class GameplaySettings
		{
			public bool ShowRepairCounter;
			public bool RequiresTwoDecks;
			public bool SkipPostBattleReportIfStoryNotSeen;
			public bool SuppressWinInterludeForCampaignAndNemesis;

			/// <summary>
			/// Immutable triple set only by the constructor. The code here gives no range for
			/// Chance.
			/// </summary>
			public class ManeuverRule
			{
				public readonly int StartingLane;
				public readonly int DestinationLane;
				public readonly double Chance;

				public ManeuverRule(int startingLane, int destinationLane, double chance)
				{
					this.StartingLane = startingLane;
					this.DestinationLane = destinationLane;
					this.Chance = chance;
				}
			}

			/// <summary>
			/// Board and deck settings for each extra stage, with the same kinds of starting trap
			/// and unit maps as the main settings. Deck and both dictionaries start empty rather
			/// than null.
			/// </summary>
			public class AdditionalStageSettings
			{
				public IroncladWar_GlobalConfig.ResourceKey BackgroundSprite;
				public IW_CardType[] Deck = new IW_CardType[0];
				public double BaseAPTAdjustment;
				public int VictoryPointsToSubtract;
				public bool HasBossObjective;
				public Dictionary<Index2, IW_TrapType> StartingTraps = new Dictionary<Index2, IW_TrapType>();
				public Dictionary<Index2, StartingUnit> StartingUnits = new Dictionary<Index2, StartingUnit>();
			}

			public int NormalVictoryPointGoal = 8;
			public Maybe<int> CoOpVictoryPointGoal = Maybe.Nothing;
			public Maybe<int> ActionPointGoal = Maybe.Nothing;
			public Maybe<int> ShootoutGoal = Maybe.Nothing;
			public int StartingAP = 3;
			public double BaseAPT = 1;
			public double FlagAPT = 1;
			public Dictionary<Index2, IW_TrapType> StartingTraps = new Dictionary<Index2, IW_TrapType>();
			public Dictionary<Index2, StartingUnit> StartingUnits = new Dictionary<Index2, StartingUnit>();
			public Maybe<int> TurnsBeforeStalemate = Maybe.Nothing;
			public Maybe<Tuple<int, TeamChoice>> TurnsBeforeTeamWins = Maybe.Nothing;
			public Maybe<Tuple<int, TeamChoice>> TurnsBeforeReinforcements = Maybe.Nothing;
			public Maybe<Tuple<TeamChoice, string, Func<IW_Battlefield, bool>>> ArbitraryVictoryCondition = Maybe.Nothing;
			public Maybe<TeamChoice> AllowPlantationVictory = Maybe.Nothing;
			public Maybe<Tuple<IW_CardType, TeamChoice>> UnitToKillForTeamToWin = Maybe.Nothing;
			public AdditionalStageSettings[] AdditionalStages = new AdditionalStageSettings[0];
			/// <summary>
			/// Default spawn areas: the left team gets 0 and the right team gets 8, each paired
			/// with the list 0 to 3. Missions that need other lanes replace this dictionary.
			/// </summary>
			public Dictionary<TeamChoice, IW_SpawnArea> TeamSpawnAreas = new Dictionary<TeamChoice, IW_SpawnArea>()
				{
					{ TeamChoice.LeftTeam, new IW_SpawnArea(0, new[] { 0, 1, 2, 3 }) },
					{ TeamChoice.RightTeam, new IW_SpawnArea(8, new[] { 0, 1, 2, 3 }) },
				};
			public List<ManeuverRule> ManeuverRules = new List<ManeuverRule>();
			public float EndOfBattleDelayWhenLeftTeamWins = 1.5f;
			public float EndOfBattleDelayWhenRightTeamWins = 1.5f;
			public Maybe<Action<BattlefieldWidget, IW_IBattlefieldMiniQueries, IW_Population>> DmitryDefeatEffects = Maybe.Nothing;
			public Action<BattlefieldWidget, IW_IBattlefieldMiniQueries, IW_Population, Tuple<BattlefieldTurnPhase, int>> OnClientTurnPhaseAdvance = delegate { };
			public BystanderSprite[] BystanderSprites = new BystanderSprite[0];
			public Maybe<CardFaction[]> AllowedDeckFactions = Maybe.Nothing;
			public Action<IW_IBattlefieldCardCommands> OnMissionStart = delegate { };
			public Action<IW_IBattlefieldCardCommands> OnStageStart = delegate { };
			public Action<IW_IBattlefieldCardCommands> OnReactPhaseStart = delegate { };
			public Action<IW_IBattlefieldCardCommands, Maybe<TeamChoice>> OnMissionEnd = delegate { };
			public int StartingHandSize = IW_GameConstants.InitialHandSize;

			/// <summary>
			/// Returns false when any alternate win rule names this team: a unit to kill, an
			/// arbitrary condition, a turn-count win or a plantation victory. For example, with
			/// TurnsBeforeTeamWins = (10, LeftTeam), LeftTeam gets false and RightTeam still gets
			/// true, unless another rule names RightTeam.
			/// </summary>
			public bool CanTeamWinWithVictoryPoints(TeamChoice team)
			{
				if(this.UnitToKillForTeamToWin.HasValue && this.UnitToKillForTeamToWin.Value.Item2 == team)
					return false;

				if(this.ArbitraryVictoryCondition.HasValue && this.ArbitraryVictoryCondition.Value.Item1 == team)
					return false;

				if(this.TurnsBeforeTeamWins.HasValue && this.TurnsBeforeTeamWins.Value.Item2 == team)
					return false;

				if(this.AllowPlantationVictory.ValueEquals(team))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Derives from GameplaySettings so that GetSettings can return it directly for
		/// GameMode.Puzzle. The default DetectFailure never reports failure.
		/// </summary>
		public class PuzzleGameplaySettings : GameplaySettings
		{
			public string HintToShowUponStarting = string.Empty;
			public Func<IBattlefieldQueries, bool> DetectFailure = b => false;
			public IW_CardType[] SinglePlayerDeck;
			public int SinglePlayerAPAdjustment;
			public IW_CardType[] CoOpDeck;
			public int CoOpAPAdjustment;
		}

		#endregion

		#region Tutorial Settings

		/// <summary>
		/// When this is set, SkirmishAllowed becomes false. Validate also checks its
		/// StartingHandSize against 0 and MaximumHandSize.
		/// </summary>
		public class TutorialSettings
		{
			public IW_CardType[] PlayerDeck;

			public Maybe<string> DeckName = Maybe.Nothing;
			public int StartingHandSize = IW_GameConstants.InitialHandSize;
			public bool RecycleAndShuffleDeck;
			public bool ShowEnemyStats;
			public bool BlockControlChanges;
			public float SecondsForReactPhase = IW_Battlefield.SecondsForReactPhaseDefault;
			public bool EnableRecycleButton;

			public Func<IBattlefieldQueries, bool> DetectFailure = b => false;
			public string HintToShowUponFailure = string.Empty;
		}

		#endregion

		#region Campaign and story

		public bool IsNewGamePlus
		{
			get
			{
				return this.ContainingCampaign == IW_CampaignTypes.NewGamePlus;
			}
		}

		/// <summary>
		/// Searches every campaign archetype the first time it is read and caches the first
		/// campaign whose Missions contains this mission. A failed search is not cached, so each
		/// later read searches again. Verify.Require then fails when no campaign holds the mission.
		/// </summary>
		public IW_CampaignType ContainingCampaign
		{
			get
			{
				if(!containingCampaign.HasValue)
				{
					foreach(IW_CampaignType camp in IW_Archetypes.GetByType<IW_CampaignType>())
					{
						if(camp.Missions.Contains(this))
						{
							containingCampaign = camp;
							break;
						}
					}
				}
				Verify.Require(containingCampaign.HasValue, "cannot find campaign that contains mission");
				return containingCampaign.Value;
			}
		}

		private Maybe<IW_CampaignType> containingCampaign = Maybe.Nothing;

		public Maybe<IW_StoryType> StoryBeforeMission = Maybe.Nothing;
		public Maybe<IW_StoryType> StoryAfterMission = Maybe.Nothing;

		public CharacterIntro[] StartingDialogueForStory = new CharacterIntro[0];

		/// <summary>
		/// Four entries, all zero vectors until an archetype assigns them.
		/// </summary>
		public Vector3[] Pivots = new Vector3[4];

		#endregion

		#region About the Mission

		public bool SkirmishAllowed
		{
			get
			{
				// For example, a non-tutorial mission in the NewGamePlus campaign returns false
				// even if ExplicitlyDisableSkirmish is false. Reading IsNewGamePlus also runs the
				// ContainingCampaign lookup.
				return !Tutorial.HasValue && !IsNewGamePlus && !ExplicitlyDisableSkirmish;
			}
		}

		#endregion

		#region Victory Price

		public IW_CardAndNum[] CardUnlockConfig = new IW_CardAndNum[0];

		/// <summary>
		/// A mission counts as beaten when the profile's UnlockProgress holds the key for this
		/// mission and CardUnlockEvent.BeatMission.
		/// </summary>
		public bool MissionIsBeaten(IW_Profile.ProfileSlot profile)
		{
			var key = new IW_Profile.UnlockProgressKey(this, CardUnlockEvent.BeatMission);
			return profile.UnlockProgress.Contains(key);
		}

		/// <summary>
		/// availableUnlocks is the sum of Num over CardUnlockConfig. actuallyUnlocked is that same
		/// sum if the mission is beaten and 0 otherwise. For example, entries with Num 2 and 1 give
		/// 3 available, and 3 or 0 unlocked.
		/// </summary>
		public void CountUnlocks(IW_Profile.ProfileSlot profile, out int availableUnlocks, out int actuallyUnlocked)
		{			
			Dictionary<IW_CardType, int> dict = profile.UnlockInfo;

			availableUnlocks = 0;
			actuallyUnlocked = 0;
			for(int i = 0; i < CardUnlockConfig.Length; ++i)
			{
				availableUnlocks += CardUnlockConfig[i].Num;
				if(MissionIsBeaten(profile)) 
					actuallyUnlocked += CardUnlockConfig[i].Num;
			}
		}

		/// <summary>
		/// Expands CardUnlockConfig in order, repeating each card Num times. For example, {A×2,
		/// B×1} yields A, A, B.
		/// </summary>
		public IEnumerable<IW_CardType> GetCardsUnlockedByUnlockEvent(CardUnlockEvent unlockEvent)
		{
			foreach(var cardAndCount in CardUnlockConfig)
				for(int i = 0; i < cardAndCount.Num; ++i)
					yield return cardAndCount.Card;
		}

		/// <summary>
		/// Pairs each expanded card with a slot ID built from its position in the expanded
		/// sequence, so repeated cards get different IDs.
		/// </summary>
		public IW_CardAndNum[] GetCardsWithIDsUnlockedByUnlockEvent(CardUnlockEvent unlockEvent)
		{
			return GetCardsUnlockedByUnlockEvent(unlockEvent).ToArray().Select((c, i) => new IW_CardAndNum(c, GetUniqueIDOfUnlockableCardSlot(this, unlockEvent, i))).ToArray();
		}

		/// <summary>
		/// For example, ContentID.Instance 7, an unlockEvent whose integer value is 1, and
		/// cardIndex 2 give 7000 + 10 + 2 = 7012.
		/// </summary>
		private static int GetUniqueIDOfUnlockableCardSlot(IW_MissionType mission, CardUnlockEvent unlockEvent, int cardIndex)
		{
			return 1000 * mission.ContentID.Instance + 10 * (int)unlockEvent + cardIndex;
		}

		#endregion

		#region Config set by an archetype

		public string mapIconSpriteName = IW_GameConstants._emptySpriteName;

		public Impeller.Vector2 PositionOnMap;

		/// <summary> IroncladWar_GlobalConfig.ResourceKey, corresponds to an image used as a behind-the-battle-scene background </summary>
		public IroncladWar_GlobalConfig.ResourceKey backgroundSprite;

		public int BasicAward = 30;
		public int ExtraAward = 10;
		public int MaxAwardTimes = 3;
		public int ExtraAwardTriggerCondition = 15;
		public int GiftAward = 300;
		public Maybe<IW_CardAndNum> GiftCard = Maybe.Nothing;
		public Maybe<IW_CardAndNum> GiftCard2 = Maybe.Nothing;

		public IW_CardAndNum[] RecommendDeck1 = new IW_CardAndNum[0];
		public string RecommendDeck1UseMethod = string.Empty;

		public string Location;

		public string Name;

		/// <summary>
		/// Long description
		/// </summary>
		public string Description;

		public IMusicHandle Music;

		public ISoundHandle Soundscape = SoundHandle.Empty;

		public Action<IW_Population> PlayPostExplosionMicroAnimation = delegate { };
		public Func<IW_Population, IW_IBattlefieldVisualEffects, bool, float> GetNextBackgroundEffect = delegate { return float.MaxValue; };

		public bool ExplicitlyDisableSkirmish;
		public bool NemesisAllowed = true;

		public bool DisableTopLane;
		public bool DisableBottomLane;
		public InterfaceTheme PlayerInterfaceTheme;
		public bool SupportsQuickSkirmish;
		public bool IsGauntletMission;
		public Action Action;
		public float waitTime;
		public bool HaveRMBGift;
		public int SpeedIndex;

		public IW_ArtificialPlayerConfiguration ArtificialPlayerConfiguration = IW_ArtificialPlayerConfigurations.Idle;

		/// <summary>
		/// Game modes
		/// </summary>
		public GameplaySettings CampaignSettings = new GameplaySettings();
		public GameplaySettings SkirmishSettings = new GameplaySettings();
		public Maybe<PuzzleGameplaySettings> PuzzleSettings = Maybe.Nothing;
		public Maybe<GameplaySettings> GrudgeMatchSettings = Maybe.Nothing;

		public Maybe<IW_MissionType> OriginalMissionWithUnlockInfo = Maybe.Nothing;

		public Maybe<TutorialSettings> Tutorial = Maybe.Nothing;

		public TeamChoice OpponentTeam = TeamChoice.RightTeam;

		public Index2 StartEndJ = new Index2(0, 3);

		/// <summary>
		/// A unit placed on the board when a battle or stage starts, keyed by grid index in the
		/// StartingUnits maps. The int startingHealth overload stores that value as a Maybe with a
		/// value. The other two overloads leave StartingHealth as Nothing, and only the last one
		/// sets EquipmentCard2.
		/// </summary>
		public class StartingUnit
		{
			public TeamChoice Team;
			public StopOrGo InitialControl;
			public IW_CardType MarcherCard;
			public Maybe<IW_CardType> EquipmentCard, EquipmentCard2;
			public Maybe<int> StartingHealth;

			public StartingUnit(TeamChoice team, StopOrGo initialControl, IW_CardType marcherCard, Maybe<IW_CardType> equipmentCard, int startingHealth)
			{
				this.Team = team;
				this.InitialControl = initialControl;
				this.MarcherCard = marcherCard;
				this.EquipmentCard = equipmentCard;
				this.StartingHealth = startingHealth;
			}

			public StartingUnit(TeamChoice team, StopOrGo initialControl, IW_CardType marcherCard, Maybe<IW_CardType> equipmentCard)
			{
				this.Team = team;
				this.InitialControl = initialControl;
				this.MarcherCard = marcherCard;
				this.EquipmentCard = equipmentCard;
				this.StartingHealth = Maybe.Nothing;
			}

			public StartingUnit(TeamChoice team, StopOrGo initialControl, IW_CardType marcherCard, Maybe<IW_CardType> equipmentCard, Maybe<IW_CardType> equipmentCard2)
			{
				this.Team = team;
				this.InitialControl = initialControl;
				this.MarcherCard = marcherCard;
				this.EquipmentCard = equipmentCard;
				this.EquipmentCard2 = equipmentCard2;
				this.StartingHealth = Maybe.Nothing;
			}
		}

		public sealed class BystanderSprite
		{
			public Transform NPC;
			public Index2 Location;
			public Maybe<string> Message = Maybe.Nothing;

			/// <summary>
			/// Resolves the NPC transform from the global config's Infantry resource set when the
			/// object is constructed, so IW_Creator and its GlobalConfig must already exist at that
			/// point.
			/// </summary>
			public BystanderSprite(IroncladWar_GlobalConfig.ResourceKey key, Index2 location, Maybe<string> message)
			{
				{
					var npc = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Infantry, key);
					this.NPC = npc;
				}
				this.Location = location;
				this.Message = message;
			}
		}

		public sealed class CharacterIntro
		{
			public enum CharacterDirection
			{
				Left1,
				Left2,
				Right1,
				Right2,
			};

			/// <summary>
			/// This initializer runs for every new CharacterIntro, including inside BuildVs, and
			/// indexes StoryCharacters[0]. Constructing one therefore needs the creator's config
			/// loaded and that list non-empty.
			/// </summary>
			public StoryCharacter Character = IW_Creator.Instance().GlobalConfig.StoryCharacters[0]; // there should always be at least one
			public CharacterDirection Direction;
			public string[] Dialogues = { "<DIALOGUE MISSING>" };
			public string Dialogue = "<DIALOGUE MISSING>";
			public LeftOrRight SideOfTheScreen;
			public Direction SpeechBubbleDirection;
			public Impeller.Vector2 SpeechBubblePosition = Impeller.Vector2.Zero;
			public int SpeechBubbleWidth = 300;

			/// <summary>
			/// Fills only Dialogue, SideOfTheScreen and SpeechBubbleWidth. Dialogues and all other
			/// fields keep their defaults.
			/// </summary>
			public static CharacterIntro BuildVs(LeftOrRight side, string dialog, int bubbleWidth=300)
			{
				var result = new CharacterIntro();
				result.Dialogue = dialog;
				result.SideOfTheScreen = side;
				result.SpeechBubbleWidth = bubbleWidth;
				return result;
			}
		}

		#endregion

		#region IW_IArchetype

		public IW_ContentID ContentID { get; set; }
		/// <summary>
		/// Rebuilds the shared lobby preview for the settings of the given mode. The preview is
		/// detached and its animators are enabled. Pooled spawns and created children are cleared
		/// and the background is respawned. The preview then copies the battlefield widget's local
		/// position and scale, so grid-region centers taken from that widget line up. Traps and
		/// marchers are created, animators are switched off to freeze the idle pose, and the
		/// preview is reparented under the lobby pivot with its local transform reset.
		/// </summary>
		public void GetPreviewScene(GameMode gameMode)
		{
			IroncladWar_MissionPreview mainPreview = IW_Creator.Instance().MissionPreview;
			Transform t = mainPreview.transform;

			//0. Active the preview
			mainPreview.gameObject.SetActive(true);
			t.parent = null;
			Animator[] anims = mainPreview.GetComponentsInChildren<Animator>(true);
			for(int i = 0; i < anims.Length; ++i)
			{
				anims[i].enabled = true;
			}
			SpriteRenderer[] srs = mainPreview.GetComponentsInChildren<SpriteRenderer>(true);
			// Includes inactive children, so everything left over from a previous preview is reset
			// to the Default layer at order 0 before clearing.
			ConfigSpriteRenderer(srs, "Default", 0);

			//1. Clear everything
			{
				// Spawned objects go back to the UI pool and created objects are destroyed,
				// matching how each container is filled below.
				Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, mainPreview.SpawnContainer);
				Utility.DestroyChildTransform(mainPreview.CreateContainer);

				Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, mainPreview.BackgroundPivot);
				Transform rs = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Background, backgroundSprite);
				Utility.Spawn(IW_GameConstants._uiPersistPoolName, rs, mainPreview.BackgroundPivot);
			}

			//2. Set the transform of white preview, create traps
			Transform curBattlefieldTransform = IW_Creator.Instance().BattlefieldWidget.transform;
			t.localPosition = curBattlefieldTransform.localPosition;
			t.localScale = curBattlefieldTransform.localScale;

			GameplaySettings settings = GetSettings(gameMode);
			foreach(var v in settings.StartingTraps)
			{
				v.Value.GetIdleScene(0, Maybe.Nothing, v.Key);
			}
			// Re-collects the renderers so that trap sprites created just above are included, and
			// sets the whole preview to order 2 before marchers add higher orders.
			srs = mainPreview.GetComponentsInChildren<SpriteRenderer>(true);
			ConfigSpriteRenderer(srs, "UI", 2);

			//3. Create Marchers
			List<Index2> sortedKey = settings.StartingUnits.Keys.ToList();
			// Units are created in ascending J. List.Sort is not stable, so units with equal J
			// have no fixed relative order.
			sortedKey.Sort(delegate(Index2 first, Index2 second) { return first.J.CompareTo(second.J); });
			for(int i = 0; i < sortedKey.Count; i++)
			{
				Index2 location = sortedKey[i];
				StartingUnit unit = settings.StartingUnits[location];

				Vector3 bmPivot = IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(location).center;

				Transform full = unit.MarcherCard.GetIdleFrame(unit.Team == TeamChoice.RightTeam, false, unit.EquipmentCard2, unit.EquipmentCard, 1);
				full.parent = mainPreview.CreateContainer;
				full.localPosition = bmPivot;

				Vector3 scale = Vector3.one;
				// Right-team units are mirrored by negating the x scale. Every other team keeps a
				// scale of 1.
				scale.x *= unit.Team != TeamChoice.RightTeam ? 1 : -1;
				full.localScale = scale;


				srs = full.GetComponentsInChildren<SpriteRenderer>(true);
				ConfigSpriteRenderer(srs, "UI", 5);
			}

			//4. Deactivate Animation
			anims = mainPreview.GetComponentsInChildren<Animator>(true);
			for(int i = 0; i < anims.Length; ++i)
			{
				anims[i].enabled = false;
			}

			// The background first gets order 2 for all its renderers. Then its first child alone
			// is set to order 1, which assumes BackgroundPivot has at least one child holding a
			// SpriteRenderer.
			srs = mainPreview.BackgroundPivot.GetComponentsInChildren<SpriteRenderer>(true);
			ConfigSpriteRenderer(srs, "UI", 2);

			srs = new SpriteRenderer[] { mainPreview.BackgroundPivot.GetChild(0).GetComponent<SpriteRenderer>() };
			ConfigSpriteRenderer(srs, "UI", 1);

			// attach the preview to the mission preview pivot of the lobby
			t.parent = IW_Creator.Instance().LobbyWidget.MissionPreviewPivot;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
		}

		/// <summary>
		/// Moves every renderer onto the named layer and the PlayerUI sorting layer. Renderers
		/// named Barrel, Drill or Arm get sortingOrder+1, Head gets sortingOrder−1, and all others
		/// get sortingOrder. For example, with 5: Barrel 6, Head 4, body 5.
		/// </summary>
		private void ConfigSpriteRenderer(SpriteRenderer[] spriteRenderers, string layerName, int sortingOrder = 0)
		{
			for(int i = 0; i < spriteRenderers.Length; ++i)
			{
				SpriteRenderer sr = spriteRenderers[i];
				sr.gameObject.layer = LayerMask.NameToLayer(layerName);
				sr.sortingLayerName = "PlayerUI";

				if(sr.name == "Barrel")
				{
					sr.sortingOrder = sortingOrder + 1;
				}
				else if(sr.name == "Drill")
				{
					sr.sortingOrder = sortingOrder + 1;
				}
				else if(sr.name == "Arm")
				{
					sr.sortingOrder = sortingOrder + 1;
				}
				else if(sr.name == "Head")
				{
					sr.sortingOrder = sortingOrder - 1;
				}
				else
				{
					sr.sortingOrder = sortingOrder;
				}
			}
		}

		#endregion

		#region Public methods

		#region Setting access

		/// <summary>
		/// Skirmish always uses SkirmishSettings. Puzzle and GrudgeMatch use their own settings
		/// only when present and fall back to CampaignSettings otherwise. Every other mode, such as
		/// Campaign or Nemesis, uses CampaignSettings.
		/// </summary>
		public GameplaySettings GetSettings(GameMode gameMode)
		{
			if(gameMode == GameMode.Skirmish)
			{
				return SkirmishSettings;
			}
			else if(gameMode == GameMode.Puzzle
				&& PuzzleSettings.HasValue)
			{
				return PuzzleSettings.Value;
			}
			else if(gameMode == GameMode.GrudgeMatch
				&& GrudgeMatchSettings.HasValue)
			{
				return GrudgeMatchSettings.Value;
			}
			else
			{
				return CampaignSettings;
			}
		}

		/// <summary>
		/// The checks run in priority order: an action point goal first, then a shootout goal, then
		/// Blitz. Blitz needs BaseAPT exactly 0 and StartingAP above 10. For example, BaseAPT 0
		/// with StartingAP 12 gives Blitz, while StartingAP 10 gives Default.
		/// </summary>
		public SkirmishVariant GetSkirmishVariant()
		{
			GameplaySettings skirmishSettings = GetSettings(GameMode.Skirmish);
			if(skirmishSettings.ActionPointGoal.HasValue)
			{
				return SkirmishVariant.ActionPointRace;
			}
			else if(skirmishSettings.ShootoutGoal.HasValue)
			{
				return SkirmishVariant.Shootout;
			}
			else if(skirmishSettings.BaseAPT == 0 && skirmishSettings.StartingAP > 10)
			{
				return SkirmishVariant.Blitz;
			}
			else
			{
				return SkirmishVariant.Default;
			}
		}

		public bool IsGameModeAllowed(GameMode gameMode)
		{
			// Campaign is always allowed. Nemesis depends on NemesisAllowed, Skirmish on
			// SkirmishAllowed, and Puzzle and GrudgeMatch on their settings being present.
			return gameMode == GameMode.Campaign || (gameMode == GameMode.Nemesis && NemesisAllowed) || (gameMode == GameMode.Skirmish && SkirmishAllowed) || (gameMode == GameMode.Puzzle && PuzzleSettings.HasValue) || (gameMode == GameMode.GrudgeMatch && GrudgeMatchSettings.HasValue);
		}

		#endregion

		public bool IsPlayableBy(SteamID steamUser, IW_MissionType[] missionsBeaten)
		{
			return IsPlayableByAll(new SteamID[] { steamUser }, missionsBeaten);
		}

		/// <summary>
		/// A mission is reachable if it is the campaign's first mission, is already in
		/// missionsBeaten, or its previous mission is. When there is no previous mission, Or(null)
		/// supplies null for the last check. The campaign must also be owned and unlocked by the
		/// local player. ContainingCampaign fails when no campaign lists this mission.
		/// </summary>
		public bool IsPlayableByAll(IEnumerable<SteamID> steamUsers, IW_MissionType[] missionsBeaten)
		{
			IW_CampaignType campaign = ContainingCampaign;
			IW_MissionType firstMission = campaign.Missions.First();
			IW_MissionType previousMission = campaign.GetPreviousMission(this).Or(null);
			bool missionReachable = this == firstMission || missionsBeaten.Contains(this) || missionsBeaten.Contains(previousMission);
			bool campaignOwned = steamUsers.All(user => campaign.IsOwned());
			return campaignOwned && campaign.IsUnlockedByLocalPlayer() && missionReachable;
		}

		public void CalculateDerivedValues()
		{
		}

		/// <summary>
		/// Throws an exception if the mission type has been configured incorrectly.
		/// </summary>
		public void Validate()
		{
			// Checks that the tutorial hand size lies in the inclusive range 0 to MaximumHandSize.
			if(this.Tutorial.HasValue)
			{
				Verify.Require(this.Tutorial.Value.StartingHandSize >= 0 && this.Tutorial.Value.StartingHandSize <= IW_GameConstants.MaximumHandSize, "invalid starting hand size specified by tutorial");
			}

			// Each Action-suit card in the AI deck must carry a rule other than the NeverPlayRule
			// one. Cards of other suits are not checked.
			foreach(var card in this.ArtificialPlayerConfiguration.Deck)
				if(card.Suit == CardSuit.Action)
					Verify.Require(card.Rule != new IW_SmartPlayer.Rule(IW_CardType.NeverPlayRule), "AI decks cannot contain action cards that the AI does not know how to play");
		}

		/// <summary>
		/// Motivation: suppose you are playing a puzzle where your opponent has only one unit:
		/// a marcher card boosting bombs (but not supplying its own bombs), without a donor.
		///
		/// Suppose also that there are no marchers or superflags in your deck or on the table.
		///
		/// Once no card that gives victory points is in any hand and no mobile unit that
		/// gives victory points is on the field, victory is no longer possible.
		/// </summary>
		public static bool DetectFailure_NoVictoryInHandOrOnField(IBattlefieldQueries battlefieldState)
		{
			// Looks across every player's hand for an Ironclad or Infantry card whose marcher has
			// Victory above 0.
			bool victoryInHand = battlefieldState.Players.Values
				.SelectMany(player => player.GetCardsInHand())
				.Where(card => card.Type.Suit == CardSuit.Ironclad || card.Type.Suit == CardSuit.Infantry)
				.Where(card => card.Type.Marcher.Victory > 0)
				.Any();

			// Looks for a unit on the field with EffectiveVictory above 0 that is not Immobile. An
			// immobile scorer does not count as a way to win.
			bool victoryOnField = battlefieldState.Things
				.Select(tl => tl.Marcher)
				.Where(marcher => marcher.MarcherAspect.EffectiveVictory > 0)
				.Where(marcher => !marcher.MarcherAspect.Immobile)
				.Any();

			// Returns true, meaning the puzzle has failed, only when neither a hand card nor a
			// field unit can still give victory points.
			bool victoryPossible = victoryInHand || victoryOnField;
			return !victoryPossible;
		}

		#endregion
	}
}
