using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// What the LINQ data source executor is asked for: by default a provider for the model (with
	/// its load options and services); for <see cref="LinqDataSourceOperation.SubmitChanges"/> the
	/// pending changes of the contexts in the change set, saved together.
	/// </summary>
	internal sealed class LinqDataSourceExecutionContext : DataSourceExecutionContext
	{
		internal LinqDataSourceOperation Operation { get; set; }

		internal EntityModel Model { get; set; }

		internal EntityLoadOptions LoadOptions { get; set; }

		internal EntityCommonServices CommonServices { get; set; }

		internal IEntityContext[] ChangeSet { get; set; }
	}
}
