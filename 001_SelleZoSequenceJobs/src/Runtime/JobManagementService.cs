using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SelleZo.Sequence.Jobs.Management;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// The job management service a job host serves at its management URI: the host's jobs, as the
    /// management contract's <see cref="JobData"/>, and their manual start and stop.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class JobManagementService : IJobManagementService
    {
        private readonly JobManager manager;

        internal JobManagementService(JobManager manager)
        {
            this.manager = manager;
        }

        public IEnumerable<JobData> GetJobs()
        {
            return manager.Jobs.Select(CreateJobData).ToList();
        }

        /// <summary>
        /// An unknown id gives null.
        /// </summary>
        public JobData GetJob(Guid jobId)
        {
            return CreateJobData(manager.GetJob(jobId));
        }

        public JobData StartJob(Guid jobId)
        {
            // A job already queued or running is left as it is.
            var job = manager.GetJob(jobId);
            if (job == null || (job.State != JobState.Queued && job.State != JobState.Running))
            {
                manager.StartJob(jobId);
            }
            return GetJob(jobId);
        }

        public JobData StopJob(Guid jobId)
        {
            manager.StopJob(jobId);
            return GetJob(jobId);
        }

        /// <summary>
        /// The state and result enums of the contract hold the job's values in the same order.
        /// </summary>
        private static JobData CreateJobData(Job job)
        {
            if (job == null)
            {
                return null;
            }
            var progress = job.ProgressStatus;
            return new JobData
            {
                Id = job.Id,
                Name = job.Name,
                IsActive = job.IsActive,
                State = (JobStateData)job.State,
                LastRunTime = job.LastRunTime,
                LastRunResult = (JobResultData)job.LastRunResult,
                LastRunDuration = job.LastRunDuration,
                LastRunError = job.LastRunError,
                NextRunTime = job.NextRunTime,
                ProgressStatus = progress == null ? null : new JobProgressStatusData { PercentComplete = progress.PercentComplete, Status = progress.Status }
            };
        }
    }
}
