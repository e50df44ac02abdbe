/*
 * Extension methods on WorkflowEngineTrace that pass an error message, an exception or both, or an
 * information message, to the trace only when DiagnosticUtility.Host reports that level as
 * enabled, so callers need no level check of their own.
 */
using SelleZo.Sequence.Diagnostics;
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Diagnostics
{
    public static class Trace
    {
        public static void TraceError(this WorkflowEngineTrace trace, string error)
        {
            // The flag is read on each call rather than cached, so every message sees the host's
            // current setting.
            if (DiagnosticUtility.Host.ShouldTraceError)
            {
                trace.TraceError(error);
            }
        }

        public static void TraceError(this WorkflowEngineTrace trace, string error, Exception ex)
        {
            if (DiagnosticUtility.Host.ShouldTraceError)
            {
                trace.TraceError(error, ex);
            }
        }

        public static void TraceError(this WorkflowEngineTrace trace, Exception ex)
        {
            if (DiagnosticUtility.Host.ShouldTraceError)
            {
                trace.TraceError(ex);
            }
        }

        public static void TraceInformation(this WorkflowEngineTrace trace, string information)
        {
            if (DiagnosticUtility.Host.ShouldTraceInformation)
            {
                trace.TraceInformation(information);
            }
        }
    }
}
