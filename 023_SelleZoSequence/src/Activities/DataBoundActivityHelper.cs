using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// The data sources of a data-bound activity (by default its one DataSource), with the table
	/// each stands on and the delete of a row of it.
	/// </summary>
	public class DataBoundActivityHelper : IEnumerable<DbDataSourceDefinition>
	{
		private readonly DataBoundActivity activity;
		private readonly IEnumerable<DbDataSourceDefinition> dataSources;

		public DataBoundActivityHelper(DataBoundActivity activity)
			: this(activity, null)
		{
		}

		public DataBoundActivityHelper(DataBoundActivity activity, IEnumerable<DbDataSourceDefinition> dataSources)
		{
			this.activity = activity;
			this.dataSources = dataSources;
		}

		public DataBoundActivity Activity
		{
			get { return activity; }
		}

		/// <summary>
		/// The data sources of the activity; a derived helper may list other kinds of data source
		/// (entity queries), which its overrides of the Execute methods then handle.
		/// </summary>
		protected internal virtual IEnumerable DataSources
		{
			get { return this.Cast<object>(); }
		}

		protected internal virtual DbTableDataSourceDefinition GetUnderlinedDataSourceDefinition(object dataSource)
		{
			return dataSource as DbTableDataSourceDefinition;
		}

		/// <summary>
		/// The rows of the table data source that match the key.
		/// </summary>
		protected internal virtual object ExecuteSelect(object dataSource, IDictionary<string, object> key)
		{
			return GetTableExecutor(dataSource).Execute(key);
		}

		protected internal virtual bool ExecuteHasRows(object dataSource, IDictionary<string, object> key)
		{
			return GetTableExecutor(dataSource).GetNumberOfRows(key) > 0;
		}

		protected internal virtual object ExecuteInsert(object dataSource, IDictionary<string, object> values)
		{
			return GetTableExecutor(dataSource).ExecuteInsert(values);
		}

		protected internal virtual int ExecuteUpdate(object dataSource, IDictionary<string, object> key, IDictionary<string, object> values)
		{
			return GetTableExecutor(dataSource).ExecuteUpdate(values, key);
		}

		protected internal virtual int ExecuteDelete(object dataSource, IDictionary<string, object> key)
		{
			return GetTableExecutor(dataSource).ExecuteDelete(key);
		}

		private static IDbTableDataSourceExecutor GetTableExecutor(object dataSource)
		{
			return (IDbTableDataSourceExecutor)((DbDataSourceDefinition)dataSource).GetExecutor();
		}

		public IEnumerator<DbDataSourceDefinition> GetEnumerator()
		{
			if (dataSources != null)
				return dataSources.GetEnumerator();

			var dataSource = activity.DataSource;
			return (dataSource == null ? Enumerable.Empty<DbDataSourceDefinition>() : new[] { dataSource }).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
