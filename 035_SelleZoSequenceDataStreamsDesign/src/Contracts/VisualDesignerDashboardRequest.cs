using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Runtime;
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
	/// <summary>
	/// Contains a request for the visual designer dashboard.
	/// </summary>
	[DataContract]
    [ComponentController(typeof(VisualDesignerDashboardHandlerFactory), typeof(IRequestHandlerFactory))]
    public class VisualDesignerDashboardRequest : IRequest
	{
		/// <summary>
		/// Routed to VisualDesignerDashboardHandlerFactory by the ComponentController attribute.
		/// The dictionaries are created lazily with case-insensitive keys.
		/// </summary>
		private IDictionary<string, object> parameters;
		private IDictionary<string, object> properties;

		/// <summary>
		/// Gets or sets the visual id to get as dashboard.
		/// </summary>
		/// <value>
		/// Visual id.
		/// </value>
		[DataMember(Name = "visualId")]
		public Guid VisualId { get; set; }

		/// <summary>
		/// Gets or sets the dashboard name.
		/// </summary>
		/// <value>
		/// Dashboard name.
		/// </value>
		[DataMember(Name = "dashboardName")]
		public string DashboardName { get; set; }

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
					// CompareExchange keeps the first dictionary created, so a race on first
					// access still yields one shared instance.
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
					// Properties have no DataMember, so they stay on the server and are not
					// serialized.
					Interlocked.CompareExchange(ref this.properties, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null);
				}

				return this.properties;
			}
		}
	}
}
