using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// Represents a WCF client proxy that can be used to communicate with the <c>JobManagementService</c>.
    /// </summary>
    public class JobManagementServiceClient : ClientBase<IJobManagementService>, IJobManagementService
    {
        /// <summary>
        /// Initializes a new instance of the <c>JobManagementServiceClient</c> class.
        /// </summary>
        public JobManagementServiceClient()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <c>JobManagementServiceClient</c> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint.</param>
        public JobManagementServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>JobManagementServiceClient</c> class.
        /// </summary>
        /// <param name="binding">The binding used for the endpoint.</param>
        /// <param name="endpointAddress">The endpoint address of the endpoint.</param>
        public JobManagementServiceClient(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>JobManagementServiceClient</c> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint.</param>
        /// <param name="endpointAddress">The endpoint address of the endpoint.</param>
        public JobManagementServiceClient(string endpointConfigurationName, EndpointAddress endpointAddress)
            : base(endpointConfigurationName, endpointAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>JobManagementServiceClient</c> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The name of the endpoint.</param>
        /// <param name="endpointAddress">The endpoint address of the endpoint.</param>
        public JobManagementServiceClient(string endpointConfigurationName, string endpointAddress)
            : base(endpointConfigurationName, endpointAddress)
        {
        }

        /// <summary>
        /// Gets the list of jobs.
        /// </summary>
        public IEnumerable<JobData> GetJobs()
        {
            // Each call goes through Channel. The token header is added only when the client
            // endpoint behavior is attached to this endpoint. A fault raised by the service
            // inspector reaches the caller as a FaultException.
            return Channel.GetJobs();
        }

        /// <summary>
        /// Get information about a single job.
        /// </summary>
        /// <param name="jobId">The job Id.</param>
        /// <returns>The job data.</returns>
        public JobData GetJob(Guid jobId)
        {
            // The job id is passed unchanged, and the service decides what an unknown id returns.
            return Channel.GetJob(jobId);
        }

        /// <summary>
        /// Starts the execution of the specified job.
        /// </summary>
        /// <param name="jobId">The job Id.</param>
        /// <returns>The job data.</returns>
        public JobData StartJob(Guid jobId)
        {
            // Per the contract, starting a job that is already running does not start it again.
            // The returned data reflects the job after the request.
            return Channel.StartJob(jobId);
        }

        /// <summary>
        /// Stops the execution of the specified job.
        /// </summary>
        /// <param name="jobId">The job Id.</param>
        /// <returns>The job data.</returns>
        public JobData StopJob(Guid jobId)
        {
            // Per the contract, stopping only affects a running job. The returned data reflects
            // the job after the request.
            return Channel.StopJob(jobId);
        }
    }
}
