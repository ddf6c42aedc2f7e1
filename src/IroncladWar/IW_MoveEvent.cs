/*
 * Battlefield event naming a marcher and the Index2 offset it moves by.
 */
using Impeller;

namespace IroncladWar
{
	public sealed class IW_MoveEvent : IW_BattlefieldEvent
	{
		public override string DebuggerDescription
		{
			get { return string.Format("move by {0}", Movement); }
		}
		
		public IW_Entity Marcher;
		public Index2 Movement;
	}
}
