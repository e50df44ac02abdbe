/*
 * Data contract for a dashboard request. It carries a name, an id and serialized parameters, plus
 * a Properties bag that is not a data member and so stays out of the wire format. The
 * ComponentController attributes pair this request type with a runtime handler factory, and with a
 * design-time one named by an assembly-qualified string. Both dictionaries are created on first
 * read.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    [DataContract]
    [ComponentController(typeof(DashboardHandlerFactory), typeof(IRequestHandlerFactory))]
    [ComponentController(
        "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDashboardHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", 
        "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeRequestHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class DashboardRequest : IRequest
    {
        private IDictionary<string, object> parameters;
        private IDictionary<string, object> properties;

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters
        {
            get
            {
                if (parameters == null)
                {
                    // CompareExchange stores the new dictionary only if the field is still null.
                    // When two threads race, both get the same instance and the extra one is
                    // discarded. Keys here are case-sensitive.
                    Interlocked.CompareExchange(ref parameters, new System.Collections.Generic.Dictionary<string, object>(StringComparer.Ordinal), null);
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
                    // Created lazily in the same way, but Properties keys ignore case.
                    Interlocked.CompareExchange(ref properties, new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
                }

                return this.properties;
            }
        }
    }
}
