/*
 * Immutable pairing of a grid square with the trap animation manager for that square.
 */
using Impeller;

namespace IroncladWar
{
	public sealed class IW_TrapAndLocation
	{
		public readonly Index2 Location;
		public readonly IW_TrapAnimationManager Trap;

		public IW_TrapAndLocation(Index2 location, IW_TrapAnimationManager trap)
		{
			Location = location;
			Trap = trap;
		}
	}
}
