namespace SelleZo.Sequence.Studio
{
	/// <summary>
	/// The callers' text.NVL(alternative) on posted values: the text read as the alternative's type, or the alternative
	/// when the text is null or empty (as Util.NVL does; text that does not parse throws).
	/// </summary>
	public static class StringExtensions
	{
		public static bool NVL(this string value, bool altValue)
		{
			return Util.NVL(value, altValue);
		}

		public static int NVL(this string value, int altValue)
		{
			return Util.NVL(value, altValue);
		}
	}
}
