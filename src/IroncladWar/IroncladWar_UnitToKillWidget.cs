/*
 * Shows the objective text naming the unit to destroy, and activates itself when set.
 */
using UnityEngine;

namespace IroncladWar
{
	public class IroncladWar_UnitToKillWidget : MonoBehaviour
	{
		/// <summary>
		/// 显示消灭的单位的文字
		/// </summary>
		public UILabel text;

		public void Init(string strText)
		{
			gameObject.SetActive(true);
			text.text = strText;
		}
	}
}
