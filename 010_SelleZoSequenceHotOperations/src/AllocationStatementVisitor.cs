/*
 * Declares the exception type for allocation statement evaluation failures and a base visitor. The
 * visitor's Visit hands a statement to its Accept, which calls back one of the hook methods with
 * its parts. Both hook methods do nothing unless a subclass overrides them.
 */
using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Linq.Expressions;
using Linq = System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Diagnostics;

namespace SelleZo.Sequence.HotOperations
{
    public class AllocationStatementEvaluationException : PlanExecutionException
    {
        public AllocationStatementEvaluationException() { }
        public AllocationStatementEvaluationException(string message) : base(message) { }
        public AllocationStatementEvaluationException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal abstract class AllocationStatementVisitor
    {
        internal virtual void Visit(AllocationStatement statement)
        {
            // A null statement is skipped, so callers need not check for missing statements.
            if (statement != null)
            {
                statement.Accept(this);
            }
        }
        internal virtual void VisitResourceGroups(ResourceGroupCollection groups) { }
        internal virtual void VisitExpression(SqExpression expression) { }
    }
}
