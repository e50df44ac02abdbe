using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
    /// <summary>
    /// Represents a server request to show visual formatting preview results.
    /// </summary>
    [DataContract]
    public class VisualFormattingPreviewRequest : IRequest
    {
        /// <summary>
        /// Both dictionaries are created lazily on first read, so a deserialized request that
        /// omitted them still returns an empty dictionary rather than null.
        /// </summary>
        private IDictionary<string, object> parameters;
        private IDictionary<string, object> properties;

        /// <summary>
        /// Gets or sets the data view idenfier.
        /// </summary>
        [DataMember(Name = "visualId")]
        public Guid VisualId { get; set; }

        /// <summary>
        /// Gets the filter paramerers dictionary.
        /// </summary>
        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters
        {
            get
            {
                // CompareExchange publishes the new dictionary only if the field is still null, so
                // racing readers all end up sharing one instance and a losing thread's dictionary
                // is discarded.
                if (parameters == null)
                    Interlocked.CompareExchange(ref parameters,
                        new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);

                return parameters;
            }
        }

        /// <summary>
        /// Gets the additional request properties dictionary.
        /// </summary>
        public IDictionary<string, object> Properties
        {
            // Not a data member, so these properties are never serialized with the request.
            get
            {
                if (properties == null)
                    Interlocked.CompareExchange(ref properties,
                        new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);

                return properties;
            }
        }
    }
}
