namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Defines the reason why job was started. 
    /// </summary>
    internal enum JobStartReason
    {
        /// <summary>
        /// Second ticker event, result of job fire based on schedule.
        /// </summary>
        Schedule,

        /// <summary>
        /// External request, external application request result of job execution.
        /// </summary>
        Manual
    }
}
