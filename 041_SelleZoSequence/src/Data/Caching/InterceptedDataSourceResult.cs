namespace SelleZo.Sequence.Data.Caching
{
	/// <summary>
	/// Cached result of an execution that handed its data to the execution interceptor: the data
	/// the interceptor saw is what later calls get.
	/// </summary>
	internal sealed class InterceptedDataSourceResult : DataSourceExecutionResult
	{
		private readonly object value;
		private readonly object result;

		internal InterceptedDataSourceResult(object value, object result)
		{
			this.value = value;
			this.result = result;
		}

		internal override object Unwrap(IDataSourceExecutor executor, DataSourceExecutionContext context)
		{
			return WrappedDataSourceResult.UnwrapValue(this.value);
		}
	}
}
