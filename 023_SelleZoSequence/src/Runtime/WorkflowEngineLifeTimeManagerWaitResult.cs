namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Defines workflow engine lifetime manager wait result.
    /// </summary>
    internal enum WorkflowEngineLifeTimeManagerWaitResult
    {
        /// <summary>
        /// Waiting.
        /// </summary>
        Waiting = 0,
        /// <summary>
        /// Wait succeeded.
        /// </summary>
        Succeeded,
        /// <summary>
        /// Wait expired.
        /// </summary>
        Expired,
        /// <summary>
        /// Wait failed because lifetime manager was disposed.
        /// </summary>
        Disposed,
    }
}
