/*
 * Records, for one job identified by its ID, the host the job came from and the host it should go
 * to. The job ID, job name and source host are fixed at construction, and only the target host is
 * set afterwards.
 */
using System;

namespace SelleZo.Sequence.Deployment.Mappings
{
    /// <summary>
    /// Represents a mapping between two JobHost Names for a job.
    /// </summary>
    [Serializable()]
    public class JobHostMapping
    {
        private Guid jobId;
        private string jobName;
        private string sourceJobHostName;
        private string targetJobHostName;

        /// <summary>
        /// The target host stays null until TargetJobHostName is assigned.
        /// </summary>
        public JobHostMapping(Guid jobId, string jobName, string sourceJobHostName)
        {
            this.jobId = jobId;
            this.jobName = jobName;
            this.sourceJobHostName = sourceJobHostName;
        }

        public Guid JobId
        {
            get
            {
                return this.jobId;
            }
        }

        public string JobName
        {
            get
            {
                return this.jobName;
            }
        }

        public string SourceJobHostName
        {
            get
            {
                return this.sourceJobHostName;
            }
        }

        public string TargetJobHostName
        {
            get
            {
                return this.targetJobHostName;
            }

            set
            {
                this.targetJobHostName = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Job Name: {0} Source Job Host Name: {1}, Target Job HostName: {2}", this.JobName, this.SourceJobHostName, this.TargetJobHostName);
        }

        /// <summary>
        /// Two mappings are equal when their job IDs match; job names and host names are not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            JobHostMapping other = obj as JobHostMapping;
            if (other != null)
                return this.JobId == other.JobId;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Hashes the ToString text, which includes the job name and both host names, so the
            // value changes once the target host is set.
            return this.ToString().GetHashCode();
        }
    }
}
