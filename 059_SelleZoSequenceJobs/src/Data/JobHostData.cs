namespace SelleZo.Sequence.Jobs.Data
{
    using System;

    /// <summary>
    /// Represents contextual information about a job host.
    /// </summary>
    internal sealed class JobHostData
    {
        /// <summary>
        /// Gets or sets the globally unique identifier for the job host.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name identifying the job host.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the job host group.
        /// </summary>
        public string HostGroupName { get; set; }

        /// <summary>
        /// The job host display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The URI of the management service used by this job host.
        /// </summary>
        public string ManagementServiceUri { get; set; }

        /// <summary>
        /// Gets or sets the secret key of the job host.
        /// </summary>
        public string SecretKey { get; set; }
    }
}
