/*
 * Keeps one player's draw pile and discard pile of card instances, and gives each new card an id
 * from a running counter. AddCards builds the instances, and while RecycleAndShuffle is set it
 * puts them on the discard pile, so the first Draw finds the deck empty and recycles them.
 * Recycling shuffles the discard pile twenty times and rates each shuffle by suit variety. It then
 * picks at random among up to two of the best-rated shuffles that have infantry or an ironclad in
 * their first five cards. During two guide steps the recycled deck is also reordered and given a
 * leading ephemeral card.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Impeller;

namespace IroncladWar
{
	public sealed class IW_PlayerDeck
	{
		/// <summary>
		/// Ticks modulo 4294967295 always fits in a uint, so the cast cannot overflow.
		/// </summary>
		private uint _seed = (uint)((ulong)DateTime.Now.Ticks % 4294967295ul);
		private RandomGenerator _rand;

		private IW_Battlefield _battlefield;
		private IW_Player _player;

		private List<IW_CardInstance> _deck = new List<IW_CardInstance>();
		private List<IW_CardInstance> _discardPile = new List<IW_CardInstance>();
		private int _nextCardID = 1;

		public IW_PlayerDeck(IW_Battlefield battlefield, IW_Player player)
		{
			this.RecycleAndShuffle = true;
			this._rand = new RandomGenerator (this._seed);
			this._battlefield = battlefield;
			this._player = player;
			// The increment comes after the generator is built, so this deck's generator still
			// uses the original seed.
			this._seed++;
		}
		
		public bool RecycleAndShuffle { get; set; }

		public int TotalCards { get { return _deck.Count + _discardPile.Count; } }

		public IW_CardInstance CreateEphemeralCard(IW_CardType cardType)
		{
			var card = new IW_CardInstance (cardType, this._nextCardID, true, false);
			this._nextCardID++;
			return card;
		}

		public void AddCards(IW_CardType[] cards)
		{
			// The same list is reused on every call, so it is emptied first.
			this._listForAddCards.Clear ();
			for (int i = 0; i < cards.Length; i++)
			{
				var cardType = cards[i];
				bool chance = false;
				// Only infantry and ironclad cards can get the swapped sprite. Chance is checked
				// first, so it draws from the generator for every such card, even when a later
				// condition fails.
				if (cardType.Suit == CardSuit.Infantry || cardType.Suit == CardSuit.Ironclad) 
				{
					if (_rand.Chance (cardType.Marcher.ChanceForSwappedStorySprite) &&
					    (cardType.Marcher.MissionsToEnableSwappedStorySprite.Contains (this._battlefield.Mission)) && //mission where cards are swapped
					    (this._battlefield.GameMode == GameMode.Campaign) &&
					    (this._player.Team != this._battlefield.Mission.OpponentTeam)) {
						chance = true;
					}
				}
				this._listForAddCards.Add (new IW_CardInstance (cardType, this._nextCardID, isEphemeral: false, swappedStorySprite: chance));
				this._nextCardID++;
			}
			// Discard skips ephemeral cards, so none of them reach the pile.
			if (this.RecycleAndShuffle) 
				Discard (this._listForAddCards);
			else
				this._deck.AddRange (this._listForAddCards);
		}

		/// <summary>
		/// Returns a maybe holding the drawn card, if there was one, or Nothing if there weren't enough cards left in the deck
		/// </summary>
		public Maybe<IW_CardInstance> Draw()
		{
			var drawAmount = 1;
			// The deck is only refilled when it is empty. With RecycleAndShuffle off, an empty
			// deck stays empty.
			if (drawAmount > this._deck.Count && RecycleAndShuffle) {
				this.RecycleDiscardPileIntoDeck ();
			}

			// If the deck is still empty after recycling, drawn is 0 and FirstOrNothing returns
			// Nothing.
			var drawn = Math.Min (drawAmount, this._deck.Count);
			this._drawResult.Clear();
			for (int i = 0; i < drawn; ++i)
				this._drawResult.Add(this._deck[i]);
			this._deck.RemoveRange (0, drawn);
			return this._drawResult.FirstOrNothing();
		}

		public void Discard(IW_CardInstance card) 
		{
			if (!card.IsEphemeral) this._discardPile.Add (card);
		}
		public void Discard(List<IW_CardInstance> cards)
		{
			for (int i = 0; i < cards.Count; i++) {
				var card = cards [i];
				if (!card.IsEphemeral) this._discardPile.Add (card);
			}
		}

		/// <summary>
		/// Removes all the cards in both the deck and the discard pile, preparing for a new battle
		/// </summary>
		public void Clear()
		{
			// _nextCardID is not reset here, so ids keep rising across battles.
			this._deck.Clear();
			this._discardPile.Clear();
		}

		/// <summary>
		/// Recycles the discard pile into the deck of cards, picking one of the best-rated of several shuffles
		/// </summary>
		private void RecycleDiscardPileIntoDeck()
		{
			this._shuffledAndRate.Clear ();
			int trials = 20;
			for (int i = 0; i < trials; i++) {
				// Each trial shuffles a fresh copy, so every shuffle starts from the same discard
				// order.
				var shuffled = new List<IW_CardInstance> (this._discardPile);
				this._rand.Shuffle<IW_CardInstance> (shuffled);
				this._shuffledDeck.Clear();
				for (int j = 0; j < shuffled.Count; j++) 
					this._shuffledDeck.Add (shuffled [j].Type);
				// RateDeckShuffling removes items from the list it is given, which is why
				// _shuffledDeck is rebuilt for every trial.
				this._shuffledAndRate.Add (Tuple.Create (shuffled, this.RateDeckShuffling (this._shuffledDeck)));
			}
			// The negated comparison sorts the shuffles from highest rating to lowest.
			this._shuffledAndRate.Sort ((first, second) => -first.Item2.CompareTo (second.Item2));
			int piles = 2;
			var results = new List<List<IW_CardInstance>> ();
			for (int i = 0; i < trials; i++) {
				var pile = this._shuffledAndRate [i].Item1;
				//Only keep shuffles where infantry or an ironclad appears within the first 5 cards
				for(int j = 0; j < 5; j++)
				{
					if(pile.Count > j)
					{
						var suit = pile[j].Type.Suit;
						if(suit == CardSuit.Ironclad || suit == CardSuit.Infantry)
						{
							results.Add (this._shuffledAndRate[i].Item1);
							break;
						}
					}
				}
				if (results.Count == piles)
					break;
			}
			// If no shuffle qualifies, the two top-rated shuffles are used anyway. With an empty
			// discard pile these are empty lists, so nothing is added.
			if (results.Count == 0 && this._shuffledAndRate.Count == trials) {
				for (int i = 0; i < piles; i++) 
					results.Add (this._shuffledAndRate [i].Item1);
			}
			if (results.Count > 0) {
				this._deck.AddRange(this._rand.Choice<List<IW_CardInstance>> (results));
			} 
			//IRONCLADWAR_START_GUIDE_ADJUSTMENT START 4
			if (IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide80StartGame4) {
				// maneuver1 ends as the first Maneuver index and maneuver2 as the last one after
				// it.
				int maneuver1 = -1, maneuver2 = -1;
				for (int i = 0; i < this._deck.Count; i++) 
				{
					if (_deck [i].Type == IW_CardTypes.Maneuver) 
					{
						if (maneuver1 == -1)
							maneuver1 = i;
						else {
							maneuver2 = i;
						}
					}
				}
				// A Maneuver in the first five cards is swapped to index 5, and the second one to
				// index 6. The insert at index 0 then shifts them to 6 and 7.
				if (maneuver1 >= 0 && maneuver1 < 5 && this._deck.Count > 5) {
					var tempcard = this._deck [maneuver1];
					this._deck [maneuver1] = this._deck [5];
					this._deck [5] = tempcard;
				}
				if (maneuver2 >= 0 && maneuver2 < 5 && this._deck.Count > 6) {
					var tempcard = this._deck [maneuver2];
					this._deck [maneuver2] = this._deck [6];
					this._deck [6] = tempcard;
				}
				this._deck.Insert (0, CreateEphemeralCard (IW_CardTypes.Scout));
			} //IRONCLADWAR_START_GUIDE_ADJUSTMENT END 4
			else if (IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide89StartGame5) {
				int maneuver1 = -1, maneuver2 = -1;
				for (int i = 0; i < this._deck.Count; i++) 
				{
					if (_deck [i].Type == IW_CardTypes.Maneuver) 
					{
						if (maneuver1 == -1)
							maneuver1 = i;
						else {
							maneuver2 = i;
						}
					}
				}
				if (maneuver1 >= 0 && maneuver1 < 5 && this._deck.Count > 5) {
					var tempcard = this._deck [maneuver1];
					this._deck [maneuver1] = this._deck [5];
					this._deck [5] = tempcard;
				}
				if (maneuver2 >= 0 && maneuver2 < 5 && this._deck.Count > 6) {
					var tempcard = this._deck [maneuver2];
					this._deck [maneuver2] = this._deck [6];
					this._deck [6] = tempcard;
				}
				this._deck.Insert (0, CreateEphemeralCard (IW_CardTypes.InexperiencedRiflemen));
			}
			// The discard pile is cleared only after its cards have been copied into the deck.
			this._discardPile.Clear ();
		}

		private List<IW_CardType> _shuffledDeck = new List<IW_CardType> ();
		private List<CardSuit> _suitList = new List<CardSuit> ();
		private List<Tuple<List<IW_CardInstance>, int>> _shuffledAndRate = new List<Tuple<List<IW_CardInstance>, int>> ();
		private List<IW_CardInstance> _drawResult = new List<IW_CardInstance>();
		private List<IW_CardInstance> _listForAddCards = new List<IW_CardInstance>();

		/// <summary>
		/// Counts the distinct suits in every five-card window and adds the counts up. For suits A
		/// A B B C C, the windows give 3 + 3 = 6, and the loop stops when four cards remain. It
		/// empties the list it is given down to four items.
		/// </summary>
		private int RateDeckShuffling(List<IW_CardType> shuffledDeck)
		{
			int amountToCheck = 5;
			int result = 0;
			while(shuffledDeck.Count >= amountToCheck)
			{
				this._suitList.Clear ();
				for (int i = 0; i < amountToCheck; i++) {
					var suit = shuffledDeck [i].Suit;
					if (!this._suitList.Contains (suit)) {
						result++;
						this._suitList.Add (suit);
					}
				}
				shuffledDeck.RemoveAt (0);
			}
			return result;
		}
	}
}
