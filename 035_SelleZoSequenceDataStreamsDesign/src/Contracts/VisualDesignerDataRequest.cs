/*
 * Carries a visual designer data request: a parameter dictionary and a list of data view requests
 * that are serialized, plus a properties dictionary that has no DataMember and so is left out of
 * serialization. Each collection is created on first read rather than in a constructor, so a
 * deserialized or new request never hands out null from these getters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading;

using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
    /// <summary>
    /// Contains the visual designer request.
    /// </summary>
    [DataContract]
    public class VisualDesignerDataRequest : IRequest
    {
        private IDictionary<string, object> parameters;
        private Collection<DataViewRequest> dataViews;
        private IDictionary<string, object> properties;

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>
        /// Request parameters.
        /// </value>
        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters
        {
            get
            {
                if (this.parameters == null)
                {
                    // Keys here use StringComparer.Ordinal, so case matters and "Top" and "top"
                    // are two parameters, whereas Properties ignores case. CompareExchange stores
                    // the new dictionary only while the field is still null, so threads racing on
                    // the first read all get the same instance.
                    Interlocked.CompareExchange(ref this.parameters, new Dictionary<string, object>(StringComparer.Ordinal), null);
                }

                return this.parameters;
            }
        }

        /// <summary>
        /// Gets or sets the dataviews.
        /// </summary>
        /// <value>
        /// Dataviews.
        /// </value>
        [DataMember(Name = "dataViews")]
        public Collection<DataViewRequest> DataViews
        {
            get
            {
                if (this.dataViews == null)
                {
                    Interlocked.CompareExchange(ref this.dataViews, new Collection<DataViewRequest>(), null);
                }

                return this.dataViews;
            }
            set
            {
                // Null may be assigned; the next get then creates a fresh empty collection.
                this.dataViews = value;
            }
        }

        /// <summary>
        /// Gets the request Properties.
        /// </summary>
        /// <value>
        /// Request Properties.
        /// </value>
        public IDictionary<string, object> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    // Same lazy, race-tolerant creation as Parameters, but keys here ignore case.
                    Interlocked.CompareExchange(ref this.properties, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
                }

                return this.properties;
            }
        }
    }
}
