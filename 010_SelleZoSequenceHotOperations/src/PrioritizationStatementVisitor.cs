/*
 * Base visitor for prioritization statements: Visit hands a non-null statement to its Accept, and
 * VisitExpression does nothing unless overridden.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.HotOperations
{
    internal abstract class PrioritizationStatementVisitor
    {
        internal virtual void Visit(PrioritizationStatement statement)
        {
            if (statement != null)
            {
                statement.Accept(this);
            }
        }

        internal virtual void VisitExpression(SqExpression expression) { }
    }
}
