using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Jobs.Runtime.Data;
using SelleZo.Sequence.Jobs.Runtime.Utility;
using IRetryErrorDetectionPolicy = SelleZo.Sequence.Jobs.IRetryErrorDetectionPolicy;
using SelleZo.Sequence.Runtime;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the job listener steps of the stored workflows (what 062's
	/// SqlJobRuntimeDataProvider reads), kept in memory for the life of the process. Listed by name (the class is internal,
	/// as the store contract is): "SystemDatabase.MemoryJobRuntimeDataProvider, SystemDatabase". It writes nothing; its rows
	/// are the steps of the registered listener types in the workflows of the engine's definition service that name a job
	/// of the host in <see cref="MemoryJobHostDataProvider"/>'s rows (none where the engine has no definition service).
	/// </summary>
	internal sealed class MemoryJobRuntimeDataProvider : IJobRuntimeDataProvider, IDataProvider, IRetryErrorDetectionPolicy
	{
		public void Initialize(NameValueCollection config)
		{
		}

		public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }

		/// <summary>No error of the memory store is worth a retry.</summary>
		public bool IsTransient(Exception error) { return false; }

		public Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsAsync(string jobHostName, IEnumerable<Guid> registeredActivityTypes)
		{
			return GetJobListenerActivityIdsByJobNameAsync(jobHostName, null, registeredActivityTypes);
		}

		public Task<IEnumerable<JobListenerActivityMetadata>> GetJobListenerActivityIdsByJobNameAsync(string jobHostName, string jobName, IEnumerable<Guid> registeredActivityTypes)
		{
			List<JobData> jobs;
			lock (MemoryJobHostDataProvider.Jobs)
				jobs = MemoryJobHostDataProvider.Jobs.Where(j => string.Equals(j.HostName, jobHostName, StringComparison.OrdinalIgnoreCase)
					&& (jobName == null || string.Equals(j.Name, jobName, StringComparison.OrdinalIgnoreCase))).ToList();
			var definitions = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
			var types = new HashSet<Guid>(registeredActivityTypes);
			IEnumerable<JobListenerActivityMetadata> rows = definitions == null ? Enumerable.Empty<JobListenerActivityMetadata>() :
				(from workflow in definitions.Workflows
				 from activity in workflow.Activities.OfType<JobListenerActivity>()
				 where types.Contains(new Guid(activity.GetType().GetActivityMetadata().Guid))
				 from job in jobs
				 where string.Equals(job.Name, activity.JobName, StringComparison.OrdinalIgnoreCase)
				 select new JobListenerActivityMetadata { WorkflowSpaceId = workflow.Space == null ? Guid.Empty : workflow.Space.Id, WorkflowId = workflow.Id, ActivityId = activity.Id, JobId = job.Id });
			return Task.FromResult<IEnumerable<JobListenerActivityMetadata>>(rows.ToList());
		}
	}
}
