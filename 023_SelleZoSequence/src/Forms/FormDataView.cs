/*
 * Loads one page of a form's rows from a FormDataSource and exposes them as FormDataRowView items.
 * Every member that returns data calls EnsureRows. On the first call it builds select arguments
 * from PageIndex, PageSize, SearchCriteria and any sort, then caches the rows, the column names,
 * the data key and the total count. Paging, search and sort must be set before the first read,
 * because later changes are not applied to rows already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// The stored rows of a form, read through its data source on first use with the view's
	/// paging, sort and search settings.
	/// </summary>
	public sealed class FormDataView : IEnumerable<FormDataRowView>
	{
		private readonly FormDataSource source;
		private readonly Form form;
		private readonly DbTableDataSourceDefinition dataSource;
		private List<FormDataRowView> rows;
		private string[] columns;
		private DataKey dataKey;
		private int totalRowCount;
		private string sortColumn;
		private ListSortDirection sortDirection;

		internal FormDataView(FormDataSource source, Form form, DbTableDataSourceDefinition dataSource)
		{
			this.source = source;
			this.form = form;
			this.dataSource = dataSource;
			// PageIndex starts at 1, and PageSize stays 0 unless set; both go as they are into the
			// select arguments.
			PageIndex = 1;
		}

		public Form Form => form;

		public int PageIndex { get; set; }

		public int PageSize { get; set; }

		public DbDataSourceExecutionFilter SearchCriteria { get; set; }

		public DataKey DataKey { get { EnsureRows(); return dataKey; } }

		public int TotalRowCount { get { EnsureRows(); return totalRowCount; } }

		public int Count { get { EnsureRows(); return rows.Count; } }

		public FormDataRowView this[int index] { get { EnsureRows(); return rows[index]; } }

		/// <summary>
		/// The names of the columns the data source returned.
		/// </summary>
		public IList<string> Columns { get { EnsureRows(); return Array.AsReadOnly(columns); } }

		public bool IsSorted => sortColumn != null;

		/// <summary>
		/// The column the rows are sorted by; null when unsorted.
		/// </summary>
		public string Sort => sortColumn;

		public ListSortDirection SortDirection => sortDirection;

		/// <summary>
		/// Only records the sort. It is applied when EnsureRows runs the select, which happens only
		/// while no rows are loaded yet.
		/// </summary>
		internal void SetSortInternal(string column, ListSortDirection direction)
		{
			sortColumn = column;
			sortDirection = direction;
		}

		private void EnsureRows()
		{
			if (rows != null)
				return;
			var arguments = new FormDataSourceSelectArguments(PageIndex, PageSize) { SearchCriteria = SearchCriteria };
			if (sortColumn != null)
			{
				arguments.OrderBy = sortColumn;
				// The direction is passed as the enum's name, "Ascending" or "Descending".
				arguments.OrderDirection = sortDirection.ToString();
			}
			DataView view = source.Select(form, dataSource, arguments, out dataKey, out totalRowCount);
			// Key fields come from KeyFields, else PrimaryKeyFields, else none; every row view
			// shares this one array.
			string[] keyFields = dataSource.KeyFields ?? dataSource.PrimaryKeyFields ?? new string[0];
			// A null view gives an empty row list and no columns, so Count is 0 and Columns is
			// empty rather than failing.
			rows = view == null ? new List<FormDataRowView>() : view.Cast<DataRowView>().Select(r => new FormDataRowView(this, r, keyFields)).ToList();
			columns = view == null ? new string[0] : view.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
		}

		public IEnumerator<FormDataRowView> GetEnumerator()
		{
			EnsureRows();
			return rows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
