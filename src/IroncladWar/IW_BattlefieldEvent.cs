/*
 * Abstract base for battlefield events, each supplying a debugger description.
 */
using Impeller;

namespace IroncladWar {
	public abstract class IW_BattlefieldEvent {
		public abstract string DebuggerDescription { get; }
	}
}
