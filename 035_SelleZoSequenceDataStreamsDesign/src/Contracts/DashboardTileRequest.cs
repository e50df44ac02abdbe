using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Runtime;
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
	/// <summary>
	/// Contains dashboard tile query parameters.
	/// </summary>
	[DataContract]
    [ComponentController(typeof(DashboardTileHandlerFactory), typeof(IRequestHandlerFactory))]
    public class DashboardTileRequest : IRequest
	{
		/// <summary>
		/// Both dictionaries are created lazily, on first access, with case-insensitive keys.
		/// </summary>
		private IDictionary<string, object> parameters;
		private IDictionary<string, object> properties;

		/// <summary>
		/// Gets or sets the dashboard name to request.
		/// </summary>
		/// <value>
		/// Dashboard name.
		/// </value>
		[DataMember(Name = "dashboardName")]
		public string DashboardName { get; set; }
		
		/// <summary>
		/// Gets or sets the tile id to request.
		/// </summary>
		/// <value>
		/// Tile id.
		/// </value>
		[DataMember(Name = "id")]
		public Guid TileId { get; set; }

		/// <summary>
		/// Gets the parameters from the request.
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
					// CompareExchange publishes only the first dictionary created, so threads
					// racing on first access all see the same instance and no entries are lost.
					Interlocked.CompareExchange(ref this.parameters, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
				}

				return this.parameters;
			}
		}

		/// <summary>
		/// Gets the request properties.
		/// </summary>
		/// <value>
		/// Request properties.
		/// </value>
		public IDictionary<string, object> Properties
		{
			get
			{
				if (this.properties == null)
				{
					// Properties carry server-side state and, having no DataMember, are not
					// serialized.
					Interlocked.CompareExchange(ref this.properties, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
				}

				return this.properties;
			}
		}
	}
}
