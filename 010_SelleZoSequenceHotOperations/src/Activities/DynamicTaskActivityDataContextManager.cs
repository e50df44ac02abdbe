/*
 * A data context manager for dynamic task forms whose public SubmitChanges overloads do not save
 * directly. They wrap the force flags in SubmitDynamicTaskOptions and hand the submit to the
 * owning executor as an operation. SubmitChangesInternal exposes the base persistence without
 * going back through the executor. The common services given to data contexts also supply a
 * runtime expression and a system value provider.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.HotOperations.Activities
{
	internal sealed class DynamicTaskActivityDataContextManager : EntityBoundActivityDataContextManager
	{
		DynamicTaskActivityExecutor executor;

		internal DynamicTaskActivityDataContextManager(DataModel primaryModel, DynamicTaskActivityExecutor executor)
			: base(primaryModel, executor.ActivityInstance)
		{
			this.executor = executor;
		}

		/// <summary>
		/// Both public overloads submit with forceCloseActivity and forceRedirect set to false.
		/// </summary>
		public override void SubmitChanges()
		{
			SubmitChanges(null);
		}

		public override void SubmitChanges(params DataContext[] contexts)
		{
			SubmitChanges(false, false, contexts);
		}

		/// <summary>
		/// SubmitDynamicTaskOptions takes forceRedirect first and forceCloseActivity second, the
		/// reverse of this method's parameters.
		/// </summary>
		internal void SubmitChanges(bool forceCloseActivity, bool forceRedirect, params DataContext[] contexts)
		{
			if (executor == null)
			{
				throw ThrowUtil.DataContextManagerSubmitChangesCanNotbeCalledDirectly();
			}

			var submitOptions = new DynamicTaskActivityExecutor.SubmitDynamicTaskOptions(forceRedirect, forceCloseActivity);
			executor.SubmitChanges(this, contexts, submitOptions);
		}

		/// <summary>
		/// Runs the base persistence directly, skipping the executor's submit operation.
		/// </summary>
		internal void SubmitChangesInternal()
		{
			base.SubmitChanges();
		}

		internal void SubmitChangesInternal(params DataContext[] contexts)
		{
			base.SubmitChanges(contexts);
		}

		protected override SelleZo.Sequence.Data.DataContextCommonServices CreateCommonServices()
		{
			var services = new DataContextCommonServices(base.CreateCommonServices());
			services.AddService<Expressions.RuntimeExpression>(CreateRuntimeExpression());
			services.AddService<ISystemValueProvider>(CreateSystemValueProvider());
			return services;
		}
	}
}
