/*
 * Builds a ProgramStateMachine from an initial state and passes each update's elapsed seconds to
 * it until KeepRunning turns false. After that, every update is skipped.
 */
using Impeller;
using UnityEngine;

namespace IroncladWar {
/// <summary>
/// Impeller application.
/// </summary>
public sealed class IW_ImpellerApp {
  public ProgramStateMachine
      ProgramStateMachine;

  public IW_ImpellerApp(IProgramState initialState) {
    ProgramStateMachine = new ProgramStateMachine(initialState);
  }

  public void OnUpdate(double elapsedSeconds) {
    if (!ProgramStateMachine.KeepRunning) { return; }
    ProgramStateMachine.Update(elapsedSeconds);
  }
}
}
