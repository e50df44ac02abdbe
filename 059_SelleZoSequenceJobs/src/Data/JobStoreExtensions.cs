/*
 * Adds a lookup that fails loudly: GetJobWithCheck returns the job from the store, or throws the
 * exception built by ThrowUtil when the store yields null for that id.
 */
namespace SelleZo.Sequence.Jobs.Data
{
    using System;
    using SelleZo.Sequence.Jobs.Utility;

    /// <summary>
    /// Provides extension methods to methods of <see cref="JobStore"/>.
    /// </summary>
    internal static class JobStoreExtensions
    {
        internal static JobMetadata GetJobWithCheck(this JobStore store, Guid jobId)
        {
            JobMetadata job = store.GetJob(jobId);
            if (job == null)
            {
                throw ThrowUtil.JobStoreJobDoesntExist(jobId);
            }
            return job;
        }
    }
}
