/*
 * Serializable trap snapshot: its type, an integer state, an optional owning team and the right
 * team's faction, which defaults to South.
 */
using ProtoBuf;
using Impeller;

namespace IroncladWar
{
	[ProtoContract]
	public sealed class IW_TrapState
	{
		[ProtoMember(1)] public IW_TrapType Type;
		[ProtoMember(2)] public int State;
		[ProtoMember(3)] public Maybe<TeamChoice> Team = Maybe<TeamChoice>.Nothing;
		[ProtoMember(4)] public TrapOwner RightTeamFaction = TrapOwner.South;
	}
}
