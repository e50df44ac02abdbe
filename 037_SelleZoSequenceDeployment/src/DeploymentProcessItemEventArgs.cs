using System;

namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// Provides information about deployment completion of an item.
    /// </summary>
    sealed class DeploymentProcessItemEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// The status is fixed at creation; the other fields are optional and stay null unless set
        /// in an initializer.
        /// </summary>
        internal DeploymentProcessItemEventArgs(DeploymentProcessItemStatus itemStatus)
        {
            this.Status = itemStatus;
        }

        #endregion
        
        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        internal string ItemType { get; set; }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        internal string ItemName { get; set; }

        /// <summary>
        /// Gets the status of the item.
        /// </summary>
        internal DeploymentProcessItemStatus Status { get; set; }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        internal DeploymentDefinition Definition { get; set; }

        /// <summary>
        /// Gets the error associated with the operation, if any.
        /// </summary>
        internal Exception Error { get; set; }

        /// <summary>
        /// Gets the custom message.
        /// </summary>
        internal string CustomMessage { get; set; }

    }
}
