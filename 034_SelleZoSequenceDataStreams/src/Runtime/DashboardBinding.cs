/*
 * Binds a dashboard to its tiles and filters and serializes them. The descriptor-based constructor
 * resolves both lists once, at construction. It orders the dashboard's tiles and the parent data
 * stream's dashboard filters by Order and keeps only those the data stream descriptor can resolve.
 * The other constructor takes lists that are already built. GetContent wraps the stored lists and
 * the request in a DashboardContent, which writes one complete object: name, id, tiles array,
 * filtersVisibility and filters. Tile bindings can be enumerated both as a plain and as a generic
 * sequence, and filter bindings through IEnumerable of IDashboardFilterBinding.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    [DataContract]
    internal class DashboardBinding : IDashboardBinding, IDataStreamElementBinding
    {
        Dashboard dashboard;
        IEnumerable<TileBinding> tileBindings;
        IEnumerable<IDashboardFilterBinding> filterBindings;

        internal DashboardBinding(DashboardDescriptor dashboardDescriptor)
        {
            // DashboardDescriptor and dashboard must be set before the two builders below, which
            // read both.
            this.DashboardDescriptor = dashboardDescriptor;
            this.dashboard = this.DashboardDescriptor.Dashboard;
            this.tileBindings = this.GetTileBindings();
            this.filterBindings = this.GetDashboardFiltersBindings();
        }

        private List<IDashboardFilterBinding> GetDashboardFiltersBindings()
        {
            // Filters come from the parent data stream, not from the dashboard. The cast throws if
            // the parent is not a DataStream.
            var filters = ((DataStream)dashboard.Parent).DashboardFilters;
            var filterBindings = new List<IDashboardFilterBinding>();
            foreach (var filter in filters.OrderBy(m => m.Order))
            {
                // A filter id with no descriptor is skipped without error.
                var binding = this.DashboardDescriptor.DataStreamDescriptor.FilterDescriptors[filter.Id];

                if (binding != null)
                {
                    filterBindings.Add(binding.DashboardFilterBinding);
                }
            }
            return filterBindings;
        }

        private List<TileBinding> GetTileBindings()
        {
            var tileBindings = new List<TileBinding>();
            var tiles = this.dashboard.Tiles;
            foreach (var tile in tiles.OrderBy(t => t.Order))
            {
                // Example: three tiles where one visual has no descriptor give two bindings, in
                // Order order.
                var div = this.DashboardDescriptor.DataStreamDescriptor.VisualDescriptors[tile.Visual];
                if (div != null)
                    tileBindings.Add(new TileBinding(tile, div.VisualBinding));
            }
            return tileBindings;
        }

        /// <summary>
        /// Built this way, DashboardDescriptor stays null and the lists are stored exactly as
        /// given. They are enumerated again on every write.
        /// </summary>
        internal DashboardBinding(
            Dashboard dashboard,
            IEnumerable<TileBinding> tileBindings,
            IEnumerable<IDashboardFilterBinding> filterBindings)
        {
            Guard.ArgumentNotNull(nameof(dashboard), dashboard);
            Guard.ArgumentNotNull(nameof(tileBindings), tileBindings);
            this.dashboard = dashboard;
            this.tileBindings = tileBindings;
            this.filterBindings = filterBindings;
        }

        internal DashboardDescriptor DashboardDescriptor { get; }

        public object GetContent(IRequest request)
        {
            return new DashboardContent(this.dashboard, this.tileBindings, this.filterBindings, request);
        }

        /// <summary>
        /// The non-generic enumerator yields tile bindings, not filters.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this.tileBindings.GetEnumerator();
        }

        IEnumerator<IDashboardFilterBinding> IEnumerable<IDashboardFilterBinding>.GetEnumerator()
        {
            return this.filterBindings.GetEnumerator();
        }

        IEnumerator<TileBinding> IEnumerable<TileBinding>.GetEnumerator()
        {
            return this.tileBindings.GetEnumerator();
        }

        class DashboardContent : IRawObject
        {
            private IRequest request;
            /// <summary>
            /// Both lists are held only as IDataStreamElementBinding, and only GetContent is called
            /// on them.
            /// </summary>
            private IEnumerable<IDataStreamElementBinding> tileBindings;
            private IEnumerable<IDataStreamElementBinding> filterBindings;
            private Dashboard dashboard;

            public DashboardContent(Dashboard dashboard, IEnumerable<IDataStreamElementBinding> tileBindings, IEnumerable<IDataStreamElementBinding> filterBindings, IRequest request)
            {
                this.request = request;
                this.dashboard = dashboard;
                this.tileBindings = tileBindings;
                this.filterBindings = filterBindings;
            }

            private void WriteTileBindings(IRawObjectWriter writer)
            {
                foreach (var binding in this.tileBindings)
                {
                    writer.WriteValue(binding.GetContent(request));
                }
            }

            private void WriteFilterBindings(IRawObjectWriter writer)
            {
                foreach (var binding in this.filterBindings)
                {
                    writer.WriteValue(binding.GetContent(request));
                }
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Unlike the visual contents, dashboard content opens and closes its own object.
                writer.WriteStartObject();
                writer.WritePropertyName("name");
                writer.WriteValue(dashboard.Name);
                writer.WritePropertyName("id");
                writer.WriteValue(dashboard.Id);
                writer.WritePropertyName("tiles");
                writer.WriteStartArray();
                WriteTileBindings(writer);
                writer.WriteEndArray();
                writer.WritePropertyName("filtersVisibility");
                writer.WriteValue(dashboard.DashboardFiltersVisibility);
                writer.WritePropertyName("filters");
                // The comparison is exact and case-sensitive. When visibility is "Hidden", no
                // filter array is written and the filter bindings are never asked for content.
                if (dashboard.DashboardFiltersVisibility != "Hidden")
                {
                    writer.WriteStartArray();
                    WriteFilterBindings(writer);
                    writer.WriteEndArray();
                }

                writer.WriteEndObject();
            }
        }
    }



}
