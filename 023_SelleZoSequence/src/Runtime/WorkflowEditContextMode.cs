namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Defines mode of workflow edit context.
    /// </summary>
    internal enum WorkflowEditContextMode
    {
        /// <summary>
        /// Default mode. Provides checkin workflow definition upon SubmitChanges invocation.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Workflow definition overriding mode.
        /// </summary>
        Override,
    }
}
