// Part of the LINQ data source assembly (see LinqDataSourceExecutor.cs).
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// What is sent to a table's executor for a query: the conditions on its columns, the columns
	/// to order by, and the rows to skip and take.
	/// </summary>
	internal sealed class TableRequest
	{
		internal TableRequest()
		{
			this.Filter = new DbDataSourceExecutionFilter();
			this.OrderBy = new List<KeyValuePair<string, bool>>();
		}

		internal DbDataSourceExecutionFilter Filter { get; private set; }

		/// <summary>
		/// Column and whether it is sorted descending.
		/// </summary>
		internal List<KeyValuePair<string, bool>> OrderBy { get; private set; }

		internal int Skip { get; set; }

		internal int? Take { get; set; }

		/// <summary>
		/// "col1 ASC, col2 DESC", or null when nothing is ordered.
		/// </summary>
		internal string OrderByText
		{
			get
			{
				if (this.OrderBy.Count == 0)
					return null;

				return string.Join(", ", this.OrderBy.Select(o => o.Key + (o.Value ? " DESC" : " ASC")));
			}
		}
	}
}
