/*
 * Drives the program by script through the lobby's deck list and editor, then checks both the
 * printed screens and the reloaded profile. Each test builds a save folder with
 * TestGame.PastTheTutorial, may edit it through SavedProfile and Save, and plays a command list
 * with TestGame.Play. Screens are captured with show. Where a test must tell screens apart, it
 * adds next, which the host answers as an unknown command, and splits the output on that answer.
 */
namespace IroncladWar.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Impeller;
	using Xunit;

	public class DeckTests
	{
		/// <summary>
		/// This is the shared opening for the editor tests: from the lobby, open the deck list and
		/// tap create, which leaves a new deck with no cards open in the editor.
		/// </summary>
		static readonly string[] ToNewDeck = TestGame.ToLobby.Concat(new[] { "tap DeckListButton", "wait 2", "tap _createButton", "wait 2" }).ToArray();

		/// <summary>A player who has played the campaign's first five missions through the guide, as the program saves it.</summary>
		[Fact]
		public void ADeckCreatedSwipedFullAndSavedIsInTheReloadedProfileAndSelected()
		{
			string save = TestGame.PastTheTutorial();
			// Swipe right on the listed cards, in the editor's order, up to the copies owned, until the deck is full.
			var swipes = new List<string>();
			// left counts the cards still needed, and widget numbers the rows from 001. Math.Min
			// caps each row by what is still needed. For example, with owned counts 4, 4, 2 and 8
			// cards needed, row 001 gets 4 swipes, 002 gets 4 and 003 gets none.
			int left = IW_GameConstants.RequiredDeckSize, widget = 0;
			foreach (int owned in TestGame.SavedProfile(save).Slot.UnlockInfo.Values)
			{
				widget++;
				for (int n = Math.Min(owned, left); n > 0; n--, left--) swipes.Add(string.Format("drag CardQuantityWidget({0:000}) 60 0", widget));
			}
			swipes.Add("drag CardQuantityWidget(001) 60 0"); // all its copies are in: refused
			string screens = TestGame.Play(save, ToNewDeck.Concat(swipes).Concat(new[] { "show", "tap _saveDeckButton", "wait 2", "tap SelectButton", "wait 2", "show" }).ToArray());

			IW_Profile profile = TestGame.SavedProfile(save);
			var deck = profile.Slot.GetDecks().Single();
			Assert.Equal(IW_GameConstants.RequiredDeckSize, deck.Item2.Cards.Count);
			Assert.All(deck.Item2.Cards.GroupBy(card => card), copies => Assert.True(copies.Count() <= profile.Slot.UnlockInfo[copies.Key]));
			Assert.Equal(DeckValidationStatus.Valid, deck.Item2.Validate(SteamID.CurrentPlayer));
			Assert.Equal(deck.Item1, profile.Slot.SelectedDeck.Value);
			string lobby = screens.Split("LobbyWidget/", 2)[1];
			Assert.Contains("_deckName \"" + deck.Item2.Name + "\"", lobby);
			Assert.DoesNotContain("_reason1", lobby);
		}

		[Fact]
		public void AnInvalidDecksSaveAsksWithItsReasonAndContinuingToEditSavesNothing()
		{
			string save = TestGame.PastTheTutorial();
			// One swipe leaves the deck RequiredDeckSize - 1 cards short, and the save prompt must
			// name that count. Cancelling and then discarding must leave the saved profile with no
			// deck.
			string screens = TestGame.Play(save, ToNewDeck.Concat(new[] { "drag CardQuantityWidget(001) 60 0", "tap _saveDeckButton", "wait 1", "show", "tap _buttonCancel", "wait 1", "tap _discardChangesButton", "wait 2" }).ToArray());
			Assert.Contains(string.Format("卡牌缺少 {0} 张卡牌。", IW_GameConstants.RequiredDeckSize - 1), screens);
			Assert.Empty(TestGame.SavedProfile(save).Slot.GetDecks());
		}

		[Fact]
		public void RenameDuplicateAndDeleteThenExitClearsAnInvalidSelection()
		{
			// A valid deck, listed after the invalid one that is selected.
			var valid = new[] { IW_CardTypes.PrototypeChassis, IW_CardTypes.LightChassis, IW_CardTypes.Revolver, IW_CardTypes.RifledMusket, IW_CardTypes.Scout }.SelectMany(card => Enumerable.Repeat(card, 4));
			string save = TestGame.PastTheTutorial(selectedDeck: new IW_Deck { Name = "Valid", Cards = valid.ToList() });
			IW_Profile withOld = TestGame.SavedProfile(save);
			// This adds a second deck of one card, named Old, and selects it, so the run starts
			// with an invalid deck selected.
			withOld.Slot.SelectedDeck = withOld.Slot.CreateDeck();
			withOld.Slot.UpdateDeck(withOld.Slot.SelectedDeck.Value, new IW_Deck { Name = "Old", Cards = { IW_CardTypes.PrototypeChassis } });
			withOld.Save();
			// The first next splits the output into the screen after rename and duplicate and the
			// screen after the delete.
			string[] screens = TestGame.Play(save, TestGame.ToLobby.Concat(new[] { "tap DeckListButton", "wait 2", "tap RenameButton", "type Iron Fist", "wait 1", "tap DuplicateButton", "wait 1", "show", "next", "tap UI_Deck(Clone)/DeleteButton", "wait 1", "show", "tap _exitButton", "wait 2" }).ToArray()).Split("unknown command: next");
			Assert.Contains("DeckName [tap] \"Iron Fist (Copy)\"", screens[0]);
			// The list is rebuilt on its tiles: the valid deck's tile, which showed an invalid deck, shows no reason.
			Assert.Contains("DeckName#2 [tap] \"Valid\"", screens[1]);
			Assert.Single(Regex.Matches(screens[1], "/Message(#\\d)? \""));
			IW_Profile profile = TestGame.SavedProfile(save);
			// The names are compared in sorted order. After exit, only the renamed deck and Valid
			// remain, and nothing is selected.
			Assert.Equal(new[] { "Iron Fist", "Valid" }, profile.Slot.GetDecks().Select(deck => deck.Item2.Name).OrderBy(name => name));
			Assert.False(profile.Slot.SelectedDeck.HasValue);
		}

		[Fact]
		public void TappingACardOpensItsDetailsAndBackClosesThem()
		{
			string screens = TestGame.Play(TestGame.PastTheTutorial(), ToNewDeck.Concat(new[] { "tap CardQuantityWidget(001)", "wait 1", "show", "tap CardDetailWidget/_back", "wait 1", "show" }).ToArray());
			// Shown open on the first screen only.
			Assert.Single(Regex.Matches(screens, "CardDetailWidget/_back"));
			Assert.Contains("CardDetailWidget/_description1", screens);
		}
	}
}
