/*
 * Inspector-set holder for two labels, a dialog pivot and the timing, easing and display-duration
 * settings of a bubble scale tween; it has no behavior of its own.
 */
using UnityEngine;
using System.Xml.Serialization;
using Impeller;

namespace IroncladWar
{
	public class IroncladWar_MarcherHint : MonoBehaviour
	{
		public UILabel Text1;
		public UILabel Text2;
		public Transform DialogPivot;
		public float BubbleTwnScaleTime = 0.2f;
		public LeanTweenType BubbleTwnScaleType = LeanTweenType.easeOutBack;
		
		public float ShowTime = float.MaxValue;
	}
}
