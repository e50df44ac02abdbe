using System;
using System.Data;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// One row of a <see cref="DbTableDataView"/>; a missing column or a database null reads as null.
	/// </summary>
	public sealed class DbTableDataRowView
	{
		private readonly DataRowView row;

		public DbTableDataRowView(DataRowView row)
		{
			this.row = row;
		}

		public object this[string column] => Field(column);

		public object Field(string column)
		{
			if (!row.DataView.Table.Columns.Contains(column))
				return null;
			object value = row[column];
			return value == DBNull.Value ? null : value;
		}

		public static explicit operator DbTableDataRowView(DataRowView row)
		{
			return row == null ? null : new DbTableDataRowView(row);
		}
	}
}
