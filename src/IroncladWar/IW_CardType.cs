using Impeller;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Sprite = UnityEngine.Sprite;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{

	// An *immutable* card type, which can have ephemeral persistent instances created from it.
	public sealed partial class IW_CardType : IW_IArchetype
	{
		public string Name;					// the display name, usually printed at the top of a card
		public QualityAndType qualityAndType;
		public CardSuit Suit;						// the suit of the card, e.g. action, unit, or part
		public CardFaction Faction;					// which faction this card belongs to and draws inspiration from
		public bool DrawBackgroundArtInsteadOfPart;	// modify the card layout to display the Part as the background art instead of what you'd normally put there
		public IroncladWar_GlobalConfig.ResourceKey AlternateIdleFrameKey;	// specify an alternate idle frame to use instead of the animation
		public bool MakeDescriptionBold;			// whether or not to make the 'Description' bold
		public bool HideAttackOnCard;				// whether to display the attack range on the card or not
		public bool HideMechanicsOnCard;			// whether or not to offer a description of the mechanics in the bottom text of the card
		public bool ShowSingleCardCounter;			// whether to show a single card counter for card draws, or the general card counter

		public bool DrawACardAfterPlaying;
		// the enumerator function generates possible targets of the card's action when the card is played/deployed or a preview is requested
		// a given card can have multiple targeting patterns, e.g. one card that gives -1 move speed to all tiles in a row, and another that affects one enemy unit
		// even if a card doesn't actually take user input in specifying targets, it must supply an enumerator that provides something sensible for the game to consider the card playable
		public TargetEnumerationDelegate[] TargetEnumerators;

		// PlaySmart accepts a minimum threshold at which the enumerator creates valid options, however this can cause bots to ALWAYS favor creating a piece over doing something else when deploying is prioritized and bots meet the minimum threshold for creating pieces
		public float ChanceToPerformActionInsteadOfDeploying;

		public Maybe<int> Cost = Maybe.Nothing;           // the amount of coal this card costs to play; for action cards, this is the amount of coal it burns; for units, it is the deploy cost
		public string BackgroundArt = IW_GameConstants._emptySpriteName;   // prefab to display as the background image (usually attached to a NumberSprite stack, but the name is the same as 'Art')
		public Maybe<Impeller.Sprite> AlternateIdleFrame = Maybe.Nothing;	// the art displayed on a full-size card, or when this card is being displayed on the game board
		public Maybe<Transform> AlternateIdleFramePrefab = Maybe.Nothing;	// the prefab displayed on a full-size card, or when this card is being displayed on the game board
		public string FlavorText = string.Empty;			// text presented in italics at the bottom of the card; usually a quote from a person of historical importance, or a witty remark or summarry of the card
		public string FlavorAttribution = string.Empty;	// attribution to be printed in italics under and to the right of the FlavorText
		public string DescriptionText = string.Empty;		// further mechanics description text provided by the level designer for 'mechanically complex' units

		public string DescriptionProperty = string.Empty;	// a custom string added to description text
		// the visual art to display on this card's background (by faction)
		public Maybe<FactionArtSet> FactionArtOverride = Maybe.Nothing;			// nonempty to override the art shown on the card
		// a trap (flag, battle barracks, canister, etc) referenced by an action card, which should be shown on the extended details popup
		// (cannot show this trap on a regular card, which probably has other text that's more useful in that space)
		public Maybe<IW_TrapType> ReferencedTrap = Maybe.Nothing;
		// all units have an upgrade path, triggered based on some achievement type. if a type has nothing, it cannot be upgraded to a new card type
		// (e.g. units with only one card type in its 'upgrade chain')
		public Maybe<UpgradeStats> Upgrade = Maybe.Nothing;
		// stats only defined if the card suit is Marcher or Part (equipment)
		public MarcherStats Marcher = new MarcherStats();
		public EquipmentStats Equipment = new EquipmentStats();
		// contains the logic to run when this card is played to the game board
		public BattlefieldActionDelegate PerformAction = new BattlefieldActionDelegate((battlefield, player, targets) => true);

		// marcher-only stats
		public ISoundHandle FidgetSound = SoundHandle.Empty;   // played occasionally when a unit is in idle (e.g. "whistle", "attention!", or "blimey")
		public Maybe<IW_CardType> ChainedCard = Maybe.Nothing;
		public IW_SmartPlayer.Rule Rule = new IW_SmartPlayer.Rule(AlwaysPlayRule);

		public IW_ContentID ContentID { get; set; }

		public bool HasCustomWalkSound
		{
			get
			{
				return Marcher.WalkSounds.HasValue;
			}
		}

		/// <summary>
		/// Shortcut for the common case: left team, upgrade bar shown, not a chain card, story
		/// sprite not swapped. Does nothing when no widget is supplied.
		/// </summary>
		public void GetScene(CardSize size, IroncladWar_CardWidget cardWidget = null)
		{
			if (cardWidget == null)
				return;

			GetScene(size, TeamChoice.LeftTeam, true, false, false, cardWidget);
		}

		/// <summary>
		/// Mini and Full views render into the supplied card widget, while Extended fills the
		/// shared detail popup and ignores the widget. Any other size draws nothing. The right team
		/// gets the alternate (mirrored) layout.
		/// </summary>
		public void GetScene(CardSize size, TeamChoice team, bool showUpgradeBar, bool isChainCard, bool swappedStorySprite, IroncladWar_CardWidget cardWidget)
		{
			if (cardWidget == null)
				return;

			switch (size)
			{
				case CardSize.Mini:
				case CardSize.Full:	BuildCardScene(team == TeamChoice.RightTeam, swappedStorySprite, showUpgradeBar, isChainCard, cardWidget, size); break;
				case CardSize.Extended:	BuildExtendedInfoScene(); break;
			}
		}

		/// <summary>
		/// Picks the prefab for this card's art. Units try the swapped story sprite first, then the
		/// alternate art, then the default animation. Parts try the alternate, then the default.
		/// Each fallback happens only when the earlier lookup returns null. Action cards and other
		/// suits return null.
		/// </summary>
		public Transform GetAnimationType(bool buildAlternate, bool swappedStorySprite)
		{
			IroncladWar_GlobalConfig.ResourcePath resourcePath = IW_Creator.Instance().GlobalConfig.GetResourcePath(Suit);
			Transform animationPrefab = null;
			switch (Suit)
			{
				case CardSuit.Infantry:
				case CardSuit.Ironclad:
				if (swappedStorySprite)
				{
					animationPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Marcher.AnimationSwappedStorySprite);
					if (animationPrefab != null)
						return animationPrefab;
				}
				if (buildAlternate)
				{
					animationPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Marcher.AnimationAlternate);
					if (animationPrefab != null)
						return animationPrefab;
				}

				animationPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Marcher.Animation);
				break;
				case CardSuit.Part:
				if (buildAlternate)
				{
					animationPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Equipment.AnimationAlternate);
					if (animationPrefab != null)
						return animationPrefab;
				}

				animationPrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Equipment.Animation);
				break;
			}

			return animationPrefab;
		}

		/// <summary>
		/// Only Ironclad and Infantry cards produce an animation. Every other suit returns Nothing.
		/// </summary>
		public Maybe<HotspotGlueAnimation> CreateAnimation(bool buildAlternate, bool swappedStorySprite)
		{
			if (Suit == CardSuit.Ironclad)
			{
				var phases = default(IAnimatableType<Impeller.Sprite>);
				var series = new HotspotGlueAnimation(phases.Create());
				return series;
			}
			if (Suit == CardSuit.Infantry)
			{
				var phases = default(IAnimatableType<Impeller.Sprite>);
				var series = new HotspotGlueAnimation(phases.Create());
				return series;
			}
			return Maybe.Nothing;
		}


		/// <summary>
		/// Points an NGUI UITexture at the packed atlas texture and sets uvRect to the sprite's
		/// sub-rectangle. For example, a 64x32 sprite at (128,0) in a 512x256 atlas gives uv (0.25,
		/// 0, 0.125, 0.125). The widget is resized to the sprite's pixel size, and that pixel rect
		/// is returned.
		/// </summary>
		public static Rect SetUITexture(Transform trans, Sprite sprite)
		{
			UITexture uiTexture	= trans.GetComponent<UITexture>();
			Rect spriteRect	= sprite.textureRect;
			Texture2D texture	= sprite.texture;

			// optimization: hijacking the unity sprite packing results to get the correct sub-rect region
			uiTexture.mainTexture = texture;
			float x		= texture.width;
			float y		= texture.height;

			float u			= spriteRect.x / x;
			float v			= spriteRect.y / y;
			float width		= spriteRect.width / x;
			float height	= spriteRect.height / y;
			uiTexture.uvRect	= new Rect(u, v, width, height);

			UIWidget widget	= uiTexture.GetComponent<UIWidget>();
			widget.width	= (int)spriteRect.width;
			widget.height	= (int)spriteRect.height;

			return spriteRect;
		}

		public static readonly Impeller.PushpinHandle UpgradeIconPushpin = new PushpinHandle();

		/// <summary>
		/// Builds a pooled idle-frame hierarchy: the body art, optional primary and secondary part
		/// art for Ironclads, and a shadow. useNGUI selects UITexture children, otherwise
		/// SpriteRenderer children. When no primary art is found, the caller gets an empty root
		/// back. The root is spawned from the persist pool, so the caller owns its despawn.
		/// </summary>
		public Transform GetIdleFrame(bool buildAlternate, bool swappedStorySprite, Maybe<IW_CardType> primaryEquipment, Maybe<IW_CardType> secondaryEquipment, float scale, bool useNGUI = false)
		{
			Transform idleRoot	= null;
			Sprite primaryArt	= null;
			Sprite equipArt		= null;
			Sprite secondaryArt	= null;
			SpriteRenderer shadow = null;

			var resourcePath = IW_Creator.Instance().GlobalConfig.GetResourcePath(Suit);
			// An explicit AlternateIdleFrameKey prefab wins over the suit's animation prefab.
			var idleFramePrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, AlternateIdleFrameKey);
			if (idleFramePrefab != null)
			{
				primaryArt = idleFramePrefab.GetComponent<SpriteRenderer>().sprite;
			}
			else
			{
				Transform animationPrefab = GetAnimationType(buildAlternate, swappedStorySprite);

				if (animationPrefab != null)
				{
					SpriteRenderer sprRenderer = animationPrefab.GetComponent<SpriteRenderer>();
					// Some animation prefabs keep their renderer on a child named "Light" rather
					// than on the root.
					if (sprRenderer == null)
						sprRenderer = animationPrefab.Find("Light").GetComponent<SpriteRenderer>();
					var color = sprRenderer.color;
					// Forces full opacity on the prefab's renderer so the copied art is never
					// drawn faded.
					color.a = 1;
					sprRenderer.color = color;

					if(sprRenderer != null)
					{					
						primaryArt = sprRenderer.sprite;
					}
				}
			}

			// Only Ironclads show fitted parts. The secondary slot falls back to the unit's
			// default Head art when no secondary part is given.
			if (Suit == CardSuit.Ironclad)
			{
				if (primaryEquipment.HasValue)
				{
					Transform equipPrefab = primaryEquipment.Value.GetAnimationType(buildAlternate, swappedStorySprite);
					if (equipPrefab != null)
					{
						SpriteRenderer sprRenderer = equipPrefab.GetComponent<SpriteRenderer>();
						if (sprRenderer != null)
						{
							equipArt = sprRenderer.sprite;
						}
						Transform shadowTransform = equipPrefab.Find("Shadow");
						if (shadowTransform != null)
						{
							shadow = shadowTransform.GetComponent<SpriteRenderer>();
						}
					}
				}

				if (secondaryEquipment.HasValue)
				{
					Transform alternateArt = secondaryEquipment.Value.GetAnimationType(buildAlternate, swappedStorySprite);
					if (alternateArt != null)
						secondaryArt = alternateArt.GetComponent<SpriteRenderer>().sprite;
				}
				else
				{
					Transform alternateArt = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Part, Marcher.Head);
					if (alternateArt != null)
						secondaryArt = alternateArt.GetComponent<SpriteRenderer>().sprite;
				}
			}

			// The marcher component always comes from the default Animation key, even when
			// alternate or swapped art supplied the body sprite.
			IroncladWar_Marcher marcher = null;
			var idlePrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(resourcePath, Marcher.Animation);
			if (idlePrefab != null)
			{
				marcher = idlePrefab.GetComponent<IroncladWar_Marcher>();
			}

			if (useNGUI)
			{
				var emptyUITexturePrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_NGUITexture);
				idleRoot = Utility.Spawn(IW_GameConstants._uiPersistPoolName, emptyUITexturePrefab);
				// Pooled roots may still carry children from an earlier use, so these are cleared
				// before rebuilding.
				Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, idleRoot);

				if (primaryArt == null)
				{
					return idleRoot;
				}

				var sprRect = SetUITexture(idleRoot, primaryArt);
				Vector2 pivot = primaryArt.pivot;
				// Distance from the sprite's pivot to its horizontal centre, in pixels. For
				// example, a 100 px wide sprite with pivot x = 60 gives 10. Unit roots are shifted
				// by the negative of this value so the art stays centred. Parts are left
				// unshifted.
				float xOffset = pivot.x - sprRect.width / 2;

				if (Suit != CardSuit.Part)
				{					

					Vector3 pos = idleRoot.localPosition;
					pos.x = -xOffset;
					idleRoot.localPosition = pos;
				}

				if (marcher != null)
				{

					// The offset is divided by scale because the caller scales idleRoot
					// afterwards, so children have to be placed in unscaled space.
					marcher.CreateIdleFrame(useNGUI, false, idleRoot, equipArt, xOffset / scale);
					marcher.CreateIdleFrame(useNGUI, true, idleRoot, secondaryArt, xOffset / scale);

					var marcherShadow = marcher.ShadowSpriteRenderer;
					// The marcher's own shadow is added only when the primary part supplied none.
					if (shadow == null && marcherShadow != null)
					{
						var emptyUITexturePrefab2 = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_NGUITexture);
						var spawned = Utility.Spawn(IW_GameConstants._uiPersistPoolName, emptyUITexturePrefab2, idleRoot);
						spawned.name = "Shadow";
						var shadowSpriteRect = SetUITexture(spawned, marcherShadow.sprite);
						var widget = spawned.GetComponent<UITexture>();
						widget.color = marcherShadow.color;
						spawned.localPosition = new Vector3(xOffset / scale + marcherShadow.transform.localPosition.x, 0, 0);
					}
				}
			}
			else
			{
				var emptyUITexturePrefab2 = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
				idleRoot = Utility.Spawn(IW_GameConstants._uiPersistPoolName, emptyUITexturePrefab2);
				Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, idleRoot);

				if (primaryArt == null)
				{
					return idleRoot;
				}
				var spRenderer = idleRoot.GetComponent<SpriteRenderer>();
				var color = spRenderer.color;
				color.a = 1;
				spRenderer.color = color;
				spRenderer.sprite = primaryArt;

				if (marcher != null)
				{
					marcher.CreateIdleFrame(useNGUI, false, idleRoot, equipArt, 0);
					marcher.CreateIdleFrame(useNGUI, true, idleRoot, secondaryArt, 0);

					var marcherShadow = marcher.ShadowSpriteRenderer;
					if (shadow == null && marcherShadow != null)
					{
						var spawned = Utility.Spawn(IW_GameConstants._uiPersistPoolName, emptyUITexturePrefab2, idleRoot);
						spawned.name = "Shadow";
						shadow = spawned.GetComponent<SpriteRenderer>();

						shadow.sprite = marcherShadow.sprite;
						shadow.color = marcherShadow.color;
						spawned.localPosition = new Vector3(marcherShadow.transform.localPosition.x, spawned.localPosition.y, spawned.localPosition.z);
					}
				}
			}

			return idleRoot;
		}

		/// <summary>
		/// Returns the localized unlock hint with the required count inserted. A count below 1 is
		/// shown as 1. Event types not listed here give an empty string.
		/// </summary>
		private string GetUpgradeText()
		{
			if (!Upgrade.HasValue)
				return string.Empty;

			string text = string.Empty;
			switch (Upgrade.Value.UpgradeEvent)
			{
			case AchievementEventType.UnitDeployed: text = L.@_("Deploy this unit to the battlefield {0} times to unlock a new card!"); break;
			case AchievementEventType.UnitCapturesFlag: text = L.@_("Capture a Flag {0} times with this unit to unlock a new card!"); break;
			// Parts that buff friends count their attacks on friendly units, so the wording
			// changes to match.
			case AchievementEventType.UnitAttacksOtherUnit:	text = (!Equipment.AttacksFriendsNotEnemies) ? L.@_("Attack {0} enemy units with this part to unlock a new card!") : L.@_("Buff {0} friendly units with this part to unlock a new card!"); break;
			case AchievementEventType.UnitKillsOtherUnitWithTrample: text = L.@_("Trample {0} enemy infantry units with this unit to unlock a new card!"); break;
			case AchievementEventType.UnitScoresVictoryPointsByWalkingOff: text = L.@_("March this unit off your opponent's side of the board {0} times to unlock a new card!"); break;
			case AchievementEventType.UnitKilled:					text = L.@_("Have this unit die in battle {0} times to unlock a new card!"); break;
			case AchievementEventType.UnitReloads:					text = L.@_("Have this unit reload {0} times to unlock a new card!"); break;
			default: break;
			}
			int requiredPoints = Math.Max(1, Upgrade.Value.RequiredPoints);
			return String.Format(text, requiredPoints);
		}

		//* Upgrade Bar Scene methods
		private string BuildUpgradeBarScene(CardSize size)
		{
			return null;
		}

		/// <summary>
		/// Builds the extended info scene.
		/// </summary>
		public void BuildExtendedInfoScene()
		{
			IroncladWar_DeckEditorPopup widget = IW_Creator.Instance().CardDetailWidget;
			widget.ResetUI();

			if (Faction != CardFaction.None)
			{
				widget._factionParent.SetActive(true);
				widget._factionTitle.text = "[b]国家：[/b]";
				widget._factionName.text = GetFactionName(Faction);
				widget._factionIcon.spriteName = GetFactionSpriteName(Faction);
				widget._factionTable.Reposition();
			}
			else
				widget._factionParent.SetActive(false);

			if (DescriptionText != string.Empty)
			{
				widget._description.gameObject.SetActive(true);
				string main = DescriptionProperty == string.Empty ? string.Empty : "[b]" + DescriptionProperty + "：[/b]";
				widget._description.text = main + DescriptionText;
			}

			string propertyText = string.Empty;
			foreach (Tuple<string, string> property in GetProperty(true))
			{
				propertyText = propertyText + "[b]" + property.Item1.ToUpper(CultureInfo.CurrentCulture) + "：[/b]";
				propertyText = propertyText + property.Item2 + "\n\n";
			}
			if (propertyText != string.Empty)
			{
				widget._description1.gameObject.SetActive(true);
				// Removes the trailing "\n\n" left by the last property so that no blank gap
				// trails the text.
				propertyText = propertyText.Remove(propertyText.Length - 2);
				widget._description1.text = propertyText;
			}

			if (ReferencedTrap.HasValue)
			{
				widget._referencedTrapDescription.gameObject.SetActive(true);
				string trapText = "[b]REFERENCED TRAP：" + ReferencedTrap.Value.Name.ToUpper(CultureInfo.CurrentCulture) + "[/b]";
				trapText = trapText + ReferencedTrap.Value.Description;
				widget._referencedTrapDescription.text = trapText;
			}
			if (FlavorText != string.Empty)
			{
				widget._flavorText.gameObject.SetActive(true);
				widget._flavorText.text = "\n[i]" + FlavorText + "[/i]";
				if (FlavorAttribution != string.Empty)
				{
					widget._flavorAttribute.gameObject.SetActive(true);
					widget._flavorAttribute.text = "[i]——" + FlavorAttribution + "[/i]";
				}

			}

			Transform table = widget._table;
			// The table is repositioned last, after every section's visibility has been set, so
			// its layout reflects the final content.
			table.GetComponent<UITable>().Reposition();
		}

		/// <summary>
		/// Alternate art applies only to factions that have an AlternateFactionArt entry. Every
		/// other faction falls back to its normal art. FactionArt covers every faction used here,
		/// so the indexer lookup can't miss.
		/// </summary>
		public FactionArtSet GetFactionArtSet(bool buildAlternate)
		{
			if (!buildAlternate)
				return FactionArt[Faction];

			return AlternateFactionArt.Get(Faction).Or(FactionArt[Faction]);
		}

		/// <summary>
		/// Fills the suit-specific detail panel on a card widget. Mini cards stop after the text
		/// and bottom-area setup. Only Full cards get the unit art, backdrop, flag, cost and chain
		/// button.
		/// </summary>
		private void BuildCardScene(bool buildAlternate, bool swappedStorySprite, bool showUpgradeBar, bool isChainCard, IroncladWar_CardWidget cardWidget, CardSize cardSize)
		{
			FactionArtSet factionArtSet = GetFactionArtSet(buildAlternate);
			// A per-card FactionArtOverride beats faction art, and a boss-layout Ironclad replaces
			// both further down.
			FactionArtSet forceOverride = FactionArtOverride.Or(factionArtSet);

			IroncladWar_CardDetail cardDetail = null;
			switch (Suit)
			{
				case CardSuit.Action:
				cardDetail = cardWidget._tactic;
				cardDetail.cardSuit.text = "战术";
				break;
				case CardSuit.Infantry:
				cardDetail = cardWidget._infantry;
				if (cardDetail.cardSuit)
				{
					cardDetail.cardSuit.text = "士兵";
				}
				cardDetail.healthValue.text = Marcher.Health.ToString();
				if (HideAttackOnCard)
				{
					if (cardSize == CardSize.Full)
					{
						cardDetail.box.spriteName = "Cards_Full_Bottom_InfantryNoAttack";
					}
					else if (cardSize == CardSize.Mini)
					{
						cardDetail.box.spriteName = "Cards_Mini_Bottom_Part1";
						// With attack hidden, the health box is moved to x = -15 on mini cards.
						// With attack shown it sits at x = -50, beside the damage box.
						Vector3 position1 = cardDetail.healthValue.transform.parent.localPosition;
						position1.x = -15;
						cardDetail.healthValue.transform.parent.localPosition = position1;
					}

					cardDetail.damage.gameObject.SetActive(false);
					if (cardSize == CardSize.Full)
					{
						cardDetail.range.gameObject.SetActive(false);
					}
				}
				else
				{
					if (cardSize == CardSize.Full)
					{
						cardDetail.box.spriteName = "Cards_Full_Bottom_Infantry";
					}
					else if (cardSize == CardSize.Mini)
					{
						cardDetail.box.spriteName = "Cards_Full_Bottom_Chassis";
						Vector3 position1 = cardDetail.healthValue.transform.parent.localPosition;
						position1.x = -50;
						cardDetail.healthValue.transform.parent.localPosition = position1;
					}

					cardDetail.damage.gameObject.SetActive(true);
					// A negative Damage value means healing. The label switches and the magnitude
					// is shown, so -2 displays as heal 2.
					cardDetail.damage.text = Equipment.Damage >= 0 ? "伤害" : "治疗";
					cardDetail.damageValue.text = Math.Abs(Equipment.Damage).ToString();
					if (cardSize == CardSize.Full)
					{
						cardDetail.range.gameObject.SetActive(true);
						Equipment.Range.CreateAttackRange(cardDetail.rangePivot);
					}
				}
				break;
				case CardSuit.Ironclad:
				if (Marcher.UseBossLayout)
					forceOverride = DmitryBossFactionArt;
				cardDetail = cardWidget._chassis;
				if (cardDetail.cardSuit)
				{
					cardDetail.cardSuit.text = "机甲";
				}
				cardDetail.healthValue.text = Marcher.Health.ToString();
				cardDetail.victoryValue.text = Marcher.Victory.ToString();


				break;

				case CardSuit.Part:
				cardDetail = cardWidget._part;
				if (cardDetail.cardSuit)
				{
					cardDetail.cardSuit.text = "装备";
				}
				// Secondary parts never show the attack box, whatever HideAttackOnCard says.
				if (Equipment.Slot == EquipmentSlot.Secondary)
				{
					if (cardDetail.box)
					{
						cardDetail.box.gameObject.SetActive(false);
					}
				}
				else if (HideAttackOnCard)
				{
					cardDetail.box.gameObject.SetActive(false);
				}
				else
				{
					cardDetail.box.gameObject.SetActive(true);
					if (cardSize == CardSize.Full)
					{
						Equipment.Range.CreateAttackRange(cardDetail.rangePivot);
					}

					if (Equipment.Damage == 0)
					{
						cardDetail.box.spriteName = "Cards_Full_Bottom_PartNoDamage";
						cardDetail.damage.gameObject.SetActive(false);
					}
					else
					{
						if (cardSize == CardSize.Full)
						{
							cardDetail.box.spriteName = "Cards_Full_Bottom_Part";
						}
						else if (cardSize == CardSize.Mini)
						{
							cardDetail.box.spriteName = "Cards_Mini_Bottom_Part1";
						}
						cardDetail.damage.gameObject.SetActive(true);
						cardDetail.damage.text = Equipment.Damage >= 0 ? "伤害" : "治疗";
						cardDetail.damageValue.text = Math.Abs(Equipment.Damage).ToString();
					}
				}
				break;
			}

			Color qualityColor = IW_Creator.Instance().GlobalConfig.OrdinaryCardColor;
			// cardQuality, property and table are optional on some card layouts, so each is
			// checked before use. cardSuit is checked too for every suit except Action.
			if (cardDetail.cardQuality)
			{
				cardDetail.cardQuality.text = string.Empty;
			}

			switch (this.qualityAndType)
			{
			case QualityAndType.Classical:
				qualityColor = IW_Creator.Instance().GlobalConfig.ClassicalCardColor;
				if (cardDetail.cardQuality)
				{
					cardDetail.cardQuality.text = "经典";
				}
				break;
			case QualityAndType.Champion:
				qualityColor = IW_Creator.Instance().GlobalConfig.ChampionCardColor;
				if (cardDetail.cardQuality)
				{
					cardDetail.cardQuality.text = "冠军";
				}
				break;
			}

			if (cardDetail.cardQuality)
			{
				cardDetail.cardQuality.color = qualityColor;
			}

			cardDetail.gameObject.SetActive(true);
			cardDetail.name.text	= Name;
			cardDetail.description.gameObject.SetActive(false);
			if (cardDetail.property)
			{
				cardDetail.property.text = string.Empty;
			}

			var properties = GetProperty(false);
			for (int i = 0; i < properties.Count; i++)
			{
				string separator = "，";
				if (i == (properties.Count - 1))
				{
					separator = string.Empty;
				}
				if (cardDetail.property)
				{
					cardDetail.property.text = cardDetail.property.text + properties[i].Item1 + separator;
				}
			}

			if (cardDetail.property && DescriptionText != string.Empty)
			{
				// The designer description is appended after the property names, with a comma only
				// when properties came before it. Its text is wrapped in NGUI bold markup.
				cardDetail.property.text = cardDetail.property.text + ((properties.Count > 0) ? "，" : string.Empty) + (DescriptionProperty != string.Empty ? (DescriptionProperty + "：") : string.Empty) + "[b0]" + DescriptionText + "[/b]";
			}

			if (cardDetail.property)
			{
				cardDetail.property.gameObject.SetActive((cardDetail.property.text == string.Empty) ? false : true);
			}

			if (cardDetail.table)
			{
				cardDetail.table.Reposition();
			}
			cardDetail.faction.spriteName = forceOverride.BottomArea;
			// Mini cards have no art, flag or cost area, so the build ends here.
			if (cardSize == CardSize.Mini)
			{
				return;
			}
			else
			{
				if ((Suit == CardSuit.Infantry) || (Suit == CardSuit.Ironclad))
				{	
					// Infantry art is drawn at 1.3 times scale, and Ironclads at 1.
					BuildCardImage(cardDetail, buildAlternate, swappedStorySprite, Suit == CardSuit.Infantry ? 1.3f : 1);
					cardDetail.back.spriteName = forceOverride.UnitBackdrop;
				}
				else if (Suit == CardSuit.Part)
				{
					UISprite image1 = cardDetail.image1;
					cardDetail.back.spriteName = forceOverride.PartBackdrop;

					if (!DrawBackgroundArtInsteadOfPart)
					{
						BuildCardImage(cardDetail, buildAlternate, swappedStorySprite, 1.0f);
						image1.gameObject.SetActive(false);
					}
					else
					{
						// Background-art parts replace the built idle frame with a plain sprite,
						// so any old art children are removed first.
						cardDetail.back.transform.DestroyChildTransform();
						image1.gameObject.SetActive(true);
						image1.spriteName = BackgroundArt;
					}
				}
				else
				{
					cardDetail.back.spriteName = BackgroundArt;
				}

				cardWidget._faction.spriteName = forceOverride.Flag;
				// Token cards, which have no Cost, show 0.
				cardWidget._cost.text = Cost.HasValue ? Cost.Value.ToString(): "0";

				cardWidget._chainButton.SetActive(ChainedCard.HasValue);
			}

		}

		/// <summary>
		/// Replaces the art under the card's backdrop with a fresh NGUI idle frame. Widgets are
		/// given increasing depth starting at 3, so the first widget is drawn lowest.
		/// </summary>
		private void BuildCardImage(IroncladWar_CardDetail cardDetail, bool buildAlternate, bool swappedStorySprite, float scale = 1)
		{
			cardDetail.back.transform.DestroyChildTransform();
			Transform idleRoot	= GetIdleFrame(buildAlternate, swappedStorySprite, Maybe.Nothing, Maybe.Nothing, scale, true);
			UIWidget[] widgets = idleRoot.GetComponentsInChildren<UIWidget>(true);
			// reposition the center of the art for 'default' marchers to the bottom of the sprite to make it scale in a sane way

			float height = 0;

			for (int i = 0; i < widgets.Length; ++i)
			{
				UIWidget componentInChildren = widgets[i];
				if (componentInChildren.name != "Shadow")
					componentInChildren.rawPivot = UIWidget.Pivot.Bottom;
				componentInChildren.depth = 3 + i;
				componentInChildren.gameObject.layer = LayerMask.NameToLayer("UI");
			}

			if (widgets.Length > 0)
			{
				height = widgets[0].height;
			}

			// need to know the height of the art so the center of the art can be adjusted
			Vector3 localPosition = idleRoot.localPosition;
			if (idleRoot != null)
			{
				if (cardDetail.back != null)
				{
					idleRoot.parent = cardDetail.back.transform;
				}
				// Lowers the root by half the scaled height of the first widget. For example, a
				// 200 px art at scale 1.3 moves down 130.
				idleRoot.localPosition = new Vector3(localPosition.x, (-height * scale) / 2, 0f);

				Vector3 refScale = Vector3.one;
				// Alternate (right-team) art is mirrored horizontally.
				refScale.x = !buildAlternate ? 1: -1;
				idleRoot.transform.localScale = refScale * scale;
			}
		}


		//* Get methods
		private List<Tuple<string, string>> GetProperty(bool includeObviousMechanic)
		{
			var properties = new List<Tuple<string, string>>();
			// The chained-card entry and the self-chain entry exclude each other: one compares by
			// reference and the other by value equality against this card.
			if (ChainedCard.HasValue && (object)ChainedCard.Value !=  (object)this)
			{
				properties.Add(Tuple.Create(L.@_("关联卡牌"), L.@_("此卡牌有关联卡牌，当我方使用此卡牌后，我方立刻从牌库中获得此卡牌所关联的卡牌。")));
			}

			if (ChainedCard.ValueEquals(this))
			{
				properties.Add(Tuple.Create(L.@_("关联自身"), L.@_("此卡牌关联自身，当我方使用此卡牌后，我方立刻从牌库中获得此卡牌。")));
			}

			switch (Suit)
			{
			case CardSuit.Part:
				// Any slot other than Primary is described as the head slot.
				properties.Add((Equipment.Slot != EquipmentSlot.Primary)
				               	? Tuple.Create(L.@_("装备-头部"), L.@_("只能给机甲装备, 且后面装备的会替换先前的。"))
				               	: Tuple.Create(L.@_("装备-手部"), L.@_("只能给机甲装备, 且后面装备的会替换先前的。")));
				DescEquipment(properties, includeObviousMechanic);
				break;
			case CardSuit.Action:
				break;
			case CardSuit.Ironclad:
				DescSpeed(properties, includeObviousMechanic);
				DescArmor(properties, includeObviousMechanic);
				DescLegendary(properties, includeObviousMechanic);
				if (!Marcher.AllowsEquipment)
				{
					properties.Add(Tuple.Create(L.@_("不可武装"), L.@_("此机甲不能使用装备。")));
				}

				DescGeneratesAP(properties, includeObviousMechanic);
				if (includeObviousMechanic)
				{
					properties.Add(Tuple.Create(L.@_("碾压"), L.@_("机甲可将士兵踩到脚下，进而秒杀此士兵。")));
				}

				if (Marcher.Legendary.HasValue)
				{
					properties.Add(Tuple.Create(L.@_("独一无二"), L.@_("战场上不能同时出现二个或二个以上我方世界征服者机甲。")));
				}
				break;
			case CardSuit.Infantry:
				if (includeObviousMechanic)
				{
					properties.Add(Tuple.Create(L.@_("抢占工事"), L.@_("士兵可以占领战壕与炮台。士兵走过战壕后便可占领此战壕；需要将士兵停在炮台位置，才可获得此炮台的使用权。")));
				}

				DescSpeed(properties, includeObviousMechanic);
				DescArmor(properties, includeObviousMechanic);
				if (Marcher.Untrampleable)
				{
					properties.Add(Tuple.Create(L.@_("抗碾压"), L.@_("机甲无法碾压此单位。")));
				}

				DescLegendary(properties, includeObviousMechanic);
				DescGeneratesAP(properties, includeObviousMechanic);
				DescEquipment(properties, includeObviousMechanic);
				break;
			}

			return properties;
		}

		/// <summary>
		/// An immobile unit is described as stationary and its speed is never shown.
		/// </summary>
		private void DescSpeed(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Marcher.Immobile)
			{
				list.Add(Tuple.Create(L.@_("停滞"), String.Format(L.@_("此单位不可移动，且部分战术卡牌对此单位无效。"))));
			}
			else if (includeObviousMechanic || Marcher.Speed != 1)
			{
				list.Add(Tuple.Create( String.Format(L.@_("速度{0}"), Marcher.Speed), String.Format(L.@_("每回合此单位在移动阶段移动{0}格。"), Marcher.Speed)));
			}
		}

		private void DescArmor(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Marcher.Armored)
			{
				list.Add(Tuple.Create(L.@_("装甲"), L.@_("格挡所有1伤害的攻击，但无法格挡超过1伤害的攻击，且会承受全部伤害。")));
			}
		}

		private void DescLegendary(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Marcher.Legendary.HasValue)
			{
				list.Add(Tuple.Create(L.@_("冠军"), L.@_("冠军单位足以决定战争的胜负。")));
			}
		}

		private void DescGeneratesAP(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Marcher.GeneratesAP)
			{
				list.Add(Tuple.Create(L.@_("产能"), L.@_("每回合此单位为我方+1AP。")));
			}
		}

		private void DescHitsAll(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Equipment.HitsAllTargetsInRange)
			{
				list.Add(Tuple.Create(L.@_("群体攻击"), L.@_("攻击范围内的所有敌方单位。")));
			}
		}

		private void DescEquipment(List<Tuple<string, string>> list, bool includeObviousMechanic = true)
		{
			if (Equipment.HitsAllTargetsInRange)
			{
				list.Add(Tuple.Create(L.@_("群体攻击"), L.@_("攻击范围内的所有敌方单位。")));
			}

			if (Equipment.ReloadDuration > 0)
			{
				list.Add(Tuple.Create(String.Format(L.@_("冷却{0}"), Equipment.ReloadDuration), String.Format(L.@_("此单位需要等待{0}回合才可攻击。"), Equipment.ReloadDuration)));
			}

			if (Equipment.LimitedAmmo.HasValue)
			{
				// Ammo 1 gets a fixed string instead of a formatted one.
				if (Equipment.LimitedAmmo.Value != 1)
				{
					list.Add(Tuple.Create(String.Format(L.@_("弹药{0}"), Equipment.LimitedAmmo.Value), String.Format(L.@_("此单位仅可攻击{0}次。"), Equipment.LimitedAmmo.Value)));
				}
				else
				{
					list.Add(Tuple.Create(L.@_("弹药1"), L.@_("此单位仅可攻击1次。")));
				}
			}

			if (Equipment.SplashDamage)
			{
				list.Add(Tuple.Create(L.@_("溅射"), L.@_("对攻击目标相邻格子内的敌方单位造成等量的伤害。")));
			}

			if (Equipment.SpeedModifier < 0)
			{
				list.Add(Tuple.Create(String.Format(L.@_("速度-{0}"), Math.Abs(Equipment.SpeedModifier)), String.Format(L.@_("机甲使用后速度-{0}。"), Math.Abs(Equipment.SpeedModifier))));
			}
			else if (Equipment.SpeedModifier > 0)
			{
				list.Add(Tuple.Create(String.Format(L.@_("速度+{0}"), Equipment.SpeedModifier), String.Format(L.@_("机甲使用后速度+{0}。"), Equipment.SpeedModifier)));
			}

			if (Equipment.VictoryModifier > 0)
			{
				list.Add(Tuple.Create(String.Format(L.@_("胜利+{0}"), Equipment.VictoryModifier), String.Format(L.@_("机甲使用后胜利点+{0}。"), Equipment.VictoryModifier)));
			}

			if (Equipment.DamageModifier > 0)
			{
				list.Add(Tuple.Create(String.Format(L.@_("伤害+{0}"), Equipment.DamageModifier), String.Format(L.@_("机甲使用后伤害或治疗+{0}。"), Equipment.DamageModifier)));
			}

			if (Equipment.AddsArmor)
			{
				list.Add(Tuple.Create(L.@_("装甲"), L.@_("格挡所有1伤害的攻击，但无法格挡超过1伤害的攻击，且会承受全部伤害。")));
			}
		}

		public static string GetFactionSpriteName(CardFaction faction)
		{
			switch (faction)
			{
			case CardFaction.EnglandFrance:
				return "Cards_Factions_England_France";
			case CardFaction.Japan:
				return "Cards_Factions_Japan";
			case CardFaction.SovietUnion:
				return "Cards_Factions_SovietUnion";
			case CardFaction.China:
				return "Cards_Factions_China";
			case CardFaction.Germany:
				return "Cards_Factions_Germany";
			case CardFaction.America:
				return "Cards_Factions_America";
			default:
				return IW_GameConstants._emptySpriteName;
			}
		}

		public static string GetFactionName(CardFaction faction)
		{
			switch (faction)
			{
			case CardFaction.EnglandFrance:
				return L.@_("英法联军");
			case CardFaction.Japan:
				return L.@_("日本");
			case CardFaction.SovietUnion:
				return L.@_("苏联");
			case CardFaction.China:
				return L.@_("中国");
			case CardFaction.Germany:
				return L.@_("德国");
			case CardFaction.America:
				return L.@_("美国");
			default:
				return String.Empty;
			}
		}

		/// <summary>
		/// Lazily walks the upgrade chain, yielding each upgraded card but not this one. A chain
		/// that loops back on itself never ends.
		/// </summary>
		public IEnumerable<IW_CardType> GetUpgradeDescendants()
		{
			var card = this;
			while (card.Upgrade.HasValue)
			{
				card = card.Upgrade.Value.UpgradedCard;
				yield return card;
			}
		}
	}
}
