/*
 * Decides whether an error is transient, meaning a retry may succeed.
 */
namespace SelleZo.Sequence.Jobs
{
    using System;

    public interface IRetryErrorDetectionPolicy
    {
        bool IsTransient(Exception error);
    }
}
