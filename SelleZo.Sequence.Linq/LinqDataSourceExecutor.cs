// SelleZo.Sequence.Linq.LinqDataSourceExecutor, of the LINQ data source assembly: for a
// model it hands out an entity provider; for a change set it saves the contexts' pending changes in
// one transaction.
using System;
using System.Transactions;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Linq
{
	public sealed class LinqDataSourceExecutor : IDataSourceExecutor
	{
		public object Execute()
		{
			throw new InvalidOperationException("The LINQ data source executor needs a LINQ execution context.");
		}

		public object Execute(DataSourceExecutionContext context)
		{
			var linqContext = context as LinqDataSourceExecutionContext;
			if (linqContext == null)
				throw new ArgumentException("The LINQ data source executor needs a LINQ execution context.", "context");

			if (linqContext.Operation == LinqDataSourceOperation.SubmitChanges)
			{
				using (var scope = new TransactionScope())
				{
					foreach (var entityContext in linqContext.ChangeSet)
						((EntityContext)entityContext).SubmitPendingChanges();

					scope.Complete();
				}

				foreach (var entityContext in linqContext.ChangeSet)
					entityContext.ClearChanges();

				return null;
			}

			return new EntityProvider(linqContext.Model, linqContext.LoadOptions, linqContext.CommonServices);
		}
	}
}
