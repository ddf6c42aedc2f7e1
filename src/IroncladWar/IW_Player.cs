/*
 * Models one player in a battle: a hand of fixed slots, a deck, action points and an optional
 * artificial-player brain, where the absence of a brain marks the player as human. The hand is a
 * list of MaximumHandSize optional slots. New cards enter slot 0 and push occupied slots
 * rightward, and a card pushed past the last slot is discarded back to the deck with
 * CardPushedOutOfHand set. ResetDeck rebuilds the deck and deals a starting hand according to the
 * game mode and mission settings. Changes to action points set VaryingInformationChanged, which
 * GetVaryingInfo clears when it builds the summary for the client.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IroncladWar
{
    public sealed class IW_Player : IW_IPlayerCardCommands, IW_IPlayerQueries
    {
        readonly IW_Battlefield battlefield;
        readonly IW_PlayerDeck deck;
        readonly List<Maybe<IW_CardInstance>> hand;
        readonly IW_FixedPlayerInformation fixedPlayerInformation;

        public Tuple<Maybe<IW_Deck>, Maybe<IW_Deck>> DeckChoices = Tuple.Create(Maybe<IW_Deck>.Nothing, Maybe<IW_Deck>.Nothing);
        public bool FirstDeckSelected = true;

        IW_CardType[] cardsSpecifiedToUseInDeck = new IW_CardType[0];

        int startingAP;

        public IW_Player(IW_Battlefield battlefield, int playerID, int startingAP
            , IW_FixedPlayerInformation fixedPlayerInfo
            , Maybe<IW_ArtificialPlayerConfiguration> optionalArtificialPlayerConfiguration)
        {
            this.battlefield = battlefield;
            Commands = this.battlefield.GetCommandInterface(this);

            PlayerID = playerID;
            deck = new IW_PlayerDeck(this.battlefield, this);
            // The hand starts as MaximumHandSize empty slots. DrawCardIntoHandFromDeck requires
            // that this length never changes.
            hand = Enumerable.Repeat(Maybe<IW_CardInstance>.Nothing, IW_GameConstants.MaximumHandSize).ToList();
            VaryingInformationChanged = true;

            this.fixedPlayerInformation = fixedPlayerInfo;

            // The brain is assigned before SetDeck, so the ResetDeck inside SetDeck sees IsHuman
            // as false and takes the default branch. Human players get no deck here; their
            // specified cards stay empty until SetDeck is called.
            if (optionalArtificialPlayerConfiguration.HasValue) {
                var config = optionalArtificialPlayerConfiguration.Value;
                ArtificialPlayerBrain = Maybe.Just(config.Create());
                SetDeck(config.Deck);
            }
            this.startingAP = startingAP;
            // The bonus is part of startingAP, since every ResetAP, the game's start included,
            // assigns startingAP outright.
            if (optionalArtificialPlayerConfiguration.HasValue)
                this.startingAP += optionalArtificialPlayerConfiguration.Value.BonusStartingAP;

            this.ResetAP();
        }

        public int PlayerID { get; private set; }

        public Maybe<IW_IArtificialPlayer> ArtificialPlayerBrain { get; private set; }
        public int AvailableActionPoints { get; private set; }
        public float NextActionPointProgress { get; set; }
        public IW_IPlayerCommands Commands;
        public bool CardPushedOutOfHand { get; set; }
        public bool VaryingInformationChanged { get; private set; }

        public TeamChoice Team { get { return fixedPlayerInformation.Team; } }
        public bool IsHuman { get { return !ArtificialPlayerBrain.HasValue; } }
        public bool HasTeammate
        {
            get
            {
                // The count includes this player, so more than one player on the same team means
                // there is a teammate.
                var numberOfPlayersOnMyTeam = battlefield.Players.Values.Where(player => player.Team == this.Team).Count();
                return numberOfPlayersOnMyTeam > 1;
            }
        }

        /// <summary>
        /// The spawn area is looked up by team in the mission settings for the battlefield's
        /// current game mode.
        /// </summary>
        public IW_SpawnArea SpawnArea { get { return battlefield.Mission.GetSettings(this.battlefield.GameMode).TeamSpawnAreas[this.Team]; } }

        /// <summary>
        /// A new read-only wrapper is made on each call, and it includes the empty slots.
        /// </summary>
        public ReadOnlyList<Maybe<IW_CardInstance>> CardsInHand { get { return new ReadOnlyList<Maybe<IW_CardInstance>>(hand); } }

        public IW_FixedPlayerInformation FixedPlayerInformation { get { return this.fixedPlayerInformation; } }

        public void ResetAP()
        {
            AvailableActionPoints = startingAP;

            // In Skirmish and Nemesis the multiplied value is truncated by the int cast. For
            // example, 5 points with a multiplier of 1.5 becomes 7.
            if ( battlefield.GameMode == GameMode.Skirmish || battlefield.GameMode == GameMode.Nemesis )
                AvailableActionPoints = (int) ( AvailableActionPoints * battlefield.GetCooperativeActionPointMultiplierForPlayer( this ) );

            NextActionPointProgress = 0.0f;
        }

        public void SetDeck(IEnumerable<IW_CardType> cardTypes)
        {
            // ToArray copies the card list so the deck can be rebuilt from it later. ResetDeck
            // then rebuilds the deck and deals a fresh hand immediately.
            cardsSpecifiedToUseInDeck = cardTypes.ToArray();
            ResetDeck();
        }

        public void ResetDeck()
        {
            // The current hand goes back to the deck before the deck is cleared and refilled.
            this.DiscardEntireHand();
            int startingHandSize;
            if(IsHuman && battlefield.GameMode == GameMode.Campaign && battlefield.Mission.Tutorial.HasValue) {
                var settings = battlefield.Mission.Tutorial.Value;
                // In a tutorial, the tutorial settings decide whether the deck recycles and how
                // many cards are dealt.
                deck.RecycleAndShuffle = settings.RecycleAndShuffleDeck;
                deck.Clear();
                deck.AddCards(cardsSpecifiedToUseInDeck);
                startingHandSize = settings.StartingHandSize;
            } else if(IsHuman && battlefield.GameMode == GameMode.Puzzle && battlefield.Mission.PuzzleSettings.HasValue) {
                // In a human puzzle, the deck becomes the puzzle's co-op or single-player deck.
                // The whole deck is dealt, and startingAP is overwritten, so later ResetAP calls
                // keep this value.
                deck.RecycleAndShuffle = false;
                deck.Clear();
                var puzzleSettings = battlefield.Mission.PuzzleSettings.Value;
                IW_CardType[] singlePlayerDeck;
                if(HasTeammate) {
                    singlePlayerDeck = puzzleSettings.CoOpDeck;
                    startingAP = puzzleSettings.CoOpAPAdjustment;
                } else {
                    singlePlayerDeck = puzzleSettings.SinglePlayerDeck;
                    startingAP = puzzleSettings.SinglePlayerAPAdjustment;
                }
                deck.AddCards(singlePlayerDeck);
                // Every card is drawn. Cards beyond the hand's slot count are pushed out and
                // discarded through PushCardIntoHandSlot.
                startingHandSize = deck.TotalCards;
                // A card or chained card without a cost counts as 0. For example, an adjustment of
                // 2 with cards costing 3 (chaining a card costing 2) and 1 gives 2+3+2+1 = 8
                // starting points.
                startingAP += singlePlayerDeck.Select(card => card.Cost.Or(0) + card.ChainedCard.ApplyOrDefault(0, chain => chain.Cost.Or(0))).Sum();
                ResetAP();
            } else {
                // This default branch covers artificial players and any mode without tutorial or
                // puzzle settings.
                deck.RecycleAndShuffle = true;
                deck.Clear();
                deck.AddCards(cardsSpecifiedToUseInDeck);
                startingHandSize = battlefield.Mission.CampaignSettings.StartingHandSize;
            }
            // Each draw pushes earlier cards right, so the last card drawn ends up in slot 0. When
            // the deck runs out, the remaining draws return false and add nothing.
            for ( int i = 0; i < startingHandSize; ++i )
                this.DrawCardIntoHandFromDeck();
        }

        public void AddActionPoints(int points, bool countsTowardStatistic)
        {
            Verify.Require(points >= 0, "cannot add fewer than zero points");
            // The total is capped at MaximumActionPoints. For example, 8 points plus 5 with a
            // maximum of 10 gives 10.
            AvailableActionPoints = (int)Math.Min(AvailableActionPoints + points, IW_GameConstants.MaximumActionPoints);
            VaryingInformationChanged = true;

            if ( countsTowardStatistic ) {
                // The statistic only grows in Campaign and GrudgeMatch, and only for players who
                // are not on the mission's opponent team.
                if ( (battlefield.GameMode == GameMode.Campaign || battlefield.GameMode == GameMode.GrudgeMatch)
                        && this.Team != battlefield.Mission.OpponentTeam ) {
                    battlefield.IncreaseActionPointsStatistic(points);
                }
            }
        }

        public void SpendActionPoints(int points)
        {
            Verify.Require(points >= 0, "cannot spend fewer than zero points");
            Verify.Require(points <= AvailableActionPoints, "not enough action points");
            AvailableActionPoints -= points;
            VaryingInformationChanged = true;
        }


        public Maybe<IW_CardInstance> GetInstanceOfCardInHandByHandle( int cardHandle )
        {
            // Returns the first filled slot whose card has the handle, or Nothing if no slot does.
            var result = hand.GetValuesFromMaybes().Where( x => x.CardHandle == cardHandle ).FirstOrNothing();

            return result;
        }

        public ReadOnlyList<IW_CardInstance> GetCardsInHand()
        {
            // Empty slots are dropped, so indexes in this list do not match hand slot positions.
            return new ReadOnlyList<IW_CardInstance>( CardsInHand.GetValuesFromMaybes().ToArray() );
        }

        public void DiscardFromHand(IW_CardInstance cardInstance)
        {
            Verify.Require(CardsInHand.GetValuesFromMaybes().Contains(cardInstance), "cannot discard card that is not in hand");
            // Every slot holding the instance is emptied, leaving gaps in place with no shifting.
            // The card is then discarded to the deck once.
            for (int i = 0; i < IW_GameConstants.MaximumHandSize; ++i) {
                var card = hand[i];
                if (card.HasValue && card.Value == cardInstance) {
                    hand[i] = Maybe.Nothing;
                }
            }
            deck.Discard(cardInstance);
        }

        public void DiscardEntireHand()
        {
            // ToArray snapshots the hand, because DiscardFromHand modifies the list being
            // enumerated.
            foreach (var cardInstance in hand.GetValuesFromMaybes().ToArray()) {
                this.DiscardFromHand( cardInstance );
            }
        }

        public void DiscardFromHandBecauseItWasPlayed(IW_CardInstance cardInstance)
        {
            DiscardFromHand(cardInstance);
            // The played card is discarded first, and any chained card is then created as an
            // ephemeral card and pushed into slot 0.
            if (cardInstance.Type.ChainedCard.HasValue) {
                var cardType = cardInstance.Type.ChainedCard.Value;
                var newCard = deck.CreateEphemeralCard(cardType);
                PushCardIntoHandSlot(newCard, 0);
            }
            if ( cardInstance.Type.DrawACardAfterPlaying ) {
                DrawCardIntoHandFromDeck();
                battlefield.VaryingInformationChanged = true;
            }
        }

        public void DrawEphemeralCardIntoHand( IW_CardType cardType )
        {
            var card = deck.CreateEphemeralCard(cardType);
            PushCardIntoHandSlot(card, 0);
            battlefield.VaryingInformationChanged = true;
        }

        public bool DrawCardIntoHandFromDeck()
        {
            // This requires that the hand still has exactly MaximumHandSize slots.
            Verify.Require(hand.Count == IW_GameConstants.MaximumHandSize, "invariant failed: hand array is too small");
            var card = deck.Draw();
            if (card.HasValue) {
                PushCardIntoHandSlot(card.Value, 0);
                return true;
            }
            return false;
        }

        void PushCardIntoHandSlot(IW_CardInstance card, int slotIndex)
        {
            // The push recurses rightward until it finds an empty slot. For example, with 5 full
            // slots, a new card goes to slot 0, each card shifts one place right, and the card
            // from slot 4 goes to index 5 and is discarded. A gap stops the shifting at that slot.
            if (slotIndex >= hand.Count) {
                // Out of hand space. Discard card.
                deck.Discard(card);
                CardPushedOutOfHand = true;
                return;
            }
            if (hand[slotIndex].HasValue) {
                PushCardIntoHandSlot(hand[slotIndex].Value, slotIndex + 1);
            }
            hand[slotIndex] = card;
        }

        public bool RecycleCard(int points)
        {
            // If the player has fewer than 1 point or slot 4 is empty, nothing is spent and false
            // is returned. Otherwise the card from slot 4 moves to the front and the others shift
            // right into the freed slot.
            if (AvailableActionPoints >= 1) {
                if (hand[4].HasValue) { // last card
                    SpendActionPoints(points);
                    var card = hand[4].Value;
                    hand[4] = Maybe.Nothing;

                    PushCardIntoHandSlot(card, 0);
                    return true;
                }
            }
            return false;
        }

        public IW_VaryingPlayerInformation GetVaryingInfo()
        {
            // Reading the info clears the flag, so a poller sees each change once. HandSize counts
            // only the filled slots.
            VaryingInformationChanged = false;
            return new IW_VaryingPlayerInformation
            {
                ActionPointRate = battlefield.GetNumberOfActionPointsPerTurnForPlayer(this),
                ActionPoints = AvailableActionPoints,
                HandSize = CardsInHand.Where(x => x.HasValue).Count()
            };
        }
    }
}
