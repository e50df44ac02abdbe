/*
 * Holds only the latest JobProgressStatus reported through IProgress; Report overwrites it, Status
 * reads it, and Reset, also run by the constructor, sets it to null.
 */
using System;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Implements <see cref="IProgress{T}"/> interface.
    /// </summary>
    internal sealed class JobProgress
        : IProgress<JobProgressStatus>
    {
        private JobProgressStatus status;


        internal JobProgress()
        {
            this.Reset();
        }

        internal JobProgressStatus Status
        {
            get
            {
                return this.status;
            }
        }


        internal void Reset()
        {
            status = null;
        }

        /// <summary>
        /// Explicit implementation, so callers reach it only through an
        /// IProgress&lt;JobProgressStatus&gt; reference; earlier values are discarded.
        /// </summary>
        void IProgress<JobProgressStatus>.Report(JobProgressStatus value)
        {
            status = value;
        }
    }
}
