/*
 * Holds a named list of card types that serialises through protobuf as fields 1 and 2, and builds
 * the Unity objects that show the deck in the deck list. BuildTileScene gets a tile from the deck
 * list widget and fills its preview with BuildLargePreviewScene. It shows the result of Validate,
 * wires the buttons through ButtonBind, and shows the top two factions from GetFactionsUsed. The
 * preview orders units and parts with SortByCharacter and gives each unit the next free primary
 * and secondary part. BuildTileScene sets _deckTrans before binding the buttons because their
 * click handlers read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using ProtoBuf;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Sprite = UnityEngine.Sprite;

namespace IroncladWar
{
  [ProtoContract]
  public sealed class IW_Deck
  {
    [ProtoMember(1)]
    public String Name;

    [ProtoMember(2)]
    public List<IW_CardType> Cards = new List<IW_CardType>();

    public static readonly IW_Deck Empty;

    public Int32 GetCardCount
    {
      get
      {
        return Cards.Count;
      }
    }

    /// <summary>
    /// The new list means editing the clone's Cards leaves this deck's list unchanged; the card
    /// type objects themselves are shared.
    /// </summary>
    public IW_Deck Clone()
    {
      return new IW_Deck
             {
               Name = Name,
               Cards = new List<IW_CardType>(Cards),
             };
    }

    public Transform _deckTrans;

    /// <summary>
    /// Returns a new root named "Preview" holding at most as many unit figures as fit in 280 units
    /// of width. Parts fitted onto units are drawn as part of those units. Cards that are not
    /// units, infantry or primary or secondary parts are left out.
    /// </summary>
    public Transform BuildLargePreviewScene(Boolean alternateArt)
    {
      var go = Utility.NewGameObject("Preview", null);
      var transParent = go.transform;
      var ironclads = new List<IW_CardType>();
      var equipMains = new List<IW_CardType>();
      var equipSecs = new List<IW_CardType>();
      for (Int32 i = 0; i < Cards.Count; i++)
      {
        var card = Cards[i];
        if (card.Suit == CardSuit.Ironclad || card.Suit == CardSuit.Infantry)
        {
          ironclads.Add(card);
        }
        else if (card.Suit == CardSuit.Part)
        {
          if (card.Equipment.Slot == EquipmentSlot.Primary)
          {
            equipMains.Add(card);
          }
          else if (card.Equipment.Slot == EquipmentSlot.Secondary)
          {
            equipSecs.Add(card);
          }
        }
      }

      // Each call empties the list it is given and returns a new one, so the results must be
      // reassigned as done here.
      ironclads = SortByCharacter(ironclads);
      equipMains = SortByCharacter(equipMains);
      equipSecs = SortByCharacter(equipSecs);

      Single width = 0;
      Vector3 pos = Vector3.zero;
      for (Int32 i = 0; i < ironclads.Count; i++)
      {
        var c = ironclads[i];
        Transform item = null;
        Sprite shadowSprite = null;
        if (c.Suit != CardSuit.Infantry)
        {
          Maybe<IW_CardType> equipMain = Maybe.Nothing;
          // Parts are handed out from the front of each list, so with three units and two primary
          // parts, only the first two units that allow equipment get one.
          if (equipMains.Count > 0 && c.Marcher.AllowsEquipment)
          {
            equipMain = equipMains[0];
            equipMains.RemoveAt(0);
          }

          Maybe<IW_CardType> equipSec = Maybe.Nothing;
          if (equipSecs.Count > 0 && c.Marcher.AllowsEquipment && !(c.Marcher.PreventSecondaryParts))
          {
            equipSec = equipSecs[0];
            equipSecs.RemoveAt(0);
          }
          item = c.GetIdleFrame(alternateArt, false, equipMain, equipSec, 1f, false);
          if (equipMain.HasValue)
          {
            if (equipMain.Value.Equipment.OverrideShadow1 != null)
            {
              shadowSprite = equipMain.Value.Equipment.OverrideShadow1;
            }
          }

          // This unit type is drawn at 85 percent of its normal size.
          if (c == IW_CardTypes.WarehouseSentry)
            item.localScale = item.localScale * 0.85f;
        }
        else
        {
          item = c.GetIdleFrame(alternateArt, false, Maybe.Nothing, Maybe.Nothing, 1f, false);
        }

        var renderers = item.GetComponentsInChildren<SpriteRenderer>(true);
        var max = 0f;
        var min = 0f;
        var unitWidth = 0f;
        // Every renderer goes on the PlayerUI sorting layer and the UI layer; arms draw in front
        // (3), shadows and heads behind (1), everything else between (2).
        for (Int32 j = 0; j < renderers.Length; j++)
        {
          renderers[j].sortingLayerName = "PlayerUI";
          if (renderers[j].name == "Arm")
          {
            renderers[j].sortingOrder = 3;
          }
          else if (renderers[j].name == "Shadow" || renderers[j].name == "Head")
          {
            renderers[j].sortingOrder = 1;
          }
          else
          {
            renderers[j].sortingOrder = 2;
          }

          renderers[j].gameObject.layer = LayerMask.NameToLayer("UI");

          // Sprite bounds are local to the sprite. Because min and max start at 0, the measured
          // extent always includes x = 0. Only the first renderer sets unitWidth.
          var maxX = renderers[j].sprite.bounds.max.x;
          var minX = renderers[j].sprite.bounds.min.x;
          if (j == 0)
          {
            unitWidth = maxX - minX;
          }

          if (max < maxX)
          {
            max = maxX;
          }

          if (min > minX)
          {
            min = minX;
          }
        }

        // Advances by whichever is larger, half the first sprite's width or the unit's left
        // overhang. For example, with unitWidth 4 and min -3 it moves 3, and after placing with
        // max 5 it moves another (5 - -3) / 2 = 4.
        pos.x += unitWidth / 2 > Math.Abs(min) ? unitWidth / 2 : Math.Abs(min);
        width += max - min;
        // width adds each unit's full extent; the unit that reaches 280 is destroyed and the
        // preview stops there. For example, a running total of 270 plus an extent of 12 gives 282,
        // so that unit is dropped.
        if ((Double)width >= 280)
        {
          UnityEngine.Object.Destroy(item.gameObject);
          return transParent;
        }

        item.parent = transParent;
        // Even-indexed units sit at y 0 and odd ones at y 20, which staggers the row.
        pos.y = i % 2 * 20;
        item.localPosition = pos;
        pos.x += (max - min) / 2;
      }

      return transParent;
    }

    public void BuildTileScene(
      Boolean currentlySelected,
      Action onSelect,
      Action onEdit,
      Action onRename,
      Action onDuplicate,
      Action onExport,
      Action onDelete)
    {
      var deck = IW_Creator.Instance().DeckListWidget.CreateDeck();
      _deckTrans = deck;

      // Turning the tile off and back on makes Unity run the OnEnable handlers on its components
      // again.
      deck.gameObject.SetActive(false);
      deck.gameObject.SetActive(true);

      var deckComp = deck.GetComponent<IroncladWar_DeckBehaviour>();
      // Walks backwards while destroying the old preview children; Unity defers Destroy to the end
      // of the frame, so they stay under the pivot next to the new preview until then.
      for (Int32 j = deckComp.PreviewPivot.childCount - 1; j >= 0; j--)
      {
        UnityEngine.Object.Destroy(deckComp.PreviewPivot.GetChild(j).gameObject);
      }

      var preview = BuildLargePreviewScene(false);
      preview.parent = deckComp.PreviewPivot;
      Utility.SetPreviewPosition(preview);

      // Validation is run against the current player, and the select button is bound only when the
      // deck is valid; otherwise it is hidden and the status message is shown.
      var invalidReason = Validate(SteamID.CurrentPlayer);
      var isValid = invalidReason == DeckValidationStatus.Valid;
      if (!isValid)
      {
        var reason = IW_GameConstants.DeckStatusMessages[invalidReason];

        deckComp.DeckInvalidMessage.SetActive(true);
        deckComp.SelectButton.SetActive(false);
        deckComp.Message.text = reason;
      }
      else
      {
        deckComp.DeckInvalidMessage.SetActive(false);
        deckComp.SelectButton.SetActive(true);

        ButtonBind(deckComp.SelectButton, onSelect);
      }

      ButtonBind(deckComp.EditButton, onEdit);
      ButtonBind(deckComp.RenameButton, onRename);
      // Clicking the deck name also starts a rename.
      ButtonBind(deckComp.DeckName.gameObject, onRename);
      ButtonBind(deckComp.DuplicateButton, onDuplicate);
      ButtonBind(deckComp.DeleteButton, onDelete);

      // Factions come back ordered by card count, most first, so the two icons show the two
      // most-used factions.
      var factions = GetFactionsUsed().Select(faction => IW_CardType.GetFactionSpriteName(faction)).ToList();
      var factionCount = factions.Count;

      if (factionCount == 0)
      {
        deckComp.CardFaction1.gameObject.SetActive(false);
        deckComp.CardFaction2.gameObject.SetActive(false);
      }
      else if (factionCount == 1)
      {
        deckComp.CardFaction1.gameObject.SetActive(true);
        deckComp.CardFaction1.spriteName = factions[0];
        deckComp.CardFaction2.gameObject.SetActive(false);
      }
      else
      {
        deckComp.CardFaction1.gameObject.SetActive(true);
        deckComp.CardFaction1.spriteName = factions[0];
        deckComp.CardFaction2.gameObject.SetActive(true);
        deckComp.CardFaction2.spriteName = factions[1];
      }

      // Lays the table out again after the faction icons have been shown or hidden.
      deckComp.Table.Reposition();
      deckComp.DeckName.text = Name;
    }

    /// <summary>
    /// Returns the distinct factions of the cards, skipping CardFaction.None, ordered by how many
    /// cards use each, with at most five entries.
    /// </summary>
    public List<CardFaction> GetFactionsUsed()
    {
      var factionSorts = new List<FactionSort>();
      var includedFactions = new List<CardFaction>();
      for (var i = 0; i < Cards.Count; i++)
      {
        var faction = Cards[i].Faction;
        if (faction == CardFaction.None)
        {
          continue;
        }

        var factionSort = new FactionSort(faction);
        if (!includedFactions.Contains(faction))
        {
          includedFactions.Add(faction);
          factionSorts.Add(factionSort);
        }
      }

      for (var i = 0; i < factionSorts.Count; i++)
      {
        var fs = 0;
        for (var j = 0; j < Cards.Count; j++)
        {
          if (factionSorts[i].Faction == Cards[j].Faction)
            fs += 1;
        }

        factionSorts[i].Count = fs;
      }

      // Negating the comparison sorts in descending order of count. List.Sort is not stable, so
      // factions with equal counts can come out in any order.
      factionSorts.Sort((FactionSort left, FactionSort right) =>
                        {
                          return -(left.Count.CompareTo(right.Count));
                        });
      var ret = new List<CardFaction>();
      // listInt starts at 1 and rises after each add, and the loop breaks when it reaches 6, which
      // happens after the fifth faction.
      var listInt = 1;
      for (var i = 0; i < factionSorts.Count; i++)
      {
        ret.Add(factionSorts[i].Faction);
        listInt++;
        if (listInt >= 6)
          break;
      }

      return ret;
    }

    private class FactionSort
    {
      public CardFaction Faction;
      public Int32 Count;

      public FactionSort(CardFaction faction)
      {
        Faction = faction;
        Count = 0;
      }
    }

    /// <summary>
    /// Checks run in order and the first failure is returned. AllowInvalidDecks skips every check.
    /// The faction limit comes first, then the deck must hold exactly RequiredDeckSize cards, then
    /// no card may exceed the per-card copy limit.
    /// </summary>
    public DeckValidationStatus Validate(SteamID steamUser)
    {
      if (IW_GameGlobal.AllowInvalidDecks)
      {
        return DeckValidationStatus.Valid;
      }

      if (GetFactionsUsed().Count > IW_GameConstants.MaximumFactionsInDeck)
      {
        return DeckValidationStatus.TooManyFactions;
      }

      if (GetCardCount > IW_GameConstants.RequiredDeckSize)
      {
        return DeckValidationStatus.TooManyCards;
      }

      if (GetCardCount < IW_GameConstants.RequiredDeckSize)
      {
        return DeckValidationStatus.TooFewCards;
      }

      // Counts the copies of each distinct card and keeps the largest count; for example, three of
      // one card and singles of the rest gives 3.
      var maxQty = Cards.GroupBy((card) => card).Select((group) => group.Count()).Max();
      if (maxQty > IW_GameConstants.MaximumCardQuantityUnlocked)
      {
        return DeckValidationStatus.OtherViolation;
      }

      // Gathers the cards unlocked by owned campaigns, plus each quick skirmish unlock and its
      // upgrade descendants.
      var validCardSet = new HashSet<IW_CardType>();
      foreach (var campaign in IW_Archetypes.GetByType<IW_CampaignType>())
      {
        if (!campaign.IsOwned())
          continue;

        validCardSet.UnionWith(campaign.GetAllCardsUnlockedByCampaign());
      }

      foreach (var item in IW_QuickSkirmishUnlocks.CardsAndIDs)
      {
        validCardSet.Add(item.Card);
        validCardSet.UnionWith(item.Card.GetUpgradeDescendants());
      }

      return DeckValidationStatus.Valid;
    }

    private class CardTypeSort
    {
      public IW_CardType Card;
      public Int32 SelfListCount;
      public Int32 FactionCount;
      public Int32 OtherListCount;
      public Int32 Cost;
      public Int32 ID;

      public CardTypeSort(IW_CardType card)
      {
        Card = card;
        SelfListCount = 0;
        FactionCount = 0;
        OtherListCount = 0;
        // A card with no cost sorts as if it cost 0.
        Cost = card.Cost.Or(0);
        ID = card.ContentID.ID;
      }
    }

    /// <summary>
    /// Empties the list passed in. Each round picks one card: the one with the most copies left,
    /// then the fewest already placed, then fewer remaining cards of its faction, then the higher
    /// cost, then the lower ID. This spreads out duplicates: [A, A, B] picks A (two copies), then B
    /// (A already placed once), then A, giving A, B, A.
    /// </summary>
    private List<IW_CardType> SortByCharacter(List<IW_CardType> cards)
    {
      var sortables = new List<CardTypeSort>();
      var includedCards = new List<IW_CardType>();
      var sortedCards = new List<IW_CardType>();
      while (cards.Count > 0)
      {
        sortables.Clear();
        includedCards.Clear();
        for (var i = 0; i < cards.Count; i++)
        {
          var card = cards[i];
          if (!(includedCards.Contains(card)))
          {
            var cts = new CardTypeSort(card);
            sortables.Add(cts);
            includedCards.Add(card);
          }
        }

        for (var i = 0; i < sortables.Count; i++)
        {
          var cts = sortables[i];
          var card = cts.Card;
          var cardCopies = 0;
          var factions = 0;
          var sortedCopies = 0;

          for (var j = 0; j < cards.Count; j++)
          {
            var otherCard = cards[j];
            if (card == otherCard)
              cardCopies += 1;
            if (card.Faction == otherCard.Faction)
              factions += 1;
          }

          for (var j = 0; j < sortedCards.Count; j++)
          {
            var otherCard = sortedCards[j];
            if (card == otherCard)
              sortedCopies += 1;
          }

          cts.SelfListCount = cardCopies;
          cts.FactionCount = factions;
          cts.OtherListCount = sortedCopies;
        }

        sortables.Sort((CardTypeSort left, CardTypeSort right) =>
                       {
                         if (left.SelfListCount != right.SelfListCount)
                         {
                           return -(left.SelfListCount.CompareTo(right.SelfListCount));
                         }

                         if (left.OtherListCount != right.OtherListCount)
                         {
                           return left.OtherListCount.CompareTo(right.OtherListCount);
                         }

                         if (left.FactionCount != right.FactionCount)
                         {
                           return left.FactionCount.CompareTo(right.FactionCount);
                         }

                         if (left.Cost != right.Cost)
                         {
                           return -(left.Cost.CompareTo(right.Cost));
                         }

                         return left.ID.CompareTo(right.ID);
                       });

        var newCard = sortables[0].Card;
        cards.Remove(newCard);
        // A unit or infantry card is added again only if it is not legendary or not yet placed, so
        // each legendary unit appears at most once; other suits are always added.
        if (newCard.Suit != CardSuit.Infantry && newCard.Suit != CardSuit.Ironclad)
        {
          sortedCards.Add(newCard);
        }
        else if (!sortedCards.Contains(newCard) || !(newCard.Marcher.Legendary.HasValue))
        {
          sortedCards.Add(newCard);
        }
      }

      return sortedCards;
    }

    /// <summary>
    /// Assigns onClick rather than adding to it, so binding a button again replaces its earlier
    /// handler. The click sound and the given action run on every click.
    /// </summary>
    private void ButtonBind(GameObject button, Action action)
    {
      UIEventListener.Get(button).onClick = delegate(GameObject sender)
      {
        // During the Guide64ClickUseDeck guide step, a click also puts this tile back under the
        // deck list grid and ends the guide. It then saves the CurrentGuide value, read after the
        // guide is despawned, to the profile slot.
        if (IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck)
        {
          var deck = _deckTrans.GetComponent<IroncladWar_DeckBehaviour>();

          IW_Creator.Instance().LobbyWidget.SetParentAndSetActive(deck.transform,
                                                                  IW_Creator.Instance().DeckListWidget._grid.transform);
          IW_Creator.Instance().DeckListWidget.AfterSetDeckParent(deck);

          IW_Creator.Instance().GuideWidget.DespawnCurrentGuide();
          IW_Creator.Instance().GuideWidget.MakeBgTransparent();

          IW_GameGlobal.CurrentProfile.Slot.guid = IW_Creator.Instance().GuideWidget.CurrentGuide;
          IW_GameGlobal.CurrentProfile.Save();
        }

        Utility.WithButtonClickSound(null);
        action();
      };
    }
  }
}
