/*
 * Adapts an IDataReader to the list-field reader: Read advances the wrapped reader row by row,
 * GetValue formats the column named by the expression in the current row, and disposing closes the
 * reader.
 */
using System.Data;
using System.Globalization;

using SelleZo.Sequence.ComponentModel.Design;
using SelleZo.Sequence.Dynamic.Data;

namespace SelleZo.Sequence.Forms.HtmlView.Data
{
	sealed class DataReaderListFieldDataReader : ListFieldDataReader
	{
		private IDataReader reader;

		internal DataReaderListFieldDataReader(IDataReader reader, CultureInfo culture)
			: base(culture)
		{
			this.reader = reader;
		}

		internal override bool Read()
		{
			return reader.Read();
		}

		internal override string GetValue(string expression)
		{
			return FormatValue(reader[expression]);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				reader.Close();
			}
		}
	}
}
