namespace SelleZo.Sequence.Activities
{
    using SelleZo.Sequence.Activities.Operations;

    /// <summary>
    ///     Interface for the <see cref="Sequence.Activity"/> Extension
    /// </summary>
    public interface IActivityOneClickActionExtension : IWorkflowElementExtension
    {
        /// <summary>
        /// Gets or sets the oneclick action.
        /// </summary>
        /// <value>
        /// The oneclick action.
        /// </value>
        OneClickAction OneClickAction { get; set; }
        /// <summary>
        /// Gets the executor.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>OneClickActionExecutor</returns>
        OneClickActionExecutor GetExecutor(object instance);
    }
}
