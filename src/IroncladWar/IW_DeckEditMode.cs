/*
 * Runs the deck editor full screen. The constructor gives the edit widget Action_Exit as its exit
 * callback. Update returns Continue until that callback stores a deck list state, then returns a
 * transition to it.
 */
using System;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
  /// <summary>
  /// Full-screen wrapper around <see cref="IW_DeckEditWidget" />.
  /// </summary>
  public sealed class IW_DeckEditMode : IProgramState
  {
    private Maybe<IProgramState> nextProgramState = Maybe.Nothing;

    public IW_DeckEditMode(IW_Deck deckToEdit, Action<IW_Deck> useSelectedDeck)
    {
      IW_Creator.Instance().DeckEditWidget.Init(deckToEdit, useSelectedDeck, this.Action_Exit);
    }

    void IProgramState.BuildScene()
    {
      Sounds.UI.PaperShuffle.All.PlayRandom();
    }

    ProgramStateCommand IProgramState.Update(Double elapsedSeconds)
    {
      if (nextProgramState.HasValue)
      {
        return ProgramStateCommand.TransitionTo(nextProgramState.Value);
      }

      return ProgramStateCommand.Continue();
    }

    private void Action_Exit()
    {
      // Showing the list widget before hiding the editor keeps one of them on screen.
      this.nextProgramState = new IW_DeckListMode();
      IW_Creator.Instance().DeckListWidget.gameObject.SetActive(true);
      IW_Creator.Instance().DeckEditWidget.gameObject.SetActive(false);
    }
  }
}
