using UnityEngine;

namespace IroncladWar
{
    // Updates the current program state and runs the transitions between program states.
    public sealed class ProgramStateMachine
    {
        // Call this method once per frame/main loop and it will take care of transitioning between program states and kicking
        // off their BuildScene() methods.
        //
        // When the current program state asks to end the program, KeepRunning becomes false.
        public void Update(double elapsedSeconds)
        {
            // During transitions, we do not update the program state, so that the transition behavior provided by the 
            // program state doesn't get stepped on.
            if(this.currentTransition.HasValue) {
                // Progress is a fraction of the duration. For example, with a 0.5s duration and
                // 0.1s frames, it reaches 1 after 5 updates.
                this.transitionProgress += (float)elapsedSeconds / this.currentTransition.Value.Duration;

                // Stop transitioning after we've exceeded the duration.
                if(this.transitionProgress >= 1.0f) {
                    this.currentTransition = Impeller.Maybe.Nothing;
                }
            }
            else {
                // The new state is built before the transition begins and receives no Update until
                // the transition ends.
                var result = currentProgramState.Update(elapsedSeconds);
                if(result.Command == ProgramStateCommand.CommandType.TransitionTo) {
                    SetNewProgramState(result.NextState, result.TransitionEffect);
                }
                else if(result.Command == ProgramStateCommand.CommandType.EndProgram) {
                    KeepRunning = false;
                }
            }
        }

        public ProgramStateMachine(IProgramState initialState)
        {
            KeepRunning = true;
            // Must come after KeepRunning is set, because the initial state's BuildScene runs
            // here.
            SetNewProgramState(initialState, Impeller.Maybe.Nothing);
        }

        // Gets or sets whether you should quit or not. By default true. Program state must request this to be false
        // in order for this machine to terminate.
        public bool KeepRunning { get; set; }

        public void SetNewProgramState(IProgramState newState, Impeller.Maybe<Impeller.ITransition> transitionEffect)
        {
            currentProgramState = newState;
            // BuildScene runs for every new state, immediately at the switch.
            newState.BuildScene();

            // With no effect, any transition already running is left in place rather than cleared.
            if(transitionEffect.HasValue) {
                currentTransition = transitionEffect;
                transitionProgress = 0.0f;
            }
        }

        private IProgramState currentProgramState;
        private float transitionProgress;
        private Impeller.Maybe<Impeller.ITransition> currentTransition = Impeller.Maybe.Nothing;
    }
}
