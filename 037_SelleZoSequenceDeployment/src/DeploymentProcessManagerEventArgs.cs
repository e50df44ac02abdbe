using System;

namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// Provides information about deployment completion of an item.
    /// </summary>
    sealed class DeploymentProcessManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the number of processed items.
        /// </summary>
        internal int ItemsProcessedCount { get; set; }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        internal DeploymentDefinition Definition { get; set; }

        /// <summary>
        /// Gets the status of the item.
        /// </summary>
        internal DeploymentProcessItemStatus Status { get; set; }

        /// <summary>
        /// Gets the error associated with the operation, if any.
        /// </summary>
        internal Exception Error { get; set; }
    }
}
