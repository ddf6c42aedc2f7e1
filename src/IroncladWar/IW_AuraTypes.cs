namespace IroncladWar
{
	public static class IW_AuraTypes
	{
		/// <summary>
		/// Keys passed to RegisterFlavor; their numbering must stay stable.
		/// </summary>
		public enum ID
		{
			Invalid,
			AddArmor,
			DmitryShield,
			JagerDamageBonus,
		}

		// Renewed by its trap at each attack phase, so one aura update ends it.
		public static readonly IW_AuraType AddArmor = new IW_AuraType { Type = AuraEffect.Armored, Duration = 1 };

		// Lasts until the shield generators deactivate it.
		public static readonly IW_AuraType DmitryShield = new IW_AuraType { Type = AuraEffect.Invulnerable, Duration = int.MaxValue };

		// Granted in the move phase; survives the next aura update so it counts in one attack phase.
		public static readonly IW_AuraType JagerDamageBonus = new IW_AuraType { Type = AuraEffect.ModifyDamage, Magnitude = 1, Duration = 2 };

		public static void Load()
		{
			IW_Archetypes.RegisterFlavor(Archetype.Aura, ID.AddArmor, AddArmor);
			IW_Archetypes.RegisterFlavor(Archetype.Aura, ID.DmitryShield, DmitryShield);
			IW_Archetypes.RegisterFlavor(Archetype.Aura, ID.JagerDamageBonus, JagerDamageBonus);
		}
	}
}
