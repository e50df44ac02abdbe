namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Defines the job state.
    /// </summary>
    public enum JobState
    {
        /// <summary>
        /// Possible states of a job during its lifetime.
        /// </summary>
        Unknown,

        Ready,

        Queued,

        Running,

        Stopping,

        RecyclePending,

        Suspended,

        Disabled,
    }
}
