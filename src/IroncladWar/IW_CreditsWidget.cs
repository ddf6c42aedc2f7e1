/*
 * Backs a credits screen that acts as the controller for a hand of cards. It answers the hand's
 * queries with fixed values: the game has started, there are 10 action points, and no legendary is
 * in play. The only state it records from the hand is the selected card. A static table of four
 * instrument credit cards plus one empty slot is built once, the first time the type is used. The
 * timers, counters and animation handles are plain fields, and apRemaining starts at 5.
 */
using System;
using Impeller;
using UnityEngine;
using DG.Tweening;

namespace IroncladWar
{
  public sealed class IW_CreditsWidget : IW_IHandOfCardsCommands
  {
    private const Single CreditsDrawDelay = 9f;

    #region Cards

    /// <summary>
    /// Five slots in a fixed order; the last is Maybe.Nothing, so any code that walks this array
    /// must handle an empty slot.
    /// </summary>
    private static readonly Maybe<IW_ICardInstance>[] MusicPartCards;

    static IW_CreditsWidget()
    {
      // Runs once per type; each instance takes the next ID from CreditCardInstance.LastID in the
      // order written, so banjo, guitar, harmonophone and drum get 401, 402, 403 and 404.
      MusicPartCards = new Maybe<IW_ICardInstance>[]
                       {
                         new CreditCardInstance(IW_CardTypes.Banjo, Instrument.Banjo),
                         new CreditCardInstance(IW_CardTypes.FAKE_SpanishGuitar, Instrument.Guitar),
                         new CreditCardInstance(IW_CardTypes.FAKE_Harmonophone, Instrument.Harmonophone),
                         new CreditCardInstance(IW_CardTypes.FAKE_Drum, Instrument.Drums),
                         Maybe.Nothing,
                       };
    }

    /// <summary>
    /// A display-only card instance: it is never ephemeral, always costs 1, has no chained card or
    /// legendary identity, and its team GetScene does nothing.
    /// </summary>
    sealed class CreditCardInstance : IW_ICardInstance
    {
      public CreditCardInstance(IW_CardType card, Instrument instrument)
      {
        // LastID is static and shared by every instance and is incremented before use, so IDs
        // start at 401; ContentID and CardHandle always hold the same number.
        LastID += 1;
        ContentID = LastID;
        CardHandle = LastID;
        Instrument = instrument;
        Card = card;
        // The scene returned here is discarded.
        card.GetScene(CardSize.Full, null);
      }

      public Instrument Instrument;
      static Int32 LastID = 400;

      void IW_ICardInstance.GetScene(TeamChoice team)
      {
      }

      IW_CardType IW_ICardInstance.CardType
      {
        get
        {
          // Unwraps Card, giving null when it holds nothing.
          return Card.HasValue ? Card.Value : null;
        }
      }

      public Int32 ContentID
      {
        get;
        private set;
      }

      public Int32 CardHandle
      {
        get;
        private set;
      }

      public Boolean IsEphemeral
      {
        get
        {
          return false;
        }
      }

      public Boolean SwappedStorySprite
      {
        get
        {
          return false;
        }
      }

      public Maybe<Int32> Cost
      {
        get
        {
          return 1;
        }
      }

      public Maybe<IW_CardType> Card;

      public Maybe<IW_CardType> ChainedCard
      {
        get
        {
          return Maybe.Nothing;
        }
      }

      public Maybe<LegendaryIdentity> LegendaryIdentity
      {
        get
        {
          return Maybe.Nothing;
        }
      }
    }

    #endregion Cards

    enum Instrument
    {
      None,
      Harmonophone,
      Banjo,
      Drums,
      Guitar,
    }

    private const Single AnimationStopDelay = 170f;
    private readonly IW_Population population = new IW_Population("credits");
    private readonly ZIAnim bannerAnim;
    private readonly ZIAnim curtainAnim;
    private readonly ZIAnim gearAnimation;
    private readonly ZIAnim fadeInOutAnimation;
    private readonly ZIAnim ziLogoAnimation;
    Impeller.Vector2 lastMousePosition;
    private readonly Action onExit;
    Timeline<Nothing> timeline;
    private readonly IW_FlapDisplayWidget<Int32> rightDigit;
    Single lastUpdateTime;
    Single turnTimer;
    Single songTimer;
    Maybe<IW_ICardInstance> selectedCard;
    Int32 cardsShown;
    Boolean showHasStarted;
    /// <summary>
    /// Kept separately from AvailableActionPoints, which always reports 10 no matter what this
    /// field holds.
    /// </summary>
    Int32 apRemaining = 5;

    Boolean IW_IHandOfCardsCommands.HasGameStarted
    {
      get
      {
        return true;
      }
    }

    Int32 IW_IHandOfCardsCommands.AvailableActionPoints
    {
      get
      {
        return 10;
      }
    }

    /// <summary>
    /// Stores whatever the hand passes, including Maybe.Nothing, which clears the selection.
    /// </summary>
    void IW_IHandOfCardsCommands.SelectCard(Maybe<IW_ICardInstance> card)
    {
      selectedCard = card;
    }

    Boolean IW_IHandOfCardsCommands.IsLegendaryInPlay(Maybe<LegendaryIdentity> identity)
    {
      return false;
    }

    Single originalMusicVolume;
  }
}
