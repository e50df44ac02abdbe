namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Defines state of workflow engine lifetime.
    /// </summary>
    public enum WorkflowEngineLifetimeState
    {
        /// <summary>
        /// Workflow engine is initialized.
        /// </summary>
        Initialized = 0,
        /// <summary>
        /// Workflow engine is opened.
        /// </summary>
        Opened,
        /// <summary>
        /// Workflow engine is stopping.
        /// </summary>
        Stopping,
        /// <summary>
        /// Workflow engine is stopped.
        /// </summary>
        Stopped
    }
}
