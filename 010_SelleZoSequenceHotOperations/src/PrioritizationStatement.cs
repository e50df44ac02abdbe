/*
 * Abstract base for prioritization statements, which evaluate against a PrioritizationContext and
 * accept a visitor; the internal abstract members can be overridden only within this assembly.
 */
using System;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public abstract class PrioritizationStatement : WorkflowElement
    {
        internal abstract void Evaluate(PrioritizationContext ctx);

        internal abstract void Accept(PrioritizationStatementVisitor visitor);
    }
}
