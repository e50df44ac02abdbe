/*
 * Adapts a PlanExecutionContext to IAllocationContext for allocation statements. The runtime,
 * service lookup and options all come from that context, while the GroupAllocations collected
 * during evaluation live here.
 */
using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Utility;

namespace SelleZo.Sequence.HotOperations
{
	public sealed class AllocationContext : IAllocationContext
	{
		private PlanExecutionContext executionContext;

		internal AllocationContext(PlanExecutionContext executionContext)
		{
			Guard.ArgumentNotNull("executionContext", executionContext);
			this.executionContext = executionContext;
			this.Allocations = new GroupAllocations();
		}

		internal RuntimeExpression Runtime
		{
			get
			{
				return this.executionContext.RuntimeExpression;
			}
		}

		/// <summary>
		/// True once at least one allocation exists and the plan's options ask to stop on first
		/// match. AllocationRule and PlanExecutor check it to skip further rules.
		/// </summary>
		internal bool StopEvaluation
		{
			get
			{
				return this.executionContext.Options.StopAllocationEvaluationOnFirstMatch
					&& this.Allocations.HasAllocations;
			}
		}

		internal GroupAllocations Allocations
		{
			get;
			private set;
		}

		public object GetService(Type serviceType)
		{
			return this.executionContext.Provider.GetService(serviceType);
		}

		RuntimeExpression IAllocationContext.Runtime
		{
			get { return this.Runtime; }
		}

		bool IAllocationContext.StopEvaluation
		{
			get { return this.StopEvaluation; }
		}

		GroupAllocations IAllocationContext.Allocations
		{
			get { return this.Allocations; }
		}
	}
}
