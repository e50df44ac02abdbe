/*
 * Exposes a dashboard as a design-time binding that enumerates its tile bindings and renders the
 * dashboard as a JSON object. Tile bindings are either built from a DashboardDescriptor's
 * dashboard tiles or passed in directly. GetContent wraps the dashboard, the tile list and the
 * request in a DashboardContent. That content writes name, id and a "tiles" array holding each
 * tile binding's content in list order. The binding exposes no filter bindings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Security.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeDashboardBinding : IDesigntimeDashboardBinding
    {
        private Dashboard dashboard;
        private IEnumerable<TileBinding> tileBindings;

        public DesigntimeDashboardBinding(DashboardDescriptor dashboardDescriptor)
        {
            DashboardDescriptor = dashboardDescriptor;
            this.dashboard = DashboardDescriptor.Dashboard;

            var tileBindings = new List<TileBinding>();
            // Tiles are taken in ascending Order so the tiles array follows that order. A tile
            // whose visual has no descriptor in the data stream is skipped, so the list can be
            // shorter than dashboard.Tiles.
            foreach (var tile in dashboard.Tiles.OrderBy(t => t.Order))
            {
                var tileVisualDescriptor = DashboardDescriptor
                    .DataStreamDescriptor
                    .VisualDescriptors[tile.Visual];

                if (tileVisualDescriptor != null)
                {
                    tileBindings.Add(new TileBinding(tile, tileVisualDescriptor.VisualBinding));
                }
            }

            this.tileBindings = tileBindings;
        }

        internal DashboardDescriptor DashboardDescriptor { get; }

        /// <summary>
        /// Unlike the descriptor-based constructor, this one leaves DashboardDescriptor null and
        /// keeps the given sequence as it is, without sorting or filtering it.
        /// </summary>
        public DesigntimeDashboardBinding(Dashboard dashboard, IEnumerable<TileBinding> tileBindings)
        {
            Guard.ArgumentNotNull(nameof(dashboard), dashboard);
            Guard.ArgumentNotNull(nameof(tileBindings), tileBindings);

            this.dashboard = dashboard;
            this.tileBindings = tileBindings;
        }

        public object GetContent(IRequest request)
        {
            return new DashboardContent(dashboard, tileBindings, request);
        }

        IEnumerator<TileBinding> IEnumerable<TileBinding>.GetEnumerator()
        {
            return tileBindings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.tileBindings.GetEnumerator();
        }

        IEnumerator<IDashboardFilterBinding> IEnumerable<IDashboardFilterBinding>.GetEnumerator()
        {
            // Always empty, so callers enumerating filter bindings get none at design time.
            return Enumerable.Empty<IDashboardFilterBinding>().GetEnumerator();
        }

        private class DashboardContent : IRawObject
        {
            private IRequest request;
            private IEnumerable<IDataStreamElementBinding> tileBindings;
            private Dashboard dashboard;

            public DashboardContent(Dashboard dashboard, IEnumerable<IDataStreamElementBinding> tileBindings, IRequest request)
            {
                this.request = request;
                this.dashboard = dashboard;
                this.tileBindings = tileBindings;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("name");
                writer.WriteValue(dashboard.Name);

                writer.WritePropertyName("id");
                writer.WriteValue(dashboard.Id);

                writer.WritePropertyName("tiles");
                writer.WriteStartArray();
                WriteTileBindings(writer);
                writer.WriteEndArray();

                writer.WriteEndObject();
            }

            private void WriteTileBindings(IRawObjectWriter writer)
            {
                // Each tile's content object becomes one array element in enumeration order, and
                // every tile receives the same request.
                foreach (var tileBinding in tileBindings)
                {
                    writer.WriteValue(tileBinding.GetContent(request));
                }
            }
        }
    }
}
