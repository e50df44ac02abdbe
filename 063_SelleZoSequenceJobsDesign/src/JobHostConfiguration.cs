/*
 * Holds the identifying and connection settings for a job host. Id and ServiceName are public,
 * while ServerName, ManagementServiceUri and SecretKey can be set only within this assembly. Start
 * and Stop have empty bodies, so calling them changes nothing.
 */
namespace SelleZo.Sequence.Jobs.Design
{
    public sealed class JobHostConfiguration
    {
        /// <summary>
        /// Gets or sets the unique identifier for this configuration.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName { get; set; }

        internal string ServerName { get; set; }

        internal string ManagementServiceUri { get; set; }

        internal string SecretKey { get; set; }

        internal void Start()
        {
        }

        internal void Stop()
        {
        }
    }
}
