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

		public IEnumerable<object> DataSources
		{
			get { return this.Cast<object>(); }
		}

		public virtual DbTableDataSourceDefinition GetUnderlinedDataSourceDefinition(object dataSource)
		{
			return dataSource as DbTableDataSourceDefinition;
		}

		public virtual int ExecuteDelete(object dataSource, IDictionary<string, object> key)
		{
			return ((IDbTableDataSourceExecutor)((DbDataSourceDefinition)dataSource).GetExecutor()).ExecuteDelete(key);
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
