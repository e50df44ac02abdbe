namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Creates job handlers.
    /// </summary>
    public interface IJobHandlerFactory
    {
        /// <summary>
        /// Creates a job handler for specified job definition.
        /// </summary>
        /// <param name="executionContext">The context of job execution.</param>
        /// <returns>An instance of <see cref="IJobHandler"/> that can run the job.</returns>
        IJobHandler GetHandler(JobExecutionContext executionContext);

        /// <summary>
        /// Releases job handlers
        /// </summary>
        /// <param name="handler">A IJobHandler instance that was using when the job executed.</param>
        void ReleaseHandler(IJobHandler handler);
    }
}
