namespace SelleZo.Sequence.Jobs
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates a job message.
    /// </summary>
    public sealed class JobMessage
    {
        /// <summary>
        /// Created lazily, so messages without properties never allocate a dictionary.
        /// </summary>
        private IDictionary<string, object> properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobMessage"/> class.
        /// </summary>
        public JobMessage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobMessage"/> class.
        /// </summary>
        /// <param name="body">The message body.</param>
        public JobMessage(object body)
        {
            this.Body = body;
        }

        /// <summary>
        /// Gets or sets the message identifier.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the correlation identifier used to assist
        /// in finding messages through an execution chain.
        /// </summary>
        /// <value>
        /// The related message identifier.
        /// </value>
        public string CorrelationId { get; set; }

        /// <summary>
        /// Gets the optional message properties.
        /// </summary>
        /// <value>
        /// The message properties.
        /// </value>
        public IDictionary<string, object> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    // Keys are compared ordinal and case-insensitive, so "Key" and "key" refer to
                    // the same entry.
                    this.properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                }

                return this.properties;
            }
        }

        /// <summary>
        /// Gets or sets the message body.
        /// </summary>
        /// <value>
        /// The message body.
        /// </value>
        public object Body { get; set; }

        /// <summary>
        /// Gets a value indicating whether the case-insensitive
        /// properties dictionary has been initialized.
        /// </summary>
        /// <value>
        ///  <c>true</c> if initialized; otherwise, <c>false</c>.
        /// </value>
        internal bool HasProperties
        {
            // This checks for the dictionary without reading Properties, because reading
            // Properties would create it.
            get { return this.properties != null; }
        }
    }
}
