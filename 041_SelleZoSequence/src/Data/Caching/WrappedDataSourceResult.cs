using System.Collections.Generic;
using System.Data;

namespace SelleZo.Sequence.Data.Caching
{
	/// <summary>
	/// Cached result of an execution together with the output parameters it returned, which each
	/// later call gets back in its own context.
	/// </summary>
	internal sealed class WrappedDataSourceResult : DataSourceExecutionResult
	{
		private readonly object result;
		private readonly Dictionary<string, object> outputParameters;

		internal WrappedDataSourceResult(object result, IDictionary<string, object> outputParameters)
		{
			this.result = result;
			this.outputParameters = outputParameters == null ? null : new Dictionary<string, object>(outputParameters);
		}

		internal override object Unwrap(IDataSourceExecutor executor, DataSourceExecutionContext context)
		{
			if (this.outputParameters != null)
			{
				foreach (var pair in this.outputParameters)
					context.OutputParameters[pair.Key] = pair.Value;
			}

			return UnwrapValue(this.result);
		}

		/// <summary>
		/// Each caller gets its own copy of a cached table (callers dispose what they get); a value
		/// that wraps another gives the wrapped one.
		/// </summary>
		internal static object UnwrapValue(object value)
		{
			var wrapped = value as IWrappedDataSourceResultValue;
			if (wrapped != null)
				return wrapped.Unwrap();

			var table = value as DataTable;
			if (table != null)
				return table.Copy();

			var dataSet = value as DataSet;
			if (dataSet != null)
				return dataSet.Copy();

			return value;
		}
	}
}
