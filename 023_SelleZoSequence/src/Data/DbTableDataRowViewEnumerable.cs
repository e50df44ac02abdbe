using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Rows of a table data view as a sequence expressions can select columns from.
	/// </summary>
	public sealed class DbTableDataRowViewEnumerable : IEnumerable<DbTableDataRowView>
	{
		private readonly IEnumerable<DbTableDataRowView> scope;

		internal DbTableDataRowViewEnumerable(IEnumerable<DbTableDataRowView> scope)
		{
			this.scope = scope;
		}

		public IEnumerable<object> Select(string column)
		{
			return scope.Select(r => r.Field(column));
		}

		public IEnumerator<DbTableDataRowView> GetEnumerator() => scope.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
