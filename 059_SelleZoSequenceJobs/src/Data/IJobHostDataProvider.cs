namespace SelleZo.Sequence.Jobs.Data
{
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;

    /// <summary>
    /// Defines mechanism that is used to access job host data.
    /// </summary>
    internal interface IJobHostDataProvider
    {
        /// <summary>
        /// Retrieves an object containing properties of job host.
        /// </summary>
        /// <param name="id">The job host unique indentifier.</param>
        /// <returns>An object containing properties of job host.</returns>
        Task<JobHostData> GetJobHostAsync(Guid id);

        /// <summary>
        /// Tells callers which provider errors are transient and can be retried.
        /// </summary>
        IRetryErrorDetectionPolicy ErrorDetection { get; }

        /// <summary>
        /// Returns the jobs assigned to the named host.
        /// </summary>
        Task<IEnumerable<JobData>> GetJobsAsync(string hostName);

        /// <summary>
        /// May return null when no matching job exists, which the store passes on as null.
        /// </summary>
        Task<JobData> GetJobAsync(Guid id, string hostName);

        /// <summary>
        /// Returns an integer from the update; its meaning depends on the implementation.
        /// </summary>
        Task<int> UpdateJobStartedAsync(JobData job);

        Task UpdateJobCompletedAsync(JobData job);
    }
}
