/*
 * One trap animation entry: a sprite animatable, its battlefield layer and the time it starts.
 * Because the constructor is private, a differently timed entry comes from WithStartTime as a new
 * copy.
 */
using Impeller;

namespace IroncladWar
{
	public struct IW_TrapAnimation
	{
		public readonly IAnimatable<Sprite> Animation;
		public readonly float StartTime;
		public readonly BattlefieldLayer Layer;

	
		private IW_TrapAnimation(IAnimatable<Sprite> animation, BattlefieldLayer layer, float startTime)
		{
			Animation = animation;
			Layer = layer;
			StartTime = startTime;
		}

		public IW_TrapAnimation WithStartTime(float startTime)
		{
			return new IW_TrapAnimation(Animation, Layer, startTime);
		}
	}
}
