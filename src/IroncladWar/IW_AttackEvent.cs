using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// A hit on the square Target: damages (or, when negative, heals) the unit there and applies
	/// AurasApplied to it; an empty square only plays HitAnimation.
	/// </summary>
	public sealed class IW_AttackEvent : IW_BattlefieldEvent
	{
		public Index2 Target;
		public int Damage;
		public Animation HitAnimation = Animation.UnitHitGenerically;
		public Maybe<IW_Entity> Attacker = Maybe.Nothing;
		public Maybe<TeamChoice> InflictingTeam = Maybe.Nothing;
		public IW_AuraType[] AurasApplied = new IW_AuraType[0];
		public bool BypassArmorAndInvulnerability;
		public Maybe<int> ReloadDuration = Maybe.Nothing;
		public bool SetsUnitsOnFire;

		public override string DebuggerDescription
		{
			get { return string.Format("attack {0} for {1}", Target, Damage); }
		}
	}
}
