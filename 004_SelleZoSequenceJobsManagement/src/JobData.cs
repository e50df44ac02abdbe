using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// <para>Serves as the data transfer contract for the job management service.</para>
    /// </summary>
    [DataContract(Name = "Job")]
    public class JobData
    {
        /// <summary>
        /// Gets or sets job name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets job Id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the job is active or not.
        /// </summary>
        [DataMember]
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the last execution date.
        /// </summary>
        [DataMember]
        public DateTime? LastRunTime { get; set; }

        /// <summary>
        /// Gets or sets the last execution result status.
        /// </summary>
        [DataMember]
        public JobResultData LastRunResult { get; set; }

        /// <summary>
        /// Gets or sets the last execution duration.
        /// </summary>
        [DataMember]
        public TimeSpan? LastRunDuration { get; set; }

        /// <summary>
        /// Gets or sets the last execution error if any.
        /// </summary>
        [DataMember]
        public string LastRunError { get; set; }

        /// <summary>
        /// Gets or sets next execution date.
        /// </summary>
        [DataMember]
        public DateTime? NextRunTime { get; set; }

        /// <summary>
        /// Gets or sets job current state.
        /// </summary>
        [DataMember]
        public JobStateData State { get; set; }
        
        /// <summary>
        /// Gets or sets job progress if available.
        /// </summary>
        [DataMember]
        public JobProgressStatusData ProgressStatus { get; set; }
    }
}
