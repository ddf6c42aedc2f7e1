/*
 * Drives a mortar trap's barrel and fuse through its capture, load and fire animation steps, and
 * computes the barrel angle from the mortar's square. The aim point lies 60 units beyond a screen
 * edge at the square's own Y: past the right edge for LeftTeam and past the left edge otherwise.
 * The shot is assumed to leave at FireSpeed.
 */
using System;
using Impeller;

namespace IroncladWar
{
	public static class IW_MortarAnimation
	{
		private const float FireSpeed = 1850.0f;
		private const float BallTravelTime = 0.75f;
		private const float CaptureTime = 0.35f;
		private static readonly HotspotID HotspotCannonBase = new HotspotID("HOTSPOT_Cannon");

		public static void BuildCapture1(Index2 mortarSquare, TeamChoice owningTeam,
			IroncladWar_TrapMortar trapMortar, bool fromIdle)
		{
			// reset the cannon based on which team owns it
			var yInvert = owningTeam == TeamChoice.LeftTeam ? -1f : 1f;
			// For example, a RightTeam mortar 925 units right of its target gets acos(-0.5) = 120
			// degrees and a z rotation of (120 - 90) × 1 = 30. A LeftTeam mortar 925 units left of
			// its target gets 180 - 60 = 120 degrees and (120 - 90) × -1 = -30, and its barrel is
			// mirrored by the -1 X scale.
			var cannonAngle = (Degrees)IW_MortarAnimation.GetCannonAngle(mortarSquare, owningTeam);
			var zRotation = ((float)cannonAngle - 90) * yInvert;
			// Only a capture from idle claims the mortar. Otherwise ownership is cleared and the
			// barrel's scale, rotation and fuse return to neutral.
			if (fromIdle) {
				trapMortar.OwnTeam = owningTeam;
				trapMortar.barrelTrans.localScale = new UnityEngine.Vector3(yInvert, 1f, 1f);
				LeanTween.rotate(trapMortar.barrelGo, new UnityEngine.Vector3(0, 0, zRotation), 0.3f);
				trapMortar.PlayAnimator(IroncladWar_TrapMortar.AnimatorType.Fuse, "FuseShow");
			} else {
				// fast forward - the tower isn't yours
				trapMortar.OwnTeam = Maybe.Nothing;
				trapMortar.fuseBurnGo.SetActive(false);
				trapMortar.barrelTrans.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				LeanTween.rotate(trapMortar.barrelGo, new UnityEngine.Vector3(0, 0, 0), 0.3f);
				trapMortar.PlayAnimator(IroncladWar_TrapMortar.AnimatorType.Fuse, "FuseHide");
			}
		}

		public static void BuildLoad1(IroncladWar_TrapMortar trapMortar)
		{
			trapMortar.fuseBurnGo.SetActive(true);
			trapMortar.PlayAnimator(IroncladWar_TrapMortar.AnimatorType.FuseBurn, "FuseBurn");
		}

		public static void BuildFire1(IroncladWar_TrapMortar trapMortar)
		{
			trapMortar.fuseBurnGo.SetActive(false);
			trapMortar.PlayAnimator(IroncladWar_TrapMortar.AnimatorType.Fuse, "FuseShow");
			trapMortar.PlayAnimator(IroncladWar_TrapMortar.AnimatorType.Barrel, "BarrelShakeAndFire");
		}

		private static Radians GetCannonAngle(Index2 mortarSquare, TeamChoice owningTeam) {
			var startPos = BattlefieldWidget.GetCenterOfSquare(mortarSquare);
			var target = GetTarget(startPos, owningTeam);
			// this equation was derived from the equation of the trajectory by
			// replacing t with target.X / horizontal velocity
			var radianAngle = (Radians)Math.Acos((target.X - startPos.X) / FireSpeed);
			return owningTeam == TeamChoice.LeftTeam ? MathHelper.Pi - radianAngle : radianAngle;
		}

		private static Vector2 GetInitialVelocity(Index2 mortarSquare, TeamChoice owningTeam) {
			var radianAngle = GetCannonAngle(mortarSquare, owningTeam);
			// Undoes the LeftTeam mirror so the cosine uses the raw acos angle. The x component
			// then equals target.X - startPos.X.
			if (owningTeam == TeamChoice.LeftTeam) {
				radianAngle = MathHelper.Pi - radianAngle;
			}
			return new Vector2(FireSpeed * (float)Math.Cos((float)radianAngle),
							   -FireSpeed * (float)Math.Sin((float)radianAngle));
		}

		private static Vector2 GetTarget(Vector2 startPos, TeamChoice owningTeam) {
			// Horizontally go offscreen on the respective sides.
			return new Vector2(owningTeam == TeamChoice.LeftTeam ?
				IW_GameGlobal.LogicalScreenSize.I + 60 : -60, startPos.Y);
		}
	}
}
