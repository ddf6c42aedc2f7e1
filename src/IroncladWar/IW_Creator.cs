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

		private static T PrefabValue<T>(Component prefab, string field)
		{
			return (T)prefab.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(prefab);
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
			// No art is stored under the None key (a unit's missing head, a card's missing idle frame,
			// an animation with no effect): an empty sprite, where a placeholder would grow the parts
			// asked of it and spawn them with every effect.
			GameObject none = new GameObject("None");
			none.AddComponent<SpriteRenderer>();
			none.SetActive(false);
			none.transform.SetParent(GlobalConfig.transform, false);
			GlobalConfig.ResourceSet[IroncladWar_GlobalConfig.ResourceKey.None] = none.transform;
			// The flag trap's front sprite holds the sprite drawn one step above it.
			IroncladWar_TrapFlag flag = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Trap, IroncladWar_GlobalConfig.ResourceKey.Trap_Flag).GetComponent<IroncladWar_TrapFlag>();
			Placeholders<SpriteRenderer>(PrefabValue<SpriteRenderer>(flag, "frontSpriteRenderer"), "Sprite", 1);
		}

		public void InstantiateMissionPreview()
		{
			MissionPreview = Create<IroncladWar_MissionPreview>("MissionPreview");
		}

		public void InstantiatePlayerUIWidget()
		{
			// The prefab's panels hold their buttons, so each shows only with its panel: the pause
			// menu's, the intro's tap area, the recycle button among the skill buttons.
			IroncladWar_PlayerUIWidget ui = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.PlayerUIWidget).GetComponent<IroncladWar_PlayerUIWidget>();
			ui.escapeIcons.transform.SetParent(ui.escapeMenu.transform, false);
			foreach (GameObject button in new[] { ui.exitMatchButton, ui.soundButton, ui.returnMatchButton }) button.transform.SetParent(ui.escapeIcons.transform, false);
			ui.soundLabel.transform.SetParent(ui.soundButton.transform, false);
			ui.MissionStoryBack.transform.SetParent(ui.MissionStory.transform, false);
			ui.deckWidget.RecycleButton.transform.SetParent(ui.deckWidget.SkillButtons.transform, false);
			// The frame the guide points at.
			ui.FramePivots = Placeholders<Transform>(ui, "FramePivot", 1);
			// A hand card's state text is on its state overlay, shown and hidden with it.
			IroncladWar_CardWidget card = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card).GetComponent<IroncladWar_CardWidget>();
			card._uiHandLabel.transform.SetParent(card._uiHand.transform, false);
			PlayerUIWidget = Create<IroncladWar_PlayerUIWidget>(ui.gameObject);
			PlayerUIWidget.Setup();
		}

		public void InstantiateRecommendDeckWidget()
		{
			RecommendDeckWidget = Create<RecommendDeckWidget>(IroncladWar_GlobalConfig.ResourceKey.RecommendDeckWidget);
			RecommendDeckWidget.gameObject.SetActive(false);
		}

		public void InstantiateUnlockedCardsWidget()
		{
			UnlockedCardsWidget = Create<IroncladWar_UnlockedCardsWidget>(IroncladWar_GlobalConfig.ResourceKey.UnlockedCardsWidget);
			UnlockedCardsWidget.Setup();
		}

		public void InstantiateGuideWidget()
		{
			GuideWidget = Create<IroncladWar_GuideWidget>(IroncladWar_GlobalConfig.ResourceKey.GuideWidget);
			// No guide step is up until one is created.
			GuideWidget._currentGuideTrans = null;
			GuideWidget.GuideBg.GetComponent<UITexture>().mainTexture = new Texture2D(4, 4);
			// The frames the guide's steps point at on a hand card.
			IroncladWar_CardWidget card = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Card).GetComponent<IroncladWar_CardWidget>();
			card.FramePivots = Placeholders<Transform>(card, "FramePivot", 3);
			GuideWidget.Init();
		}

		public void InstantiateDialog()
		{
			Transform prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.Dialog);
			// The confirm button's label and its second child, a sprite.
			prefab.GetComponent<IroncladWar_Dialog>();
			prefab.Find("_buttonSure/Label");
			prefab.Find("_buttonSure/Sprite");
			Dialog = Create<IroncladWar_Dialog>(prefab.gameObject);
			Dialog.Setup();
		}

		public void InstantiateRechargeDialog()
		{
			RechargeDialog = Create<RechargeDialog>("RechargeDialog");
			RechargeDialog.gameObject.SetActive(false);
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
			foreach (Transform pivot in lobby._framePivots) Placeholders<Transform>(pivot, "Frame", 1);
			SetPrefabValue(lobby, "BasicAward", Placeholders<UILabel>(lobby, "BasicAward", 1));
			SetPrefabValue(lobby, "GetAwardTimes", Placeholders<UILabel>(lobby, "GetAwardTimes", 1));
			// The mission detail, shown once a mission is picked, holds the start button and the
			// reasons it cannot start.
			Transform startOrCannot = prefab.transform.Find("_startOrCannot"), missionDetail = prefab.transform.Find("_missionDetail");
			missionDetail.SetParent(prefab.transform.Find("_missionDetailPanel"), false);
			startOrCannot.SetParent(missionDetail, false);
			prefab.transform.Find("_reason1").SetParent(startOrCannot, false);
			prefab.transform.Find("_reason2").SetParent(startOrCannot, false);
			prefab.transform.Find("_startMissionButton").SetParent(lobby._startMission.transform, false);
			lobby._startMission.transform.SetParent(startOrCannot, false);
			// The deck button, in its place on the map, holds the deck preview that opens the deck list.
			Transform deckButton = PrefabValue<Transform>(lobby, "_deckButton");
			deckButton.SetParent(PrefabValue<Transform>(lobby, "_deckToUse"), false);
			PrefabValue<GameObject>(lobby, "_deckPreview").transform.SetParent(deckButton, false);
			// The map's name as the prefab shows it before a campaign is chosen.
			prefab.transform.Find("_campaignName").GetComponent<UILabel>().text = GlobalConfig.Campaigns[0].CampaignName;
			// The unlock page's five fading labels, and a pivot a card type it shows (from index 1).
			IroncladWar_UnlockPageWidget page = lobby.CardUnlockWidget.UnlockPageWidget;
			page.Labels = Placeholders<UILabel>(page, "Label", 5).Select(label => label.gameObject).ToArray();
			page.Pivots = Placeholders<Transform>(page, "Pivot", 4);
			LobbyWidget = Create<IroncladWar_LobbyWidget>(prefab);
		}

		public void InstantiateDeckEditWidget()
		{
			// The prefab's grid of four cards a line, its filter toggles (all on, "owned" view), its
			// suit bars, faction icons, guide frames and the save button's frame on the bottom bar;
			// a card counter has four eyelets, the instruction card a guide frame.
			IW_CardQuantityWidget counter = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_CardQuantity).GetComponent<IW_CardQuantityWidget>();
			counter._eyelets = Placeholders<UISprite>(counter, "Eyelet", 4);
			IroncladWar_InstructionCard instruction = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_InstructionCard).GetComponent<IroncladWar_InstructionCard>();
			instruction.FramePivots = Placeholders<Transform>(instruction, "FramePivot", 1);
			GameObject prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.DeckEditWidget).gameObject;
			IroncladWar_DeckEditWidget editor = prefab.GetComponent<IroncladWar_DeckEditWidget>();
			PrefabValue<UIGrid>(editor, "_grid").maxPerLine = 4;
			foreach (string field in new[] { "_selectAllSuitToggle", "_selectAllFactionToggle", "_selectAllQualityAndTypeToggle" })
				PrefabValue<UIToggle>(editor, field).value = true;
			foreach (var (field, count) in new[] { ("_suitToggles", 4), ("_factionToggles", 6), ("_qualityAndTypeToggles", 3), ("_viewFilterToggles", 2) })
			{
				UIToggle[] toggles = Placeholders<UIToggle>(editor, field.Substring(1), count);
				foreach (UIToggle toggle in toggles) toggle.value = true;
				SetPrefabValue(editor, field, toggles);
			}
			UIToggle[] views = PrefabValue<UIToggle[]>(editor, "_viewFilterToggles");
			views[0].group = views[1].group = 1;
			views[1].value = false;
			SetPrefabValue(editor, "_bars", Placeholders<UISprite>(editor, "Bar", 4));
			SetPrefabValue(editor, "_percents", Placeholders<UILabel>(editor, "Percent", 4));
			SetPrefabValue(editor, "_factionSprites", Placeholders<UISprite>(editor, "FactionSprite", 6));
			editor.FramePivots = Placeholders<UISprite>(editor, "FramePivot", 2).Select(sprite => sprite.transform).ToArray();
			PrefabValue<GameObject>(editor, "_saveDeckButton").transform.SetParent(Placeholders<Transform>(PrefabValue<Transform>(editor, "_bottomTrans"), "SaveButtonFrame", 1)[0], false);
			DeckEditWidget = Create<IroncladWar_DeckEditWidget>(prefab);
			DeckEditWidget.Setup();
		}

		public void InstantiateDeckListWidget()
		{
			// The prefab's guide frame, the create button in its frame on the left paper, and a deck
			// tile's guide frame.
			GameObject prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.DeckListWidget).gameObject;
			IroncladWar_DeckListWidget list = prefab.GetComponent<IroncladWar_DeckListWidget>();
			list.FramePivots = Placeholders<UISprite>(list, "FramePivot", 1).Select(sprite => sprite.transform).ToArray();
			Placeholders<Transform>(list.FramePivots[0], "Frame", 1);
			PrefabValue<GameObject>(list, "_createButton").transform.SetParent(Placeholders<Transform>(PrefabValue<Transform>(list, "_leftPaper"), "CreateButtonFrame", 1)[0], false);
			IroncladWar_DeckBehaviour tile = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Deck).GetComponent<IroncladWar_DeckBehaviour>();
			tile.FramePivots = Placeholders<Transform>(tile, "FramePivot", 1);
			// The reason a deck is invalid shows with its invalid message.
			tile.Message.transform.SetParent(tile.DeckInvalidMessage.transform, false);
			Placeholders<Transform>(tile.FramePivots[0], "Frame", 1);
			DeckListWidget = Create<IroncladWar_DeckListWidget>(prefab);
			DeckListWidget.Setup();
		}

		public void InstantiateRechargeWidget()
		{
			Transform prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.RechargeWidget);
			RechargeWidget recharge = prefab.GetComponent<RechargeWidget>();
			// A package a button, in the order of its codes: price, coins.
			int[,] packages = { { 20, 5000 }, { 12, 2400 }, { 6, 900 }, { 2, 300 } };
			ChargeItem[] items = Placeholders<ChargeItem>(prefab.Find("window"), "Package", 4);
			for (int i = 0; i < items.Length; i++)
			{
				items[i]._price = packages[i, 0];
				items[i]._coin = packages[i, 1];
			}
			SetPrefabValue(recharge, "rechargeButtons", items.Select(item => item.transform.Find("Buy").gameObject).ToArray());
			RechargeWidget = Create<RechargeWidget>(prefab.gameObject);
			RechargeWidget.gameObject.SetActive(false);
		}

		public void InstantiateChampionCardIntroduce()
		{
			ChampionCardIntroduce = Create<ChampionCardIntroduce>(IroncladWar_GlobalConfig.ResourceKey.ChampionCardIntroduce);
			ChampionCardIntroduce.gameObject.SetActive(false);
		}

		public void InstantiateBattlefieldWidget()
		{
			BattlefieldWidget = Create<BattlefieldWidget>(IroncladWar_GlobalConfig.ResourceKey.BattlefieldWidget);
			// The grid's corners, in screen points, match IW_GameConstants.GridBounds so that a
			// touch maps to its square.
			Impeller.Rectangle bounds = IW_GameConstants.GridBounds;
			BattlefieldWidget.gridBottomLeft.position = new Vector3(bounds.Left, bounds.Top, 0f);
			BattlefieldWidget.gridTopRight.position = new Vector3(bounds.Right, bounds.Bottom, 0f);
			// The battle message's text and fade are on it, hidden with it when the fade ends.
			BattlefieldWidget.battleMessageLabel.transform.SetParent(BattlefieldWidget.battleMessage.transform, false);
			BattlefieldWidget.battleMessageTwnAlpha.transform.SetParent(BattlefieldWidget.battleMessage.transform, false);
			BattlefieldWidget.Setup();
		}

		public void InstantiateCardDetailWidget()
		{
			CardDetailWidget = Create<IroncladWar_DeckEditorPopup>(IroncladWar_GlobalConfig.ResourceKey.CardDetailWidget);
			CardDetailWidget.Setup();
		}

		public void InstantiateGMPanel()
		{
			Create<Transform>("GMPanel");
		}

		public void InstantiateStoreWidget()
		{
			Transform prefab = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.StoreWidget);
			IroncladWar_StoreWidget store = prefab.GetComponent<IroncladWar_StoreWidget>();
			// Two tabs (draw cards, complete cards) with their pages; on the first page a pack a buy
			// button, its price on its label, with a "Disable" cover; the unlock page's card pivots.
			Transform storePage = prefab.Find("_store");
			storePage.gameObject.SetActive(false);
			Transform[] pages = Placeholders<Transform>(storePage, "Page", 2);
			SetPrefabValue(store, "_rightPages", pages.Select(page => page.gameObject).ToArray());
			SetPrefabValue(store, "_functionButtons", Placeholders<Transform>(storePage, "Tab", 2).Select(tab => tab.Find("TabButton").gameObject).ToArray());
			prefab.Find("_grid").SetParent(pages[1], false);
			string[] buttons = { "_buttonBuy1", "_buttonBuy2", "_buttonBuy4", "_buttonBuy8", "_buttonBuySpecial1" };
			int[] prices = { 120, 240, 480, 960, IW_CardQuantityWidget.rmb[2] };
			for (int i = 0; i < buttons.Length; i++)
			{
				Transform pack = Placeholders<Transform>(pages[0], "Pack", 1)[0];
				pack.name = "Pack" + buttons[i].Substring(10);
				pack.Find("Disable");
				Transform button = prefab.Find(buttons[i]);
				button.SetParent(pack.Find("Buy"), false);
				button.GetComponent<UILabel>().text = prices[i].ToString();
			}
			Transform unlockPage = prefab.Find("_unlockPage");
			unlockPage.gameObject.SetActive(false);
			prefab.Find("_makeSureCompleteCard").gameObject.SetActive(false);
			prefab.Find("_table").SetParent(unlockPage, false);
			prefab.Find("_tapToContinue").SetParent(unlockPage, false);
			SetPrefabValue(store, "_pivots", Placeholders<Transform>(prefab.Find("_unlockPage/_table"), "Pivot", 8));
			Transform window = prefab.Find("_makeSureCompleteCardWindow");
			window.SetParent(prefab.Find("_makeSureCompleteCard"), false);
			foreach (string part in new[] { "_plusButton", "_minusButton", "_max", "_counterLabel", "_counterLabel2", "_costLabel", "_cardName", "_cancelButton", "_sureButton" })
			{
				prefab.Find(part).SetParent(window, false);
			}
			// The complete list's card counter: four eyelets.
			IW_CardQuantityWidget cardToComplete = GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_CardToComplete).GetComponent<IW_CardQuantityWidget>();
			cardToComplete._eyelets = Placeholders<UISprite>(cardToComplete, "Eyelet", 4);
			StoreWidget = Create<IroncladWar_StoreWidget>(prefab.gameObject);
			StoreWidget.Setup();
		}

		public void InstantiateGiftWidget()
		{
			GiftWidget = Create<GiftWidget>(GiftWidgetPrefab("GiftWidget"));
			GiftWidget.gameObject.SetActive(false);
		}

		public void InstantiateNewGamerGiftWidget()
		{
			NewGamerGiftWidget = Create<GiftWidget>(GiftWidgetPrefab("NewGamerGiftWidget"));
			NewGamerGiftWidget.gameObject.SetActive(false);
		}

		/// <summary>A gift window's two layouts: one card with the coins, or two cards; each shows its cards, counts and coins.</summary>
		private static GameObject GiftWidgetPrefab(string name)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/" + name);
			GiftWidget gift = prefab.GetComponent<GiftWidget>();
			Transform one = prefab.transform.Find("cardCoin1"), two = prefab.transform.Find("cardCoin2");
			SetPrefabValue(gift, "cardPivot", new[] { one.Find("CardPivot"), two.Find("CardPivot") });
			SetPrefabValue(gift, "cardCount", new[] { one.Find("CardCount").GetComponent<UILabel>(), two.Find("CardCount").GetComponent<UILabel>() });
			SetPrefabValue(gift, "coinCount", new[] { one.Find("Coin/CoinCount").GetComponent<UILabel>(), two.Find("CoinCount").GetComponent<UILabel>() });
			prefab.transform.Find("cardPivot2").SetParent(two, false);
			prefab.transform.Find("cardCount2").SetParent(two, false);
			return prefab;
		}
	}
}
