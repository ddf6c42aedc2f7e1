/*
 * Holds the game's fixed tuning values in one static class: rule limits, screen layout rectangles,
 * card unlock tables keyed by CardUnlockEvent, deck-status message text, victory slot offsets,
 * timings, effect strengths and pool names. It has no methods. Static field initialisers run in
 * declaration order, so a derived field such as GridSquareSize must stay below the fields it
 * reads. Most members are static readonly, but that protects only the field reference: the
 * dictionaries and arrays they hold can still be edited by any caller. _minVec3 and StartEndJ have
 * no readonly at all.
 */
using System;
using System.Collections.Generic;
using Impeller;

namespace IroncladWar {
  /// <summary>
  /// Defines general constants for the game.
  /// </summary>
  public static class IW_GameConstants {
    /// <summary>
    /// IW_GameSettings reads this value in two places. It is the fallback when the config file has
    /// no parsable MusicVolume, and it is the music level that VolumeOn restores when set to true,
    /// so changing it shifts both.
    /// </summary>
    public const float DefaultMusicVolume = 0.6f;
    public const bool UnlockAllDlc = false;
    // General.
    public static readonly bool IsDebugBuild = false;
    public static readonly bool EnableTouchMode = true;
    public static readonly int NetworkPort = 28121;
    public static readonly string NetworkIdentifier = "pressurizer";
    public static readonly int MaximumPlayersPerTeam = 2;
    public static readonly int MaximumPlayersInParty = 4;
    public static readonly int MaximumHandSize = 5;
    public static readonly int InitialHandSize = 3;
    public static readonly int RequiredDeckSize = 20;
    public static readonly int MaximumFactionsInDeck = 2;

    // New Action+ numbers.
    public static readonly int ActionPointBonusPerVictoryPoint = 2;
    public static readonly int MaximumActionPoints = 30;

    #region Element locations and sizes
    // On-screen element locations.
    public static readonly Index2 GridSquareCount = new Index2(9,4);
    /// <summary>
    /// The right edge is at 154 + 972 = 1126 and the bottom at 96 + 396 = 492, which keeps the grid
    /// inside the 1280-wide background area below.
    /// </summary>
    public static readonly Rectangle GridBounds = new Rectangle(154,96,972,396);
    public static readonly Vector2 HandOrigin = new Vector2(174,491);

    /// <summary>
    /// Divides the grid rectangle's size by the cell counts, one component at a time: (972,396) /
    /// (9,4) gives cells of (108,99). Static initialisers run top to bottom, so this field must
    /// stay below GridBounds and GridSquareCount. If it were moved above them, it would read their
    /// default values instead.
    /// </summary>
    public static readonly Vector2 GridSquareSize =
      Vector2.Divide(GridBounds.Size, GridSquareCount.ToVector());

    /// <summary>
    /// This area is 510 tall, which is 30 more than BattlefieldVisibleArea further down.
    /// </summary>
    public static readonly Rectangle BackgroundSpriteArea =
      new Rectangle(0,0,1280,510);

    /// <summary>
    /// Starts 5 before BackgroundSpriteArea on each axis and is 10 larger in each dimension, giving
    /// 1290 by 520. Read as origin plus size, it therefore overhangs that area by 5 on every side.
    /// </summary>
    public static readonly Rectangle OversizedBackgroundSpriteArea =
      new Rectangle(-5f,-5f,1280+10,510+10);

    public static readonly Rectangle BattlefieldVisibleArea =
      new Rectangle(0,0,1280,480);
    #endregion

    public static readonly Vector2 CardSashOffset = new Vector2(2,30);

    // Unlock schedules.
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleNothing = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Each schedule maps the same seven CardUnlockEvent values to a three-number tuple, so a
    /// lookup by any of those events finds an entry. Summed over events, this table gives (4,3,3)
    /// from (0,2,2) + (2,0,1) + (2,1,0). Adding UnlockScheduleABCNewGamePlus (0,1,1) brings the
    /// total to (4,4,4). Any edit to this shared dictionary is seen by every later reader.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABC = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 2, 2)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(2, 0, 1)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(2, 1, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Puts all twelve of its units on BeatMission alone for a total of (4,4,4), whereas
    /// UnlockScheduleABC spreads its (4,3,3) over three events.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> MyUnlockScheduleABC = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(4, 4, 4)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Totals (3,4,3), and adding UnlockScheduleABCPuzzleNewGamePlus (1,0,1) makes (4,4,4). It
    /// shares its BeatPuzzle entry (1,3,0) with UnlockScheduleABPuzzle, and these are the only two
    /// tables where BeatPuzzle is nonzero.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCPuzzle = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 1, 2)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(2, 0, 1)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(1, 3, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };


    /// <summary>
    /// Spreads its units over BeatMission and all three challenges, reaching (4,4,4) with no
    /// NewGamePlus table added.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCThreeChallenges = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 0, 4)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(1, 2, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(1, 2, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(2, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch,  Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Lists its entries in a different order from the other tables, which has no effect on lookup
    /// by key. Its totals are (4,4,4).
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCGauntlet = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(3, 1, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 2)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 1, 2)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(1, 2, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// This is the only table with a nonzero BeatGrudgeMatch entry. Its totals are (4,4,4).
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCGrudgeMatch = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 1, 2)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(1, 2, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(1, 0, 2)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(2, 1, 0)}
    };

    /// <summary>
    /// Like every AB table here, its third component is zero in every entry. Its totals are
    /// (3,3,0), and adding UnlockScheduleABNewGamePlus (1,1,0) gives (4,4,0).
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleAB = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Totals (3,4,0), and UnlockScheduleABPuzzleNewGamePlus (1,0,0) raises this to (4,4,0).
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABPuzzle = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(1, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(1, 3, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Reaches (4,4,0) on its own, with Challenge3 giving the first component its largest single
    /// share of 2.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABThreeChallenges = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 2, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(2, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// The first component is zero throughout, and the whole (0,4,4) total comes from BeatMission.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleBC = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 4, 4)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// The whole (0,0,4) total comes from BeatMission.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleC = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 0, 4)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    //Boost schedules.
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCNewGamePlus = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 1, 1)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCPuzzleNewGamePlus = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 0, 1)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABNewGamePlus = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 1, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABPuzzleNewGamePlus = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 0, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// Totals (0,4,4). Adding UnlockScheduleABCSeattleNewGamePlus (1,0,0) gives (1,4,4), the only
    /// base-plus-NewGamePlus pair here whose sum is not all 4s or 4s with a trailing 0.
    /// </summary>
    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCSeattle = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(0, 0, 2)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 2, 1)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 2, 1)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    public static readonly Dictionary<CardUnlockEvent, Tuple<int, int, int>> UnlockScheduleABCSeattleNewGamePlus = new  Dictionary<CardUnlockEvent, Tuple<int, int, int>>
    {
      {CardUnlockEvent.BeatMission,  Tuple.Create(1, 0, 0)},
      {CardUnlockEvent.Challenge1,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge2,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.PlayPvP,     Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatPuzzle,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.Challenge3,  Tuple.Create(0, 0, 0)},
      {CardUnlockEvent.BeatGrudgeMatch, Tuple.Create(0, 0, 0)}
    };

    /// <summary>
    /// No component total in the schedules above exceeds this value, either alone or added to the
    /// matching NewGamePlus table. UnlockScheduleABCGauntlet, for example, reaches exactly (4,4,4).
    /// </summary>
    public static readonly int MaximumCardQuantityUnlocked = 4;
    public static readonly int CardQuantityUnlockedByStory = 2;
    public static readonly int MaximumChatMessageLength = 500;

    /// <summary>
    /// Lists the offsets to the four squares that share an edge with a centre square; the centre
    /// itself and the diagonals are left out. From (4,2) they give (4,1), (3,2), (4,3) and (5,2).
    /// From (0,0), two of the results, (0,-1) and (-1,0), fall outside the 9 by 4 range of
    /// GridSquareCount.
    /// </summary>
    public static readonly Index2[] SplashDamageTemplate = {
      new Index2(0,-1), new Index2(-1,0),
      new Index2(0,+1), new Index2(+1,0)
    };

    public static readonly int NumberOfAIThinksPerTurn = 3;
    public static readonly int AirshipBombardmentHitCount = 5;

    public static readonly float TimeBeforeArtilleryHits = 2.25f;
    public static readonly float TimeBetweenArtilleryHits = 0.2f;
    public static readonly float TimeBeforeDmitryJetHits = 2f;
    public static readonly float TimeBetweenDmitryJetHits = 0.11f;

    // User-facing messages.
    public static readonly Dictionary<DeckValidationStatus, string> DeckStatusMessages = new Dictionary<DeckValidationStatus, string>
    {
      {DeckValidationStatus.Valid, L._("套牌有效，可以保存!")},
      {DeckValidationStatus.TooFewCards, L._("卡牌数量太少了!")},
      {DeckValidationStatus.TooManyCards, L._("卡牌数量太多了!")},
      {DeckValidationStatus.TooManyFactions, L._("卡牌国家太多了!")},
      {DeckValidationStatus.OtherViolation, L._("其他原因！")},
    };

    /// <summary>
    /// Each key equals the length of its array, and only 1, 2, 4, 6 and 8 are present. Indexing
    /// with 3, 5, 7 or anything above 8 therefore throws KeyNotFoundException. Counts up to 4 sit
    /// in one row at y -31, spaced 27 apart. Counts 6 and 8 alternate between y -20 and y -42,
    /// stepping 13 or 14 in x. Every layout is centred near x 68; for four slots, (28 + 109) / 2 =
    /// 68.5.
    /// </summary>
    public static readonly Dictionary<int, Vector2[]> VictorySlotLocations = new Dictionary<int, Vector2[]>()
    {
      { 1,
        new []{
          new Vector2( 68.0f, -31.0f), //center square
        } },
      { 2,
        new []{
          new Vector2(55.0f, -31.0f),
          new Vector2(82.0f, -31.0f),
        } },
      { 4,
        new []{
          new Vector2(28.0f, -31.0f),
          new Vector2(55.0f, -31.0f),
          new Vector2(82.0f, -31.0f),
          new Vector2(109.0f, -31.0f),
        } },
      { 6,
        new []{

          new Vector2(35.0f, -20.0f),
          new Vector2(49.0f, -42.0f),
          new Vector2(62.0f, -20.0f),
          new Vector2(76.0f, -42.0f),
          new Vector2(89.0f, -20.0f),
          new Vector2(103.0f, -42.0f),
        } },
      { 8,
        new []{
          new Vector2(21.0f, -20.0f),
          new Vector2(35.0f, -42.0f),
          new Vector2(48.0f, -20.0f),
          new Vector2(62.0f, -42.0f),
          new Vector2(75.0f, -20.0f),
          new Vector2(89.0f, -42.0f),
          new Vector2(102.0f, -20.0f),
          new Vector2(116.0f, -42.0f),
        } },
    };

    // Particle system stuff
    public static readonly Vector2 ParticleGravity = new Vector2(0f, 200f);
    public static readonly float DropShadowIntensity = 0.5f;

    public static readonly float ScrollWheelSpeedMultiplier = 1.5f;

    public static readonly float PausedSepiatoneStrength = 0.9f;

    public static readonly float EndOfBattleDelayWhenStalemated = 0.5f;

    public static readonly float CoOpIntensityModifier = 2.0f;
    public static readonly float BonusAPTForNewGamePlus = 1.0f;
    public static readonly float BonusAPTForNewGamePlusButEasier = 0.5f;
    public static readonly float BonusAPTForDLC = 0.5f;
    public static readonly float BonusAPTForDLCButHarder = 1.0f;
    public static readonly float AdditionalBonusAPTForGrudgeMatch = 0f;

    #region Sprite Names
    // Sprite name constants
    public static readonly string _emptySpriteName = "Empty";
    #endregion
    #region Pool Names
    // Pool name constants.
    public static readonly string _uiTmpPoolName = "UITmpPool";
    public static readonly string _partsPoolName = "PartsPool";
    public static readonly string _uiPersistPoolName = "UIPersistPool";
    public static readonly string _marcherPoolName = "MarchersPool";
    public static readonly string _effectPoolName = "EffectsPool";
    public static readonly string _selectionGlowPoolName = "SelectionGlowPool";
    public static readonly string _backgroundPoolName = "BackgroundPool";
    #endregion

    /// <summary>
    /// Unlike the fields above, this is neither const nor readonly, so any code can replace it.
    /// Because Vector3 is a struct, a value read into a local is a copy, and changing that copy
    /// leaves this field as it is.
    /// </summary>
    public static UnityEngine.Vector3 _minVec3 =
      new UnityEngine.Vector3(0.001f,0.001f,0.001f);


    /// <summary>
    /// Also reassignable. The values 0 and 3 are the first and last zero-based indices for the
    /// extent 4 in GridSquareCount's second component. They are written out rather than derived, so
    /// resizing the grid does not change them.
    /// </summary>
    public static Index2 StartEndJ = new Index2(0, 3);
  }
}
