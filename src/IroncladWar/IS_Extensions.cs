/*
 * Declares a predicate over a sequence of card types, plus status, filter, sort and unlock-event
 * enums that count up from 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using ProtoBuf;
using UnityEngine;
using Random = System.Random;
namespace IroncladWar
{
public delegate bool DeckChecker(IEnumerable<IW_CardType> deck);
public enum DeckValidationStatus
{
    Valid,
    TooFewCards,
    TooManyCards,
    TooManyFactions,
    OtherViolation
}
public enum CardViewFilter
{
    All,
    Owned,
    Upgradable,
    InDeck
}
public enum CardSortOrder
{
    NewestFirst,
    SuitOrder,
    CheapestFirst,
    Alphabetical
}
public enum CardUnlockEvent
{
    BeatMission,
    Challenge1,
    Challenge2,
    BeatPuzzle,
    PlayPvP,
    /// <summary>
    /// Challenge3 is 5, not 3, because it follows PlayPvP (4).
    /// </summary>
    Challenge3,
    BeatGrudgeMatch
}
}
