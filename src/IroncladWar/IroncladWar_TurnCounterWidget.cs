/*
 * Shows a caption and a remaining-turn count, recomputed every frame from the battlefield's
 * current turn.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_TurnCounterWidget : MonoBehaviour
	{
		public UILabel title;

		public UILabel remainTurn;

		private int turnsToCount;

		private IW_BattlefieldMirror battlefield;

		public void Init(IW_BattlefieldMirror battlefield, string caption, int turnsToCount)
		{
			gameObject.SetActive(true);
			this.battlefield = battlefield;
			title.text = caption;
			this.turnsToCount = turnsToCount;
		}

		private void Update()
		{
			// With turnsToCount 10, it shows 10 on turn 1 and 7 on turn 4; the Min caps the value
			// at turnsToCount for turn 0.
			var num = System.Math.Min(turnsToCount, turnsToCount - battlefield.CurrentTurnProgress.TurnNumber + 1);
			remainTurn.text = num.ToString();
		}
	}
}
