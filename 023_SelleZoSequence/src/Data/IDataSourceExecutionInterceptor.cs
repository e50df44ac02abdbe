/*
 * Wraps a data source run: receives the context and the executing delegate.
 */
using System;

namespace SelleZo.Sequence.Data
{
	public interface IDataSourceExecutionInterceptor
	{
		T Execute<T>(DataSourceExecutionContext context, Func<T> executor);
	}
}
