using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// A service used to manage Sequence jobs.
    /// </summary>
    /// <remarks>
    /// A client endpoint names the contract by its configuration name, which is assembly-qualified:
    /// Mono's WCF takes that name for a type name, and otherwise looks through the types of every
    /// loaded assembly, which fails where one derives from a designer that Mono lacks (the studio's
    /// form designer).
    /// </remarks>
    [ServiceContract(Namespace = Constants.JobManagementServiceAccessTokenHeaderNs, ConfigurationName = "SelleZo.Sequence.Jobs.Management.IJobManagementService, SelleZo.Sequence.Jobs.Management")]
    public interface IJobManagementService
    {
        /// <summary>
        /// Gets all registered jobs.
        /// </summary>
        /// <returns>A list of <c>JobData</c> objects.</returns>
        [OperationContract]
        IEnumerable<JobData> GetJobs();

        /// <summary>
        /// Gets a single job by <c>Id</c>.
        /// </summary>
        /// <param name="jobId">The id of the job.</param>
        /// <returns>A <c>JobData</c> object representing the job requested.</returns>
        [OperationContract]
        JobData GetJob(Guid jobId);

        /// <summary>
        /// Starts the specified job if it isn't already running.
        /// </summary>
        /// <param name="jobId">The id of the job to start.</param>
        /// <returns>A <c>JobData</c> representing the request job.</returns>
        [OperationContract]
        JobData StartJob(Guid jobId);

        /// <summary>
        /// Stops the specified job if it is running.
        /// </summary>
        /// <param name="jobId">The id of the job to stop.</param>
        /// <returns>A <c>JobData</c> representing the request job.</returns>
        [OperationContract]
        JobData StopJob(Guid jobId);
    }
}
