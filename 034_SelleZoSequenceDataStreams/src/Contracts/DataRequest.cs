/*
 * Data contract for a data request. It carries case-sensitive parameters, a list of data view
 * requests, and an unserialized Properties bag with case-insensitive keys. All three members are
 * created on first read with CompareExchange, so concurrent first reads share one instance.
 * DataViews can also be replaced through its setter. The ComponentController attributes link this
 * type to its runtime handler factory and to a design-time one.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    [DataContract]
    [ComponentController(typeof(DataHandlerFactory), typeof(IRequestHandlerFactory))]
    [ComponentController(
        "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDataHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeRequestHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class DataRequest : IRequest
    {
        private IDictionary<string, object> parameters;
        private Collection<DataViewRequest> dataViews;
        private IDictionary<string, object> properties;

        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters
        {
            get
            {
                if (parameters == null)
                {
                    // Ordinal comparer: "Region" and "region" are two different parameters.
                    Interlocked.CompareExchange(ref parameters, new System.Collections.Generic.Dictionary<string, object>(StringComparer.Ordinal), null);
                }

                return this.parameters;
            }
        }

        [DataMember(Name = "dataViews")]
        public Collection<DataViewRequest> DataViews
        {
            get
            {
                if (dataViews == null)
                {
                    // A creation race is settled by CompareExchange in the same way as for the
                    // dictionaries.
                    Interlocked.CompareExchange(ref dataViews, new System.Collections.ObjectModel.Collection<DataViewRequest>(), null);
                }

                return this.dataViews;
            }

            set
            {
                // Assigning null is allowed; the next read then creates and returns a new empty
                // collection.
                dataViews = value;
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
    }
}
