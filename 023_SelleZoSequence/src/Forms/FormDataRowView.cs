using System;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// One stored row of a form; a missing column or a database null reads as null.
	/// </summary>
	public sealed class FormDataRowView
	{
		private readonly FormDataView owner;
		private readonly DataRowView row;
		private readonly DataKey uniqueKey;

		internal FormDataRowView(FormDataView owner, DataRowView row, string[] keyFields)
		{
			this.owner = owner;
			this.row = row;
			this.uniqueKey = new DataKey(keyFields.Select(k => new DataKeyMember(k, Field(k))).ToArray());
		}

		public FormDataView Owner => owner;

		/// <summary>
		/// The row's values of the data source's key fields.
		/// </summary>
		public DataKey UniqueKey => uniqueKey;

		public object this[string column] => Field(column);

		public object Field(string column)
		{
			if (!row.DataView.Table.Columns.Contains(column))
				return null;
			object value = row[column];
			return value == DBNull.Value ? null : value;
		}
	}
}
