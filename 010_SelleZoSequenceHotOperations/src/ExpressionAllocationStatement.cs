/*
 * Allocation statement whose resource groups come from a stored expression. Evaluate traces the
 * call, then a nested evaluator invokes the expression against the context's runtime and passes
 * the resulting group ids to AllocateObsGroupsById. Accept hands only the expression to the
 * visitor, so finders can inspect it without running it.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Linq.Expressions;
using Linq = System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Diagnostics;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class ExpressionAllocationStatement : AllocationStatement
    {
        public ExpressionAllocationStatement() { }

        public SqExpression ResourceGroupExpression
        {
            // The expression lives in the element's named value store under the key
            // "ResourceGroupExpression", so the getter and setter must use the same key.
            get { return this.Get<SqExpression>("ResourceGroupExpression"); }
            set { this.Set<SqExpression>("ResourceGroupExpression", value); }
        }

        internal override void Accept(AllocationStatementVisitor visitor)
        {
            visitor.VisitExpression(ResourceGroupExpression);
        }
        internal override void Evaluate(IAllocationContext ctx)
        {
            DiagnosticUtility.TraceExpressionAllocationStatementEvaluate(ctx);
            var scanner = new ExpressionsBasedAllocationStatementEvaluator(this);
            scanner.Evaluate(ctx);
        }

		/// <summary>
		/// Runs the evaluation of the Expression based statement in a separate object.
		/// The result of the Expression is allocated either as a list of group ids or as a single group id.
		/// </summary>
		private class ExpressionsBasedAllocationStatementEvaluator
		{
			ExpressionAllocationStatement allocationStatement;

			internal ExpressionsBasedAllocationStatementEvaluator(ExpressionAllocationStatement allocationStatement)
			{
				this.allocationStatement = allocationStatement;
			}

			internal void Evaluate(IAllocationContext allocationContext)
			{
				// Evaluate expression
				var result = allocationStatement.ResourceGroupExpression.Invoke(allocationContext.Runtime);

				// A null result allocates nothing.
				if (result != null)
				{
					var groupIds = result as IEnumerable<int>;

					// An enumerable of ints is handed over as a whole, and each id is resolved in
					// turn.
					if (groupIds != null)
					{
						allocationContext.AllocateObsGroupsById(groupIds);
					}
					else
					{
						// Any other result is unboxed as int, so it must be a boxed int or the
						// cast throws InvalidCastException. Zero allocates nothing: a result of 7
						// allocates group 7, while a result of 0 adds no group.
						if ((int)result != 0)
						{
							allocationContext.AllocateObsGroupsById(new int[] { (int)result });
						}
					}
				}
			}
		}
	}
}
