/*
 * An if/then/else prioritization statement. Evaluation checks the context's stop flag, invokes the
 * condition against the runtime expression, and then runs the then branch or the optional else
 * branch; visitation walks the condition and both branches.
 */
using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class PrioritizationRule : PrioritizationStatement
    {
        public PrioritizationRule()
        {
        }

        public SqExpression IfCondition
        {
            get
            {
                return this.Get<SqExpression>("IfCondition");
            }
            set
            {
                this.Set<SqExpression>("IfCondition", value);
            }
        }

        public PrioritizationStatement ThenStatement
        {
            get
            {
                return this.Get<PrioritizationStatement>("ThenStatement");
            }
            set
            {
                this.Set<PrioritizationStatement>("ThenStatement", value);
            }
        }

        public PrioritizationStatement ElseStatement
        {
            get
            {
                return this.Get<PrioritizationStatement>("ElseStatement");
            }
            set
            {
                this.Set<PrioritizationStatement>("ElseStatement", value);
            }
        }

        internal override void Evaluate(PrioritizationContext ctx)
        {
            // The check runs before the condition, so once stop-on-first-match has seen a value,
            // this rule's condition is never invoked.
            if (ctx.StopEvaluation)
                return;

            // The result is unboxed to bool, so a null or non-boolean result throws; a false
            // result with no ElseStatement assigns nothing.
            if ((bool)this.IfCondition.Invoke(ctx.Runtime))
            {
                this.ThenStatement.Evaluate(ctx);
            }
            else if (this.ElseStatement != null)
            {
                this.ElseStatement.Evaluate(ctx);
            }
        }

        internal override void Accept(PrioritizationStatementVisitor visitor)
        {
            visitor.VisitExpression(this.IfCondition);

            visitor.Visit(this.ThenStatement);
            // ElseStatement is handed to the visitor even when it is null.
            visitor.Visit(this.ElseStatement);
        }
    }
}
