/*
 * Sealed WorkflowEngineTrace subtype whose internal constructor passes the source name upward.
 */
namespace SelleZo.Sequence.Diagnostics
{
    public sealed class RolesCacheTrace : WorkflowEngineTrace
    {
        internal RolesCacheTrace(string traceSourceName)
            : base(traceSourceName)
        {
        }
    }
}
