namespace SelleZo.Sequence.Activities.Operations
{
    using SelleZo.Sequence.Data;

    /// <summary>
    ///     Interface for the <see cref="Sequence.Activity" /> Executor
    /// </summary>
    public interface IEntityBoundActivityExecutor
    {
        /// <summary>
        /// Creates the data manager.
        /// </summary>
        /// <returns>DataContextManager</returns>
        DataContextManager CreateDataManager();
        /// <summary>
        /// Creates the data context.
        /// </summary>
        /// <returns>DataContext</returns>
        DataContext CreateDataContext();
        /// <summary>
        /// Determines whether [can submit changes].
        /// </summary>
        /// <returns>True/False</returns>
        bool CanSubmitChanges();
        /// <summary>
        /// Submits the changes.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <param name="submitArgument">The submit argument.</param>
        void SubmitChanges(DataContextManager dataManager, object submitArgument);
    }
}
