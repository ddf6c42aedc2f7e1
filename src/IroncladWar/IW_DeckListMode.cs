/*
 * Shows the deck list full screen. BuildScene, not the constructor, gives the list widget this
 * state's callbacks. Update switches to the deck editor once a deck has been picked for editing.
 */
using System;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
  /// <summary>
  /// Full-screen wrapper around <see cref="IW_DeckListWidget" />.
  /// </summary>
  public sealed class IW_DeckListMode : IProgramState
  {
    private Maybe<IProgramState> nextProgramState = Maybe.Nothing;

    void IProgramState.BuildScene()
    {
      Sounds.UI.PaperShuffle.All.PlayRandom();
      IW_Creator.Instance().DeckListWidget.Init(this.Action_EditDeck, this.Action_Exit, false);
    }

    ProgramStateCommand IProgramState.Update(Double elapsedSeconds)
    {
      if (nextProgramState.HasValue)
      {
        return ProgramStateCommand.TransitionTo(nextProgramState.Value);
      }

      return ProgramStateCommand.Continue();
    }

    private void Action_EditDeck(IW_Deck deckToEdit, Action<IW_Deck> useSelectedDeck)
    {
      // The editor state sets up the edit widget when it is constructed, which happens here.
      this.nextProgramState = new IW_DeckEditMode(deckToEdit, useSelectedDeck);
    }

    private void Action_Exit()
    {
    }
  }
}
