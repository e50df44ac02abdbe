namespace SelleZo.Sequence.Runtime
{
    using System;
    using SelleZo.Sequence.Data;

    /// <summary>
    /// Workflow persistence service contract.
    /// </summary>
    public interface IWorkflowPersistenceService
    {
        /// <summary>
        /// Gets data provider by specified type.
        /// </summary>
        /// <typeparam name="T">Provider type.</typeparam>
        /// <returns>Data provider object.</returns>
        T GetProvider<T>() where T : IDataProvider;
        /// <summary>
        /// Gets data provider by specified type.
        /// </summary>
        /// <param name="providerType">Provider type.</param>
        /// <returns>Data provider object.</returns>
        object GetProvider(Type providerType);
    }
}
