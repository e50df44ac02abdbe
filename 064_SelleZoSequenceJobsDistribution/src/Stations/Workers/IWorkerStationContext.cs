namespace SelleZo.Sequence.Jobs.Distribution.Stations.Workers
{
    /// <summary>
    /// Context holding objects relevant to Worker behavior.
    /// </summary>
    internal interface IWorkerStationContext : IStationContext
    {
        /// <summary>
        /// Holds the work to be executed.
        /// </summary>
        /// <value>The work.</value>
        WorkBatchManager WorkBatchManager { get; }

        /// <summary>
        /// Holds the work execution context.
        /// </summary>
        /// <value>The job execution.</value>
        JobExecutionContext JobExecutionContext { get; }
    }
}
