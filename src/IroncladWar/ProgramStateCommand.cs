namespace IroncladWar
{
    // Return this type from `IProgramState.Update()`. When it returns, describes the commands to enact on the state
    // machine.
    public sealed class ProgramStateCommand
    {
        public enum CommandType
        {
            Continue,
            TransitionTo,
            EndProgram
        }
        
        // Client code should use the factory methods.
        private ProgramStateCommand(CommandType command, IProgramState nextState, Impeller.Maybe<Impeller.ITransition> transitionEffect)
        {
            Command = command;
            NextState = nextState;
            TransitionEffect = transitionEffect;
        }

        public readonly CommandType Command;
        public readonly IProgramState NextState;
        public readonly Impeller.Maybe<Impeller.ITransition> TransitionEffect;
        
        // Return this object to let the current program state to stay in play and continue updating.
        public static ProgramStateCommand Continue()
        {
            // NextState is null for Continue and EndProgram; only TransitionTo sets it.
            return new ProgramStateCommand(CommandType.Continue, null, Impeller.Maybe.Nothing);
        }

        // Return this object to request a new program state.
        public static ProgramStateCommand TransitionTo(IProgramState nextState)
        {
            // No effect means the state machine switches immediately, with no transition time.
            return new ProgramStateCommand(CommandType.TransitionTo, nextState, Impeller.Maybe.Nothing);
        }

        // Transitions to the next state with a transition effect applied.
        public static ProgramStateCommand TransitionTo(IProgramState nextState, Impeller.ITransition transitionEffect)
        {
            return new ProgramStateCommand(CommandType.TransitionTo, nextState, Impeller.Maybe.Just(transitionEffect));
        }
        
        // Return this object to quit the game.
        public static ProgramStateCommand EndProgram()
        {
            return new ProgramStateCommand(CommandType.EndProgram, null, Impeller.Maybe.Nothing);
        }
    }
}
