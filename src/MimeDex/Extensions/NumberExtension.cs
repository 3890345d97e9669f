namespace MimeDex.Extensions
{
	public static class NumberExtension
	{
		/// <summary>
		/// Returns true if the number is even.
		/// </summary>
		public static bool IsEven(this int number)
		{
			// With C# remainder, negative odd numbers give -1, which is still non-zero, so both
			// checks hold for negatives.
			return number % 2 == 0;
		}
		
		/// <summary>
		/// Returns true if the number is odd.
		/// </summary>
		public static bool IsOdd(this int number)
		{
			return number % 2 != 0;
		}
	}
}
