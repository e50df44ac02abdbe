using System;

namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// Provides information about deployment completion of a process.
    /// </summary>
    public class DeploymentProcessEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the file path of the deployment package.
        /// </summary>
        public string PackageFilePath { get; internal set; }

        /// <summary>
        /// Gets the number of packaged items.
        /// </summary>
        public int PackagedItemsCount { get; internal set; }

        /// <summary>
        /// Gets the packaged items.
        /// </summary>
        public string[] PackagedItems { get; internal set; }

        /// <summary>
        /// Gets a value indicating if while processing deployment were any errors.
        /// </summary>
        public bool HasErrors { get; internal set; }

        /// <summary>
        /// Gets a value indicating if while processing deployment were any Warnings.
        /// </summary>
        public bool HasWarnings { get; internal set; }
    }
}
