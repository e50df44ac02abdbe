/*
 * Mutable in-memory record of a job's definition and last-run outcome. Its run fields are copied
 * into JobData when history is written.
 */
using System;

namespace SelleZo.Sequence.Jobs
{
    internal sealed class JobMetadata
    {
        internal JobMetadata()
        {
        }

        internal Guid Id { get; set; }
        internal JobDefinition Definition { get; set; }
        internal DateTime? LastRunTime { get; set; }
        internal JobResult LastRunResult { get; set; }
        internal string LastRunError { get; set; }
        internal TimeSpan? LastRunDuration { get; set; }
        internal int LastHistoryId { get; set; }
        internal DateTime? UpdatedAt { get; set; }
    }
}
