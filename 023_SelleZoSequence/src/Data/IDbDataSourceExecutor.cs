/*
 * Database executor that also reads a result schema; an internal extension toggles NoLock.
 */
using System.Data;

namespace SelleZo.Sequence.Data
{
	public interface IDbDataSourceExecutor : IDataSourceExecutor
	{
		DataTable GetSchemaTable(DataSourceExecutionContext context);
	}

	internal interface IDbDataSourceExecutorEx
	{
		bool UseNoLock { get; set; }
	}
}
