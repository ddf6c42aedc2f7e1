using ProtoBuf;

namespace IroncladWar
{
	/// <summary>
	/// One aura active on a unit, counting down its remaining turns.
	/// </summary>
	[ProtoContract(SkipConstructor = true)]
	public sealed class IW_AuraInstance
	{
		[ProtoMember(1)] public IW_AuraType Type;
		[ProtoMember(2)] public int TurnsRemaining;

		public IW_AuraInstance(IW_AuraType type)
		{
			Type = type;
			TurnsRemaining = type.Duration;
		}
	}
}
