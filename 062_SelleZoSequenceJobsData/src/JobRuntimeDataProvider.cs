/*
 * Base for runtime job queries, using the same pattern as the job-host base. Explicit
 * IJobRuntimeDataProvider members forward to protected abstract methods, and
 * IDataProvider.Initialize creates the DataProvider from config. Provider is null until Initialize
 * runs, so subclass queries depend on that call coming first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.Runtime.Data;

namespace SelleZo.Sequence.Jobs.Data
{
	abstract class JobRuntimeDataProvider : IJobRuntimeDataProvider, IDataProvider
	{
		private DataProvider provider;

		protected DataProvider Provider { get { return this.provider; } }

        IRetryErrorDetectionPolicy IJobRuntimeDataProvider.ErrorDetection { get { return this.ErrorDetection; } }

        /// <summary>
        /// Host-wide lookup of listener activities, limited to the given registered activity type
        /// ids.
        /// </summary>
        Task<IEnumerable<JobListenerActivityMetadata>> IJobRuntimeDataProvider.GetJobListenerActivityIdsAsync(string jobHostName, IEnumerable<Guid> registeredActivityTypes)
		{
			return this.GetJobListenerActivityIdsAsync(jobHostName, registeredActivityTypes);
		}
        /// <summary>
        /// Same lookup, narrowed to one job by name.
        /// </summary>
        Task<IEnumerable<JobListenerActivityMetadata>> IJobRuntimeDataProvider.GetJobListenerActivityIdsByJobNameAsync(string jobHostName, string jobName, IEnumerable<Guid> registeredActivityTypes)
        {
            return this.GetJobListenerActivityIdsByJobNameAsync(jobHostName, jobName, registeredActivityTypes);
        }

        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// Subclasses supply the policy whose IsTransient check classifies exceptions raised by
        /// their calls.
        /// </summary>
        protected abstract IRetryErrorDetectionPolicy ErrorDetection { get; }

        protected abstract Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsAsync(string jobHostName, IEnumerable<Guid> registeredActivityTypes);
        protected abstract Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsByJobNameAsync(string jobHostName, string jobName, IEnumerable<Guid> registeredActivityTypes);
    }

}
