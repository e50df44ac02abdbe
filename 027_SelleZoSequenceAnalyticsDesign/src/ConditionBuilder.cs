using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// Which expressions a filter condition can take as its value (written between braces): the
	/// current time, or a date interval added to it, as the conditions editor offers them
	/// (DateAdd("Day", -30, Now())).
	/// </summary>
	internal static class ConditionBuilder
	{
		private static readonly Regex DateExpression = new Regex(
			@"^(Now\(\s*\)|DateAdd\(\s*""(Year|Quarter|Month|Week|Day|Hour|Minute|Second)""\s*,\s*[-+]?\d+\s*,\s*Now\(\s*\)\s*\))$",
			RegexOptions.IgnoreCase);

		internal static bool CanUseExpressionValue(string expression)
		{
			return DateExpression.IsMatch(expression);
		}
	}
}
