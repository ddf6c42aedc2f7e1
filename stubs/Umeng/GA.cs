// Stand-in for Umeng's game analytics (GA): every call is accepted and nothing is sent.
namespace Umeng
{
	public static class GA
	{
		public enum PaySource { 支付宝 }
		public static void StartLevel(string level) { }
		public static void FinishLevel(string level) { }
		public static void FailLevel(string level) { }
		public static void Pay(double cash, PaySource source, double coin) { }
		public static void Use(string item, int amount, double price) { }
	}
}
