#region Using Directives
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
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

		/// <summary>
		/// Runs the two parts on their own threads and waits for both. An exception left on a
		/// thread would end the process, so the error of either part is thrown again here.
		/// </summary>
		protected static void RunOnTwoThreads(ThreadStart first, ThreadStart second)
		{
			Exception error = null;
			ThreadStart[] starts = new ThreadStart[] { first, second };
			Thread[] threads = new Thread[starts.Length];
			for (int i = 0; i < starts.Length; i++)
			{
				ThreadStart start = starts[i];
				threads[i] = new Thread(() =>
				{
					try
					{
						start();
					}
					catch (Exception ex)
					{
						error = ex;
					}
				});
				threads[i].Start();
			}

			foreach (Thread thread in threads)
			{
				thread.Join();
			}

			if (error != null)
			{
				throw error;
			}
		}

		#endregion
	}
}
