/*
 * Answers a visual designer dashboard request by wrapping one visual in a single-tile dashboard
 * built on the fly. The visual is looked up by VisualId in the data stream descriptor. If it is
 * found, a dashboard with one 4 by 4 tile that points at the visual is created, the tile is bound
 * to the visual's binding, and the dashboard binding renders the content returned in an OK
 * response.
 */
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using System.Threading;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	/// <summary>
	/// Handles the visual designer dashboard requests.
	/// </summary>
	sealed class VisualDesignerDashboardHandler : IRequestHandler
	{
		private DataStreamDescriptor descriptor;

        /// <summary>
        /// Initializes a new instance of the VisualDesignerDashboardHandler class.
        /// </summary>
        /// <param name="descriptor">The datastream descriptor.</param>
        public VisualDesignerDashboardHandler(DataStreamDescriptor descriptor)
		{
			this.descriptor = descriptor;
		}

        /// <summary>
        /// Process the request async.
        /// </summary>
        /// <param name="request">The current request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response task.</returns>
        public Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
		{
			// This is a direct cast, so any other request type throws InvalidCastException instead
			// of returning an error response.
			VisualDesignerDashboardRequest dashboardRequest = (VisualDesignerDashboardRequest)request;
			VisualDescriptor visualDescriptor = descriptor.VisualDescriptors[dashboardRequest.VisualId];

			if (visualDescriptor == null)
			{
				// The not-found message shows the request's DashboardName, although the lookup
				// used VisualId.
				return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.NotFound, string.Format(Rs.ErrorDashboardNotFound, dashboardRequest.DashboardName)));
			}

			Dashboard dashboard = CreateDashboard(visualDescriptor.Visual.Id);
			// Index 0 is safe because CreateDashboard adds exactly one tile.
			TileBinding tileBinding = new VisualDesignerTileBinding(dashboard.Tiles[0], visualDescriptor.VisualBinding);
            // The binding receives only this one tile binding and no filter bindings.
            DesigntimeDashboardBinding dashBinding = new DesigntimeDashboardBinding(dashboard, new TileBinding[] { tileBinding });
            DashboardResponse response = new DashboardResponse() { Status = (int)ResponseStatusCode.OK, Dashboard = dashBinding.GetContent(request) };
            
            return Task.FromResult((IResponse)response);
        }

		private static Dashboard CreateDashboard(Guid visualId)
		{
			// The name is fixed; the dashboard is not loaded by the requested DashboardName.
			Dashboard dashboard = new Dashboard()
			{
				Name = "Dashboard1",
			};

			// Order 0 and a 4 by 4 size give the single visual the whole default tile area.
			dashboard.Tiles.Add(new Tile()
			{
				Visual = visualId,
				SizeX = 4,
				SizeY = 4,
				Order = 0,
			});

			return dashboard;
		}

		private class VisualDesignerTileBinding : TileBinding
		{
			public VisualDesignerTileBinding(Tile tile, IDataStreamElementBinding visual)
				: base(tile, visual)
			{
			}
		}

		private class VisualDesignerDashboardBinding : DashboardBinding
		{
			public VisualDesignerDashboardBinding(Dashboard dashboard, System.Collections.Generic.IList<TileBinding> tileBindings, System.Collections.Generic.IList<IDashboardFilterBinding> filterBindings)
				:base(dashboard, tileBindings, filterBindings)
			{
			}
		}

	}
}
