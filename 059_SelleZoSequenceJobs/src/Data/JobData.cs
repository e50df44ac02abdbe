namespace SelleZo.Sequence.Jobs.Data
{
    using System;

    /// <summary>
    /// Provides storage for serialized job settings and definitions.
    /// </summary>
    internal sealed class JobData
    {
        /// <summary>
        /// The job unique identifier.
        /// </summary>
        internal Guid Id { get; set; }

        /// <summary>
        /// The job display name.
        /// </summary>
        internal string Name { get; set; }

        /// <summary>
        /// The name of job host group.
        /// </summary>
        internal string HostGroupName { get; set; }

        /// <summary>
        /// The name of job host managing this job.
        /// </summary>
        internal string HostName { get; set; }

        /// <summary>
        /// The description of job process.
        /// </summary>
        internal string Description { get; set; }

        /// <summary>
        /// The serialized job settings xml.
        /// </summary>
        internal string SettingsXml { get; set; }

        /// <summary>
        /// The serialized command xml.
        /// </summary>
        internal string CommandXml { get; set; }

        /// <summary>
        /// The serialized trigger xml.
        /// </summary>
        internal string TriggerXml { get; set; }

        /// <summary>
        /// Null when the job has not been recorded as run.
        /// </summary>
        internal DateTime? LastRunTime { get; set; }

        internal JobResult LastRunResult { get; set; }

        internal string LastRunError { get; set; }

        internal TimeSpan? LastRunDuration { get; set; }

        /// <summary>
        /// Identifier of the latest history record for this job; its meaning depends on the data
        /// provider.
        /// </summary>
        internal int LastHistoryId { get; set; }

        /// <summary>
        /// Copied into the job metadata on load for change comparisons.
        /// </summary>
        internal DateTime UpdatedAt { get; set; }
    }
}
