/*
 * Base for job-host data access. It implements IJobHostDataProvider and IDataProvider through
 * explicit interface members, and each one forwards to a protected abstract counterpart that a
 * subclass such as SqlJobHostDataProvider supplies. IDataProvider.Initialize builds the shared
 * DataProvider from configuration. It must run before any data call, because Provider stays null
 * until then.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Data
{
    abstract class JobHostDataProvider : IJobHostDataProvider, IDataProvider
    {
        /// <summary>
        /// Assigned only by IDataProvider.Initialize; calling Initialize again replaces it.
        /// </summary>
        private DataProvider provider;

        protected JobHostDataProvider()
        {
        }

        protected DataProvider Provider { get { return this.provider; } }

        IRetryErrorDetectionPolicy IJobHostDataProvider.ErrorDetection { get { return this.ErrorDetection; } }

        /// <summary>
        /// Because these are explicit implementations, callers reach them only through the
        /// interface, and subclasses override the protected abstract methods instead.
        /// </summary>
        Task<JobHostData> IJobHostDataProvider.GetJobHostAsync(System.Guid id)
        {
            return this.GetJobHostAsync(id);
        }

        Task<IEnumerable<JobData>> IJobHostDataProvider.GetJobsAsync(string hostName)
        {
            return this.GetJobsAsync(hostName);
        }

        Task<JobData> IJobHostDataProvider.GetJobAsync(System.Guid jobId, string hostName)
        {
            return this.GetJobAsync(jobId, hostName);
        }

        Task<int> IJobHostDataProvider.UpdateJobStartedAsync(JobData job)
        {
            return this.UpdateJobStartedAsync(job);
        }

        Task IJobHostDataProvider.UpdateJobCompletedAsync(JobData job)
        {
            return this.UpdateJobCompletedAsync(job);
        }

        /// <summary>
        /// The config is passed straight to DataProviderFactory.Create, so subclasses have no hook
        /// into initialization.
        /// </summary>
        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        protected abstract IRetryErrorDetectionPolicy ErrorDetection { get;  }

        protected abstract Task<JobHostData> GetJobHostAsync(System.Guid id);

        protected abstract Task<IEnumerable<JobData>> GetJobsAsync(string hostName);

        protected abstract Task<JobData> GetJobAsync(System.Guid jobId, string hostName);

        protected abstract Task<int> UpdateJobStartedAsync(JobData job);

        protected abstract Task UpdateJobCompletedAsync(JobData job);
    }
}
