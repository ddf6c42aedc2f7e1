/*
 * Runs the deck list as a program state while the player stays in a multiplayer lobby. Each Update
 * pumps the server proxy with this object as its client channel and returns to the lobby if the
 * host starts the game. The callbacks passed to the list widget store the next state: the lobby
 * deck editor or the lobby itself. Update then returns that state as a transition. A host
 * disconnect moves straight to the title screen.
 */
using System;
using UnityEngine;
using Impeller;

namespace IroncladWar
{
  /// <summary>
  /// Like <see cref="IW_DeckListMode" />, but controls for leaving a lobby are being handed.
  /// </summary>
  public sealed class IW_DeckListInLobbyMode : IProgramState, IW_IClientChannel
  {
    private readonly IW_IServerProxy serverProxy;
    private readonly IW_PartyState partyState;
    private Maybe<IProgramState> nextProgramState = Maybe.Nothing;
    private readonly Maybe<CardFaction[]> defaultFactions;
    private readonly bool selectingSecondDeck;

    public IW_DeckListInLobbyMode(IW_IServerProxy serverProxy, IW_PartyState partyState, Maybe<CardFaction[]> defaultFactions, bool selectingSecondDeck)
    {
      this.serverProxy = serverProxy;
      this.partyState = partyState;
      this.defaultFactions = defaultFactions;
      this.selectingSecondDeck = selectingSecondDeck;

      // The selecting-second-deck flag is passed to the list widget and is also carried into every
      // state this one creates.
      IW_Creator.Instance().DeckListWidget.Init(this.Action_EditDeck, this.Action_Exit, this.selectingSecondDeck);
    }

    void IProgramState.BuildScene()
    {
      Sounds.UI.PaperShuffle.All.PlayRandom();
    }

    ProgramStateCommand IProgramState.Update(Double elapsedSeconds)
    {
      // Pumping the proxy first lets HostLeft and the host-start flag update the state before the
      // checks below.
      this.serverProxy.Update(elapsedSeconds, this, this.partyState);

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

    /// <summary>
    /// Unlike the lobby deck editor, which only records this, the list leaves for the title screen
    /// on the next Update.
    /// </summary>
    void IW_IClientChannel.HostLeft()
    {
      this.nextProgramState = new IW_TitleState();
    }

    void IW_IClientChannel.LocalPlayerWantsToJoinLobby(SteamLobby lobby)
    {
      // Only leaves the current lobby; the state stays as it is.
      this.serverProxy.Leave();
    }

    private void Action_EditDeck(IW_Deck deckToEdit, Action<IW_Deck> useSelectedDeck)
    {
      this.nextProgramState = new IW_DeckEditInLobbyMode(this.serverProxy, this.partyState, deckToEdit, useSelectedDeck, this.defaultFactions, this.selectingSecondDeck);
    }

    private void Action_Exit()
    {
      IW_Creator.Instance().DeckListWidget.gameObject.SetActive(false);
      // Returns to the lobby with the same proxy and party state.
      this.nextProgramState = new IW_LobbyMode(this.serverProxy, this.partyState, false, Maybe.Nothing);
    }

    private void Action_SendChat(String message)
    {
      this.serverProxy.Send(new IW_LobbyServerMessage.SendChatMessage { Message = message });
    }
  }
}
