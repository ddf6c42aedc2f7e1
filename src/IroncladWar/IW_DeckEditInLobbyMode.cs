/*
 * Runs the deck editor as a program state while the player stays in a multiplayer lobby. Each
 * Update pumps the server proxy with this object as its client channel, and leaves the editor if
 * the host starts the game. Action_Exit only chooses the next state; Update returns it as a
 * transition on that frame or the next. A host disconnect is just recorded, and it sends the exit
 * to the title screen instead of back to the lobby deck list.
 */
using System;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
  /// <summary>
  /// Like <see cref="IW_DeckEditMode" />, but controls for leaving a lobby are being handed.
  /// </summary>
  public sealed class IW_DeckEditInLobbyMode : IProgramState, IW_IClientChannel
  {
    private readonly IW_IServerProxy serverProxy;
    private readonly IW_PartyState partyState;
    private Boolean hostHasDisconnected;
    private Maybe<IProgramState> nextProgramState = Maybe.Nothing;
    private readonly Maybe<CardFaction[]> defaultFactions;
    private readonly bool selectingSecondDeck;

    public IW_DeckEditInLobbyMode(IW_IServerProxy serverProxy, IW_PartyState partyState, IW_Deck deckToEdit,
                                  Action<IW_Deck> useSelectedDeck, Maybe<CardFaction[]> defaultFactions, Boolean selectingSecondDeck)
    {
      this.serverProxy = serverProxy;
      this.partyState = partyState;
      this.defaultFactions = defaultFactions;
      this.selectingSecondDeck = selectingSecondDeck;

      // The widget's own exit also calls Action_Exit, so both ways out choose the next state the
      // same way.
      IW_Creator.Instance().DeckEditWidget.Init(deckToEdit, useSelectedDeck, Action_Exit);
    }

    void IProgramState.BuildScene()
    {
      Sounds.UI.PaperShuffle.All.PlayRandom();
    }

    ProgramStateCommand IProgramState.Update(Double elapsedSeconds)
    {
      // The proxy is pumped first so the host-start and host-left flags checked below reflect this
      // frame's messages.
      this.serverProxy.Update(elapsedSeconds, this, this.partyState);

      // Action_Exit only sets nextProgramState and toggles widgets, so calling it here is followed
      // straight away by the transition below.
      if (this.partyState.HostIsTryingToStartTheGame)
      {
        this.Action_Exit();
      }

      if (nextProgramState.HasValue)
      {
        return ProgramStateCommand.TransitionTo(nextProgramState.Value);
      }

      return ProgramStateCommand.Continue();
    }

    void IW_IClientChannel.HostLeft()
    {
      if (!(this.hostHasDisconnected))
      {
        this.hostHasDisconnected = true;
      }
    }

    void IW_IClientChannel.LocalPlayerWantsToJoinLobby(SteamLobby lobby)
    {
    }

    private void Action_Exit()
    {
      if (this.hostHasDisconnected)
      {
        this.nextProgramState = new IW_TitleState();
      }
      else
      {
        // Passes on the default factions and second-deck flag so the list state keeps the same
        // lobby settings.
        this.nextProgramState = new IW_DeckListInLobbyMode(this.serverProxy, this.partyState, this.defaultFactions, this.selectingSecondDeck);
      }

      IW_Creator.Instance().DeckEditWidget.gameObject.SetActive(false);
      IW_Creator.Instance().DeckListWidget.gameObject.SetActive(true);
    }

    private void Action_SendChat(String message)
    {
      this.serverProxy.Send(new IW_LobbyServerMessage.SendChatMessage { Message = message });
    }
  }
}
