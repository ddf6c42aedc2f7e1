/*
 * Story archetype holding a music fade-out flag and a content ID; its derivation and validation
 * steps do nothing.
 */
using Impeller;
using ProtoBuf;

namespace IroncladWar {
	public sealed class IW_StoryType : IW_IArchetype {
		public bool FadeOutMusicWhileViewing;
		
		#region IW_IArchetype implementations
		public IW_ContentID ContentID { get; set; }
		
		public void CalculateDerivedValues ()
		{
		}

		public void Validate ()
		{
		}	
		#endregion
	}
}
