/*
 * Holds game-wide configuration. It defines inspector data types for campaigns, status icons and
 * story characters, the folder and asset enums used to find resources, and tuning values for
 * colors, dialog tweens and timing. GetResourceSetValue loads an asset from Resources as
 * Folder/Key on first request and caches it by key, and the CreateAll methods preload contiguous
 * key ranges through it. Update pushes timeScale into Time.timeScale every frame. The coin methods
 * keep a single coin entry in the current profile slot and save after each change.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using Debug = UnityEngine.Debug;

namespace IroncladWar
{
/// <summary>
/// Serializable so Unity can edit and save it as an element of the Campaigns array.
/// </summary>
[Serializable]
public class Campaign
{
    public Texture BackgroundSprite;
    public string CampaignName;
}

/// <summary>
/// Pairs a status effect with the key of its icon sprite.
/// </summary>
[Serializable]
public class StatusAndIcon
{
    public StatusEffect StatusEffect;
    /// <summary>
    /// Unity stores enum fields by numeric value, so inserting or reordering ResourceKey members
    /// changes which asset saved entries point to.
    /// </summary>
    public IroncladWar_GlobalConfig.ResourceKey StatusSprite;
}

/// <summary>
/// Describes a story character by texture key, display name and scale.
/// </summary>
[Serializable]
public class StoryCharacter
{
    public IroncladWar_GlobalConfig.ResourceKey CharacterTexture;
    public string CharacterName;
    public Vector3 Scale = Vector3.one;
}

public partial class IroncladWar_GlobalConfig: MonoBehaviour
{
    /// <summary>
    /// Each name is used verbatim as a folder under Resources when a key is loaded.
    /// </summary>
    public enum ResourcePath
    {
        None,
        Ironclad,
        Infantry,
        Part,
        Effect,
        Trap,
        UI,
        Background,
        Portrait
    }

    /// <summary>
    /// Member names double as asset file names, since GetResourceSetValue loads Folder/Name, so
    /// renaming a member changes the asset it looks for. The CreateAll methods walk numeric ranges,
    /// so a member added inside a range is preloaded with it.
    /// </summary>
    public enum ResourceKey
    {
        None,
        Portrait_VictoriaPleading,
        Portrait_Zebulon,
        Portrait_Dmitry,
        UI_Go,
        UI_GoOther,
        UI_Locked,
        UI_LockedOther,
        UI_Stop,
        UI_StopOther,
        UI_HealthEmpty,
        UI_HealthFull,
        UI_HealthFullOther,
        UI_Status_Armored,
        UI_Status_BonusAttack,
        UI_Status_DecreasedDamage,
        UI_Status_DecreasedSpeed,
        UI_Status_DoesNotAttack,
        UI_Status_FuelMeter,
        UI_Status_IncreasedDamage,
        UI_Status_IncreasedSpeed,
        UI_Status_Invulnerable,
        UI_Status_Reload,
        UI_Status_Reload2,
        UI_Status_Reload3,
        UI_Status_Skull,
        UI_Battlefield_CannonBall,
        Part_DefaultHead,
        Part_MercenaryHead,
        Part_NativeHead,
        Part_Woodchipper,
        Part_TomahawkMelee,
        Part_SymbolOfAuthority,
        Part_SupplementalArmor,
        Part_Spear,
        Part_Sabre,
        Part_ReinforcedFrame,
        Part_RayOfTerror,
        Part_Motivator,
        Part_MarkIIUpgradeKit,
        Part_Mitrailleuse,
        Part_InfernoCannon,
        Part_GrapeshotCannon,
        Part_GatlingGun,
        Part_Flugelhorn,
        Part_Epee,
        Part_Drill,
        Part_Dragon,
        Part_DmitryFlag,
        Part_CuirassierHead,
        Part_CavalryHead,
        Part_Camouflage,
        Part_AssaultSaber,
        Part_ArrowBarrage,
        Part_AntiMaterielRifle,
        Part_PrototypeHead,
        Part_IndustrialHead,
        Part_GermanHead,
        Part_FrenchHead,
        Part_DmitryHead,
        Part_Emancipator,
        Part_ZebulonsCat,
        Part_WreckageWeapon,
        Part_WarehouseSentryCongreveRocket,
        Part_UnionFlag,
        Part_Trumpet,
        Part_RifleMusket,
        Part_Revolver,
        Part_OfficerSaber,
        Part_ImprovedRifle,
        Part_HeavyWrench,
        Part_Flamethrower,
        Part_CongreveRocket,
        Part_CavalrySaber,
        Part_Cannon,
        Part_CarbineMusket,
        Part_RedundantSystems,
        Ironclad_Prototype,
        Ironclad_PopUp,
        Ironclad_Surplus,
        Ironclad_Jetpack,
        Ironclad_Light,
        Ironclad_Armored,
        Ironclad_Heavy,
        Ironclad_ConfederateHeavy,
        Ironclad_Overpressurized,
        Ironclad_Earthmover,
        Ironclad_Concealed,
        Ironclad_Skirmisher,
        Ironclad_VisionaryShell,
        Ironclad_VictoryShell,
        Ironclad_OnslaughtShell,
        Ironclad_Barricade,
        Ironclad_RevisedPrototype,
        Ironclad_RampartMarcheur,
        Ironclad_LightMarcheur,
        Ironclad_Jaegerwalker,
        Ironclad_Industrial,
        Ironclad_GeneratorShell,
        Ironclad_EntrenchedShell,
        Ironclad_Eisenwalker,
        Ironclad_Dmitry,
        Ironclad_Blitzwalker,
        Ironclad_ArmoredBarricade,
        Ironclad_BarrageMarcheur,
        Ironclad_WreckageLight,
        Ironclad_WreckageHeavy,
        Ironclad_WarehouseSentry,
        Ironclad_Waiter,
        Ironclad_RocketAutomaton,
        Ironclad_RepairMachine,
        Ironclad_HedgeA,
        Ironclad_HedgeB,
        Ironclad_Fountain,
        Ironclad_ForestTreeA,
        Ironclad_ForestTreeB,
        Ironclad_LionTop,
        Ironclad_LionBottom,
        Ironclad_BerlinBarricade,
        Ironclad_PlantationTreeA,
        Ironclad_PlantationTreeB,
        Ironclad_PlantationTreeC,
        Ironclad_PlantationHouse,
        Ironclad_PlantationHouseInvisible,
        Infantry_Zouave,
        Infantry_VeteranRiflemen,
        Infantry_InexperiencedRiflemen,
        Infantry_Scout,
        Infantry_Raider,
        Infantry_MiningEngineer,
        Infantry_ShotgunMilitia,
        Infantry_MusketMilitia,
        Infantry_Lumberjack,
        Infantry_Sharpshooter,
        Infantry_FoxRunnerUnarmed,
        Infantry_Voltigeur,
        Infantry_AssaultPioneer,
        Infantry_Technician,
        Infantry_SousLieutenant,
        Infantry_Jaeger,
        Infantry_Gunslinger,
        Infantry_Grenadier,
        Infantry_FrenchZouave,
        Infantry_Cannoneer,
        Infantry_FoxRunnerArmed,
        Infantry_FieldMedic,
        Infantry_EagleWarrior,
        Infantry_Dmitry,
        Infantry_Zebulon,
        Effect_SurplusExplosion,
        Effect_MediumFire,
        Effect_DmitryEscape,
        Effect_InfantryMiss,
        Effect_GliderDeploy,
        Effect_ArtilleryMarker,
        Effect_EquipSecondary,
        Effect_EquipPrimary,
        Effect_Debuff,
        Effect_GainAP,
        Effect_MusicBuff,
        Effect_Buff,
        Effect_GrenadeHit,
        Effect_ArtilleryHit,
        Effect_IroncladArrowHit,
        Effect_InfantryArrowHit,
        Effect_HitByRocket,
        Effect_DmitryDeflect,
        Effect_Ricochet,
        Effect_IroncladHitLarge,
        Effect_InfantryHitLarge,
        Effect_IroncladHit,
        Effect_InfantryHit,
        Effect_Repair,
        Effect_Reloading,
        Effect_BloodsExplosion,
        Effect_DmitryFlyby,
        Effect_EmptyArrowHit,
        Effect_BloodyExplosion,
        Effect_ScorchMark,
        Effect_GroundBlood,
        Effect_VictoryMediumExplosion,
        Effect_PlantationHouse,
        /// <summary>
        /// Trap_Flag through Trap_ShieldGenerator is the range CreateAllTrapPrefabs preloads; the
        /// three trap keys after it are outside that range.
        /// </summary>
        Trap_Flag,
        Trap_Mortar,
        Trap_AlbanyRock,
        Trap_BostonRock,
        Trap_Pierre,
        Trap_OnionCook,
        Trap_PotatoCook,
        Trap_BagsOfFlour,
        Trap_SentryRails,
        Trap_Flame,
        Trap_GoldVein,
        Trap_InfantryCover,
        Trap_InfantryCover3,
        Trap_InfantryCoverAlpineGrass,
        Trap_InfantryCoverAlpineSnow,
        Trap_ShieldGenerator,
        Trap_FountainWreckage,
        Trap_MojaveRock,
        Trap_ArtilleryMarker,
        UI_VictoryCoin,
        UI_NGUITexture,
        UI_U2DSpriteRenderer,
        UI_Portrait,
        UI_VictorySlot,
        UI_MapIconButton,
        UI_CardIcon,
        UI_InstructionCard,
        UI_Deck,
        UI_RangeIcon,
        UI_CardQuantity,
        UI_Card,
        UI_ForDrag,
        UI_CardToComplete,
        UI_FlyingVictory,
        UI_VictoryFireworks,
        UI_FlashyCard,
        UI_NPCDialog,
        UI_Promt,
        UI_MarcherMessage,
        UI_MarcherNotification,
        UI_MissionUnlockDust,
        UI_SelectionGlow,
        UI_PathPip,
        UI_ThumbnailCard,
        UI_DrawCard,
        ClickHint,
        NoClickHint,
        NotEquipSameHint,
        NotControlledHint,
        BattleMessage,
        /// <summary>
        /// Background_BatonRougeLA through Background_WickenbergAZ is the range
        /// CreateAllBackgroundPrefabs preloads; the DLC backgrounds after it fall outside.
        /// </summary>
        Background_BatonRougeLA,
        Background_CharlestonSC,
        Background_DeathValleyCA,
        Background_FourthTutorial,
        Background_GreatDismalSwampVA,
        Background_HoustonTX,
        Background_LasVegasNV,
        Background_OdessaTX,
        Background_PortlandOR,
        Background_SanFranciscoCA,
        Background_SavannahGA,
        Background_SeattleWA,
        Background_SecondTutorial,
        Background_TalladegaForestAL,
        Background_ThirdTutorial,
        Background_WashingtonDC,
        Background_WickenbergAZ,
        Background_DLC2_Mission1,
        Background_DLC2_Mission2,
        Background_DLC2_Mission3,
        Background_DLC2_Mission4_1,
        Background_DLC2_Mission4_2,
        Background_DLC2_Mission5,
        Background_DLC2_Mission6,
        Background_DLC2_Mission7,
        Background_DLC2_Mission8_1,
        Background_DLC2_Mission8_2,
        Background_DLC1_Mission1,
        Background_DLC1_Mission2,
        Background_DLC1_Mission3,
        Background_DLC1_Mission4,
        Background_DLC1_Mission6,
        Background_DLC1_Mission7,
        Background_DLC1_FortPhantom_1,
        Background_DLC1_FortPhantom_2,
        Background_DLC1_FortPhantom_3,
        Background_DLC1_FortPhantom_4,
        Dialog,
        LobbyWidget,
        DeckListWidget,
        StoreWidget,
        CardDetailWidget,
        BattlefieldWidget,
        PlayerUIWidget,
        GuideWidget,
        DeckEditWidget,
        UnlockedCardsWidget,
        RecommendDeckWidget,
        RechargeWidget,
        ChampionCardIntroduce
    }
}

public partial class IroncladWar_GlobalConfig: MonoBehaviour
{
    /// <summary>
    /// Tables filled in the inspector; StoryCharacters and StatusAndIcons refer to assets through
    /// ResourceKey values rather than direct references.
    /// </summary>
    public StoryCharacter[] StoryCharacters;
    public StatusAndIcon[] StatusAndIcons;
    public Campaign[] Campaigns;
    #region Materials

    #region Colors

    /// <summary>
    /// Gets or sets the paper inverse color.
    /// </summary>
    /// <value>The paper inverse color.</value>
    public Color PaperInverseColor;
    public Color PaperBlack;
    public Color OrdinaryCardColor;
    public Color ClassicalCardColor;
    public Color ChampionCardColor;//冠军
    public Color ownedLabel;//拥有的卡牌
    public Color otherLabel;//未拥有的卡牌
    /// <summary>
    /// The time scale.
    /// 动画加速
    /// </summary>
    public float timeScale = 1;
    public float JaegerwalkerDeployY = 0.1f;

    #endregion

    #endregion

    #region DialogParam

    /// <summary>
    /// Dialog enter and exit tween settings, given as times and LeanTween easing types.
    /// </summary>
    public float DialogTwnInTime = .4f;
    public LeanTweenType DialogTwnInType = LeanTweenType.easeOutBack;
    public float DialogTwnOutTime = .4f;
    public bool GuideMode = true;
    public LeanTweenType DialogTwnOutType = LeanTweenType.easeInBack;

    #endregion

    #region GameConfig

    /// <summary>
    /// The color of the marcher preview.
    /// 预览移动路径的颜色
    /// </summary>
    public Color MarcherPreviewColor = Color.black;
    /// <summary>
    /// Cache for GetResourceSetValue, keyed by ResourceKey alone; the path matters only on the
    /// first load of a key. Unity does not serialize a Hashtable, so it starts empty each run.
    /// </summary>
    public Hashtable ResourceSet = new Hashtable ();
	
	public bool GMMode = true;
    public float MissionSummaryWaitTime = 1;
    public float SlowMotionTimeScale = .8f;
    public float VictoryExplosionDelay = .5f;

    public Color NotEnoughAPCostColor = Color.red;

    #endregion

    #region Guide
	public float Guide83AfterSelectDeployLineDelayTime = 2;
    #endregion


    /// <summary>
    /// Copies timeScale into Time.timeScale every frame, so code that writes Time.timeScale
    /// directly is overwritten on the next frame; change this field instead.
    /// </summary>
    void Update ()
    {
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Gets the value of the ResourceSet property as type T.
    /// </summary>
    public T GetResourceSetValue<T>(ResourcePath path, ResourceKey key)
        where T : UnityEngine.Object
    {
        // A key is loaded once and never reloaded, and a null result is cached and returned from
        // then on. Example: GetResourceSetValue<Transform>(ResourcePath.UI, ResourceKey.UI_Card)
        // loads "UI/UI_Card" on the first call, and later calls return the cached object.
        if (!ResourceSet.ContainsKey (key))
            ResourceSet [key] = Resources.Load<T> (path.ToString () + "/" + key.ToString ());
        // The cast applies to whatever object is cached for the key, so asking for the same key as
        // an incompatible T throws InvalidCastException.
        var value = (T)ResourceSet [key];
        return value;
    }

    /// <summary>
    /// Gets the resource path.
    /// </summary>
    /// <returns>The resource path.</returns>
    /// <param name="suit">Suit.</param>
    public ResourcePath GetResourcePath (CardSuit suit)
    {
        // Only these three suits have folders; any other suit maps to None, which
        // GetResourceSetValue would turn into a "None/" path.
        switch (suit) {
            case CardSuit.Infantry:
                return ResourcePath.Infantry;
            case CardSuit.Ironclad:
                return ResourcePath.Ironclad;
            case CardSuit.Part:
                return ResourcePath.Part;
            default:
                return ResourcePath.None;
        }
    }

    public void CreateAllBackgroundPrefabs ()
    {
        // Casts each number in the range back to a key and loads it into the cache; the returned
        // Transform is discarded because only the caching matters.
        for (int i = (int)ResourceKey.Background_BatonRougeLA; i <= (int)ResourceKey.Background_WickenbergAZ; i++) {
            GetResourceSetValue<Transform> (ResourcePath.Background, (ResourceKey)i);
        }
    }

    public void CreateAllTrapPrefabs ()
    {
        // Same preload pattern for traps; a failed load leaves null cached for that key.
        for (int i = (int)ResourceKey.Trap_Flag; i <= (int)ResourceKey.Trap_ShieldGenerator; i++) {
            GetResourceSetValue<Transform> (ResourcePath.Trap, (ResourceKey)i);
        }
    }

	public void AddCoin (int count)
	{
		// An empty coin table means nothing was stored yet, so the entry is created; otherwise a
		// "coin" entry is assumed and added to. Example: from empty, AddCoin(5) stores 5 and
		// AddCoin(3) then stores 8, while a negative count subtracts.
		if (IW_GameGlobal.CurrentProfile.Slot.totalCoin.Count == 0) {
			//第一次
			IW_GameGlobal.CurrentProfile.Slot.totalCoin.Add ("coin", count);
		} else {
			//不是第一次
			int m_count = IW_GameGlobal.CurrentProfile.Slot.totalCoin ["coin"];
			m_count += count;
			IW_GameGlobal.CurrentProfile.Slot.totalCoin ["coin"] = m_count;
		}
		// The profile is saved on every call, including the first.
		IW_GameGlobal.CurrentProfile.Save ();
	}

	public int GetCoin ()
	{
		// No entry yet reads as zero coins, matching AddCoin's first-time branch.
		if (IW_GameGlobal.CurrentProfile.Slot.totalCoin.Count == 0) {
			return 0;
		}
		var m_count = IW_GameGlobal.CurrentProfile.Slot.totalCoin ["coin"];
		return m_count;
	}
}
}
