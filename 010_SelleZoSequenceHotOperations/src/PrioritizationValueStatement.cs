/*
 * A leaf statement that sets the context's prioritization to the integer result of its Value
 * expression.
 */
using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class PrioritizationValueStatement : PrioritizationStatement
    {
        public PrioritizationValueStatement()
        {
        }

        public SqExpression Value
        {
            get
            {
                return this.Get<SqExpression>("Value");
            }
            set
            {
                this.Set<SqExpression>("Value", value);
            }
        }

        internal override void Evaluate(PrioritizationContext ctx)
        {
            // The result is unboxed to int, so a null or non-int result throws. Unlike
            // PrioritizationRule, this statement does not check StopEvaluation and always
            // overwrites any earlier value.
            ctx.Prioritization = (int)this.Value.Invoke(ctx.Runtime);
        }

        internal override void Accept(PrioritizationStatementVisitor visitor)
        {
            visitor.VisitExpression(this.Value);
        }
    }
}
