namespace Host
{
	using System;

	/// <summary>The start: does the engine's part for the game (filled by the start's issue).</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("Ironclad War host");
			return 0;
		}
	}
}
