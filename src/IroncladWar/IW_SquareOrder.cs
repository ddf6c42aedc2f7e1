using Impeller;

namespace IroncladWar
{
	public class IW_SquareOrder
	{
		public IW_SquareOrder ()
		{
		}
		
		public static int GetOrder(int orderInSquare, Index2 square)
		{
			return (orderInSquare << 4)
				| ((15 & square.I))
				| ((15 & square.J) << 11);
		}
	}
}
