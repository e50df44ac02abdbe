using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Runtime.Data
{
    /// <summary>
    /// Internal interface for interrogating the database to retrieve certain information required by the jobs runtime at specific times.
    /// </summary>
    internal interface IJobRuntimeDataProvider
    {
        /// <summary>
        /// A Runtime Database Error Policy that detects if the connection is lost.
        /// </summary>
        IRetryErrorDetectionPolicy ErrorDetection { get; }

        /// <summary>
        /// Gets the Job Listener Activities for a given Job Host within the jobs data store.
        /// </summary>
        /// <param name="jobHostName">The Job Host to search for.</param>
        /// <param name="registeredActivityTypes">Filtered list of candidate workflow activity types.</param>
        Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsAsync(string jobHostName, IEnumerable<System.Guid> registeredActivityTypes);

        /// <summary>
        /// Gets the Job Listener Activities given their Job name
        /// </summary>
        /// <param name="registeredActivityTypes">Workflow activity types to filter database query</param>
        Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsByJobNameAsync(string jobHostName, string jobName, IEnumerable<System.Guid> registeredActivityTypes);
    }
}
