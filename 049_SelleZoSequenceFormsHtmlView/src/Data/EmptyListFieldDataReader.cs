/*
 * A list-field reader with no rows: Read always returns false, and GetValue formats a null value
 * whatever expression is asked for.
 */
using System.Globalization;

namespace SelleZo.Sequence.Forms.HtmlView.Data
{
	sealed class EmptyListFieldDataReader : ListFieldDataReader
	{
		internal EmptyListFieldDataReader(CultureInfo culture)
			: base(culture)
		{
		}

		internal override bool Read()
		{
			return false;
		}

		internal override string GetValue(string expression)
		{
			return FormatValue(null);
		}
	}
}
