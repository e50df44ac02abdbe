/*
 * Adapts an IMethodDataReader to the list-field reader, advancing with MoveNext and formatting
 * either the current item or one of its members.
 */
using System;
using System.Globalization;

using SelleZo.Sequence.Dynamic.Data;

namespace SelleZo.Sequence.Forms.HtmlView.Data
{
	sealed class MethodReaderListFieldDataReader : ListFieldDataReader
	{
		private IMethodDataReader reader;

		internal MethodReaderListFieldDataReader(IMethodDataReader reader, CultureInfo culture)
			: base(culture)
		{
			this.reader = reader;
		}

		internal override bool Read()
		{
			return reader.MoveNext();
		}

		internal override string GetValue(string expression)
		{
			// A null or empty expression formats the whole current item, not a member.
			if (String.IsNullOrEmpty(expression))
			{
				return FormatValue(reader.Item);
			}

			return FormatValue(reader.GetMemberValue(expression));
		}
	}
}
