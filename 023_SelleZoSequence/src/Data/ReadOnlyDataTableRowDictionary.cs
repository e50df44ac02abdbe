using System.Data;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Read-only view of one data table row, read by column name in expressions.
	/// </summary>
	public sealed class ReadOnlyDataTableRowDictionary
	{
		private readonly DataRow row;

		internal ReadOnlyDataTableRowDictionary(DataRow row)
		{
			this.row = row;
		}

		public object this[string columnName]
		{
			get { return row[columnName]; }
		}
	}
}
