/*
 * Classifies an exception as transient, the policy IWorkflowExecutionDataProvider exposes as
 * ErrorDetection.
 */
using System;

namespace SelleZo.Sequence.Runtime
{
    public interface IRetryErrorDetectionPolicy
    {
        bool IsTransient(Exception error);
    }    
}
