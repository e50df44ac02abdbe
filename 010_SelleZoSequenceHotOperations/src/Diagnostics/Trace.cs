/*
 * Gives the hot-operations code its own trace type, passing the source name unchanged to the
 * WorkflowEngineTrace base.
 */
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.HotOperations.Diagnostics
{
    internal sealed class Trace : WorkflowEngineTrace
    {
        public Trace(string traceSourceName)
            : base(traceSourceName)
        {
        }
    }
}
