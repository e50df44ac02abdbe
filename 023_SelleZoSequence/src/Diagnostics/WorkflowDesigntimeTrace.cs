/*
 * Sealed WorkflowEngineTrace bound to a named trace source, adding no behaviour.
 */
namespace SelleZo.Sequence.Diagnostics
{
    public sealed class WorkflowDesigntimeTrace : WorkflowEngineTrace
    {
        internal WorkflowDesigntimeTrace(string traceSourceName)
            : base(traceSourceName)
        {
        }
    }
}
