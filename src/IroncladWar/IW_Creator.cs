using System.Linq;
using System.Reflection;
using UnityEngine;

namespace IroncladWar
{
	/// <summary>
	/// The UI root's singleton: instantiates every widget's prefab under the root, one loading step
	/// at a time as the start menu asks, and holds them for the rest of the game.
	/// </summary>
	public sealed class IW_Creator : MonoBehaviour
	{
		private static IW_Creator _instance;

		[SerializeField]
		private IroncladWar_StartMenuWidget _startMenuWidget;

		public static IW_Creator Instance()
		{
			return _instance;
		}

		private void Awake()
		{
			_instance = this;
		}

		public IroncladWar_StartMenuWidget StartMenuWidget { get { return _startMenuWidget; } }
		public IroncladWar_GlobalConfig GlobalConfig { get; private set; }
		public IroncladWar_MissionPreview MissionPreview { get; private set; }
		public IroncladWar_PlayerUIWidget PlayerUIWidget { get; private set; }
		public RecommendDeckWidget RecommendDeckWidget { get; private set; }
		public IroncladWar_UnlockedCardsWidget UnlockedCardsWidget { get; private set; }
		public IroncladWar_GuideWidget GuideWidget { get; private set; }
		public IroncladWar_Dialog Dialog { get; private set; }
		public RechargeDialog RechargeDialog { get; private set; }
		public IroncladWar_LobbyWidget LobbyWidget { get; private set; }
		public IroncladWar_DeckEditWidget DeckEditWidget { get; private set; }
		public IroncladWar_DeckListWidget DeckListWidget { get; private set; }
		public RechargeWidget RechargeWidget { get; private set; }
		public ChampionCardIntroduce ChampionCardIntroduce { get; private set; }
		public BattlefieldWidget BattlefieldWidget { get; private set; }
		public IroncladWar_DeckEditorPopup CardDetailWidget { get; private set; }
		public IroncladWar_StoreWidget StoreWidget { get; private set; }
		public GiftWidget GiftWidget { get; private set; }
		public GiftWidget NewGamerGiftWidget { get; private set; }

		private T Create<T>(string prefabName) where T : Component
		{
			return Create<T>(Resources.Load<GameObject>("UI/" + prefabName));
		}

		private T Create<T>(IroncladWar_GlobalConfig.ResourceKey key) where T : Component
		{
			return Create<T>(GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, key).gameObject);
		}

		private T Create<T>(GameObject prefab) where T : Component
		{
			GameObject widget = (GameObject)Instantiate(prefab, transform);
			widget.name = prefab.name;
			return widget.GetComponent<T>();
		}

		/// <summary>Blank children of a prefab, standing for the ones its art holds.</summary>
		private static T[] Placeholders<T>(Component parent, string name, int count) where T : Component
		{
			T[] children = new T[count];
			for (int i = 0; i < count; i++)
			{
				GameObject child = GameObject.CreatePlaceholder(name + i);
				child.transform.SetParent(parent.transform, false);
				children[i] = child.GetComponent<T>();
			}
			return children;
		}

		/// <summary>Sets a value that the prefab holds in a field its class keeps to itself.</summary>
		private static void SetPrefabValue(Component prefab, string field, object value)
		{
			prefab.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(prefab, value);
		}

		public void InstantiateGlobalConfig()
		{
			GlobalConfig = Create<IroncladWar_GlobalConfig>("GlobalConfig");
			// The prefab's campaign maps and story characters, in their plainest form.
			GlobalConfig.Campaigns = new Campaign[5];
			for (int i = 0; i < GlobalConfig.Campaigns.Length; i++)
			{
				GlobalConfig.Campaigns[i] = new Campaign { CampaignName = "Campaign " + (i + 1), BackgroundSprite = Resources.Load<Texture>("Background/Campaign" + i) };
			}
			GlobalConfig.StoryCharacters = new[] { new StoryCharacter { CharacterName = "Narrator" } };
			GlobalConfig.StatusAndIcons = new StatusAndIcon[0];
		}

		public void InstantiateMissionPreview()
		{
			MissionPreview = Create<IroncladWar_MissionPreview>("MissionPreview");
		}

		public void InstantiatePlayerUIWidget()
		{
			PlayerUIWidget = Create<IroncladWar_PlayerUIWidget>(IroncladWar_GlobalConfig.ResourceKey.PlayerUIWidget);
			PlayerUIWidget.A();
		}

		public void InstantiateRecommendDeckWidget()
		{
			RecommendDeckWidget = Create<RecommendDeckWidget>(IroncladWar_GlobalConfig.ResourceKey.RecommendDeckWidget);
		}

		public void InstantiateUnlockedCardsWidget()
		{
			UnlockedCardsWidget = Create<IroncladWar_UnlockedCardsWidget>(IroncladWar_GlobalConfig.ResourceKey.UnlockedCardsWidget);
			UnlockedCardsWidget.A();
		}

		public void InstantiateGuideWidget()
		{
			GuideWidget = Create<IroncladWar_GuideWidget>(IroncladWar_GlobalConfig.ResourceKey.GuideWidget);
			GuideWidget.GuideBg.GetComponent<UITexture>().mainTexture = new Texture2D(4, 4);
			GuideWidget.Init();
		}

		public void InstantiateDialog()
		{
			Dialog = Create<IroncladWar_Dialog>(IroncladWar_GlobalConfig.ResourceKey.Dialog);
		}

		public void InstantiateRechargeDialog()
		{
			RechargeDialog = Create<RechargeDialog>("RechargeDialog");
		}

		public void InstantiateLobbyWidget()
		{
			GameObject prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.LobbyWidget).gameObject;
			// The prefab's maps: one icon pivot a mission of the main campaign, eight missions a map,
			// a button a map, and the frames the guide points at.
			IroncladWar_LobbyWidget lobby = prefab.GetComponent<IroncladWar_LobbyWidget>();
			lobby.MapIconPivots = Placeholders<Transform>(lobby, "MapIconPivot", 32);
			lobby.BigMaps = new IroncladWar_LobbyWidget.BigMap[4];
			lobby.ButtonMaps = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				lobby.BigMaps[i] = new IroncladWar_LobbyWidget.BigMap { MapIconPivotsIds = new[] { 8 * i, 8 * i + 1, 8 * i + 2, 8 * i + 3, 8 * i + 4, 8 * i + 5, 8 * i + 6, 8 * i + 7 } };
				lobby.ButtonMaps[i] = Placeholders<UIButton>(lobby, "ButtonMap", 1)[0].gameObject;
				lobby.ButtonMaps[i].name = "ButtonMap" + i;
			}
			lobby._framePivots = Placeholders<UISprite>(lobby, "FramePivot", 3).Select(sprite => sprite.transform).ToArray();
			SetPrefabValue(lobby, "BasicAward", Placeholders<UILabel>(lobby, "BasicAward", 1));
			SetPrefabValue(lobby, "GetAwardTimes", Placeholders<UILabel>(lobby, "GetAwardTimes", 1));
			LobbyWidget = Create<IroncladWar_LobbyWidget>(prefab);
		}

		public void InstantiateDeckEditWidget()
		{
			DeckEditWidget = Create<IroncladWar_DeckEditWidget>(IroncladWar_GlobalConfig.ResourceKey.DeckEditWidget);
			DeckEditWidget.A();
		}

		public void InstantiateDeckListWidget()
		{
			DeckListWidget = Create<IroncladWar_DeckListWidget>(IroncladWar_GlobalConfig.ResourceKey.DeckListWidget);
			DeckListWidget.A();
		}

		public void InstantiateRechargeWidget()
		{
			RechargeWidget = Create<RechargeWidget>(IroncladWar_GlobalConfig.ResourceKey.RechargeWidget);
		}

		public void InstantiateChampionCardIntroduce()
		{
			ChampionCardIntroduce = Create<ChampionCardIntroduce>(IroncladWar_GlobalConfig.ResourceKey.ChampionCardIntroduce);
		}

		public void InstantiateBattlefieldWidget()
		{
			BattlefieldWidget = Create<BattlefieldWidget>(IroncladWar_GlobalConfig.ResourceKey.BattlefieldWidget);
			// The grid's corners, in screen points, match IW_GameConstants.GridBounds so that a
			// touch maps to its square.
			Impeller.Rectangle bounds = IW_GameConstants.GridBounds;
			BattlefieldWidget.gridBottomLeft.position = new Vector3(bounds.Left, bounds.Top, 0f);
			BattlefieldWidget.gridTopRight.position = new Vector3(bounds.Right, bounds.Bottom, 0f);
			BattlefieldWidget.A();
		}

		public void InstantiateCardDetailWidget()
		{
			CardDetailWidget = Create<IroncladWar_DeckEditorPopup>(IroncladWar_GlobalConfig.ResourceKey.CardDetailWidget);
			CardDetailWidget.A();
		}

		public void InstantiateGMPanel()
		{
			Create<Transform>("GMPanel");
		}

		public void InstantiateStoreWidget()
		{
			StoreWidget = Create<IroncladWar_StoreWidget>(IroncladWar_GlobalConfig.ResourceKey.StoreWidget);
			StoreWidget.A();
		}

		public void InstantiateGiftWidget()
		{
			GiftWidget = Create<GiftWidget>("GiftWidget");
		}

		public void InstantiateNewGamerGiftWidget()
		{
			NewGamerGiftWidget = Create<GiftWidget>("NewGamerGiftWidget");
		}
	}
}
