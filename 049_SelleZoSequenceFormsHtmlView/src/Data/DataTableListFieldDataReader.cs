/*
 * Walks a DataTable's rows one Read at a time, formatting the named column of the current row.
 */
using System.Data;
using System.Globalization;

namespace SelleZo.Sequence.Forms.HtmlView.Data
{
	sealed class DataTableListFieldDataReader : ListFieldDataReader
	{
		private DataTable table;
		private int rowIndex;

		internal DataTableListFieldDataReader(DataTable table, CultureInfo culture)
			: base(culture)
		{
			this.table = table;
			// Starts before row 0, so the first Read moves to row 0; for a two-row table Read
			// returns true, true, then false.
			rowIndex = -1;
		}

		internal override bool Read()
		{
			rowIndex++;
			return rowIndex < table.Rows.Count;
		}

		internal override string GetValue(string expression)
		{
			return FormatValue(table.Rows[rowIndex][expression]);
		}
	}
}
