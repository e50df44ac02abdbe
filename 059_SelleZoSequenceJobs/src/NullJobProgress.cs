namespace SelleZo.Sequence.Jobs
{
    using System;

    /// <summary>
    /// Provides a <c>null</c> progress object.
    /// </summary>
    internal sealed class NullJobProgress : IProgress<JobProgressStatus>
    {
        /// <summary>
        /// The instance.
        /// </summary>
        internal static readonly IProgress<JobProgressStatus> Instance = new NullJobProgress();

        /// <summary>
        /// Initializes a new instance of the <see cref="NullJobProgress"/> class.
        /// </summary>
        private NullJobProgress()
        {
        }

        /// <summary>
        /// Reports a progress update.
        /// </summary>
        /// <param name="value">The value of the updated progress.</param>
        public void Report(JobProgressStatus value)
        {
        }
    }
}
