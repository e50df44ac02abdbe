/*
 * Base for bindings that turn a dashboard filter into request content. GetContent returns a writer
 * object whose WriteTo later emits the filter as one object with id, name, title (taken from
 * Alias), type, width and a values array. The binding's ConfigurationContentWriter then adds its
 * own members before the object closes. Nothing is written until WriteTo runs, so output reflects
 * the filter's state at that moment.
 */
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal abstract class DashboardFilterBinding<T> : IDashboardFilterBinding where T : DashboardFilter
    {
        internal T DashboardFilter;
        internal DashboardFilterDescriptor DashboardFilterDescriptor { get; }
        /// <summary>
        /// The default adds nothing. Overrides run inside the still-open object after the values
        /// array, so they should write only property name and value pairs and leave the object
        /// unclosed.
        /// </summary>
        internal virtual Action<IRawObjectWriter> ConfigurationContentWriter
        {
            get
            {
                return (IRawObjectWriter w) => { };
            }
        }

        internal DashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
        {
            Guard.ArgumentNotNull(nameof(filterDescriptor), filterDescriptor);
            DashboardFilterDescriptor = filterDescriptor;
            // The cast throws InvalidCastException when the descriptor's filter is not a T; a null
            // filter passes through as null.
            DashboardFilter = (T)DashboardFilterDescriptor.DashboardFilter;
        }
        /// <summary>
        /// This constructor leaves DashboardFilterDescriptor null, so members relying on it get
        /// null for bindings built from the filter alone.
        /// </summary>
        internal DashboardFilterBinding(T dashboardFilter)
        {
            Guard.ArgumentNotNull(nameof(dashboardFilter), dashboardFilter);
            DashboardFilter = dashboardFilter;
        }
        internal Guid DashboardFilterId
        {
            get
            {
                return DashboardFilter.Id;
            }
        }

        /// <summary>
        /// Routes interface calls to the virtual GetContent, so a subclass override serves both
        /// paths.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return GetContent(request);
        }

        public virtual object GetContent(IRequest request)
        {
            return new DashboardFilterContentWriter(DashboardFilter, request, ConfigurationContentWriter);
        }

        private class DashboardFilterContentWriter : IRawObject
        {
            private T filter;
            private IRequest request;

            private Action<IRawObjectWriter> ConfigurationWriter { get; }

            public DashboardFilterContentWriter(T filter, IRequest request, Action<IRawObjectWriter> ConfigurationWriter)
            {
                this.filter = filter;
                this.request = request;
                this.ConfigurationWriter = ConfigurationWriter;
            }

            private void WriteValues(IRawObjectWriter writer)
            {
                foreach (String namedParametersValues in filter.GetNamedParametersValues())
                {
                    writer.WriteValue(namedParametersValues);
                }
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                writer.WriteStartObject();

                DashboardFilterMetadataAttribute metadata = filter.GetMetadata();
                writer.WritePropertyName("id");
                writer.WriteValue(filter.Id);
                writer.WritePropertyName("name");
                writer.WriteValue(filter.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(filter.Alias);
                writer.WritePropertyName("type");
                writer.WriteValue(metadata.MetaDataTypeName);
                writer.WritePropertyName("width");
                writer.WriteValue(filter.Width);

                writer.WritePropertyName("values");
                writer.WriteStartArray();
                WriteValues(writer);
                writer.WriteEndArray();

                ConfigurationWriter(writer);

                writer.WriteEndObject();
            }
        }
    }
}
