using Impeller;

namespace IroncladWar {
/// <summary>
/// An IArtificialPlayer who does absolutely nothing.
/// </summary>
public sealed class IW_IdlePlayer : IW_IArtificialPlayer {
	/// <summary>
	/// Both methods do nothing, so an AI using this player never plays cards or reacts to phases.
	/// </summary>
	public void Think(bool allowedToPlayCards, IW_IPlayerCommands availableActions, IBattlefieldQueries battlefield, IW_IPlayerQueries player) { }
	public void ReactPhaseStart(IBattlefieldQueries battlefield, IW_IPlayerQueries player) { }
}
}
