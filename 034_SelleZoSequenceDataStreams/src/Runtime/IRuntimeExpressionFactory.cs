/*
 * Supplies a RuntimeExpression when asked, taking no inputs.
 */
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IRuntimeExpressionFactory
    {
        RuntimeExpression CreateRuntimeExpression();
    }
}
