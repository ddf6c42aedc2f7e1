/*
 * Once Init activates the widget, it redraws a bar up to 90 pixels wide each frame, showing the
 * battlefield's turn number as a share of turnsToCount.
 */
using Impeller;
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_RepairCounterWidget : MonoBehaviour
	{
		public UISprite bar;

		private IW_BattlefieldMirror battlefield;

		private int turnsToCount;

		public void Init(IW_BattlefieldMirror battlefield, int turnsToCount)
		{
			base.gameObject.SetActive(true);
			this.battlefield = battlefield;
			this.turnsToCount = turnsToCount;
		}

		private void Update()
		{
			// For example, turn 3 of 6 gives 0.5 and a width of 45; the ratio is clamped to 0..1,
			// so the width never exceeds 90.
			bar.width = (int)(90f * Impeller.Utility.Clamp(0f, 1f, (float)battlefield.CurrentTurnProgress.TurnNumber / (float)turnsToCount));
		}
	}
}
