#region Using Directives
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;

#endregion

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Base class for <see cref="IDataSource"/> that gets their data from a database.
	/// </summary>
	public abstract class DbDataSourceExecutor : IDbDataSourceExecutor
	{
		/// <summary>
		/// Set by derived executors; this base class never assigns it.
		/// </summary>
		protected DbDataSourceDefinition dbDataSourceDefinition;

		#region IDataSourceExecutor Members
		public abstract object Execute();

		public abstract object Execute(DataSourceExecutionContext context);

		public abstract DataTable GetSchemaTable(DataSourceExecutionContext context);

		/// <summary>
		/// Null means no retry error detection policy; subclasses override this to enable retries.
		/// </summary>
		public virtual IRetryErrorDetectionPolicy ErrorDetection
		{
			get { return null; }
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Maps null to DBNull.Value because ADO.NET parameters reject null values.
		/// </summary>
		protected object FixNull(object value)
		{
			return (value != null ? value : DBNull.Value);
		}

		#endregion
	}
}
