/*
 * Declares a factory for workflow definition data contexts, with an optional nullable command
 * timeout, and exposes a retry error detection policy. Each context it creates is disposable, so
 * the caller disposes it.
 */
using SelleZo.Data;
using SelleZo.Sequence;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Providers
{
    internal interface IWorkflowDefinitionDataProvider : IDataProvider
    {
        IRetryErrorDetectionPolicy ErrorDetection { get; }

        IWorkflowDefinitionDataContext CreateContext();

        IWorkflowDefinitionDataContext CreateContext(int? commandTimeout);
    }
}
