/*
 * Data contract for one data view request with an id, a name, serialized parameters and an
 * unserialized Properties bag. Both dictionaries are created on first read with CompareExchange,
 * and here the Parameters keys compare without regard to case. SetProperties lets internal code
 * swap in a whole Properties dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    using System;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.DataStreams.Runtime;

    [DataContract]
    [ComponentController(typeof(DataViewHandlerFactory), typeof(IRequestHandlerFactory))]
    public sealed class DataViewRequest : IRequest
    {
        private IDictionary<string, object> parameters;
        private IDictionary<string, object> properties;

        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters
        {
            get
            {
                if (parameters == null)
                {
                    Interlocked.CompareExchange(ref parameters, new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
                }

                return this.parameters;
            }
        }

        public IDictionary<string, object> Properties
        {
            get
            {
                if (properties == null)
                {
                    Interlocked.CompareExchange(ref properties, new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
                }

                return this.properties;
            }
        }

        internal void SetProperties(IDictionary<string, object> properties)
        {
            // Stores the given dictionary itself, not a copy, so later changes made by either
            // holder are seen by both. Passing null makes the next Properties read create a fresh
            // empty dictionary.
            this.properties = properties;
        }
    }
}
