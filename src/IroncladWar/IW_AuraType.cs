using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// A timed effect on a unit: Type says what it does (read by IW_MarcherAspect), Magnitude how
	/// much, Duration how many aura updates it lasts; a type that Stacks adds a new instance on
	/// each activation instead of refreshing the one present.
	/// </summary>
	public sealed class IW_AuraType : IW_IArchetype
	{
		public AuraEffect Type;
		public int Magnitude;
		public int Duration = 1;
		public bool Stacks;

		public IW_ContentID ContentID { get; set; }
		public void CalculateDerivedValues() { }
		public void Validate() { }
	}
}
