/*
 * Base for cache entries that turn a stored data source result back into the caller's value.
 */
namespace SelleZo.Sequence.Data.Caching
{
    internal abstract class DataSourceExecutionResult
    {
        internal abstract object Unwrap(IDataSourceExecutor executor, DataSourceExecutionContext context);
    }
}
