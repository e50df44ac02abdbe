using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
	/// <summary>
	/// Contains a request for the visual data preview.
	/// </summary>
	[DataContract]
	public class VisualDataPreviewRequest : IRequest
	{
		/// <summary>
		/// The dictionaries are created lazily, and parameter keys are matched case-insensitively.
		/// </summary>
		private IDictionary<string, object> parameters;
		private IDictionary<string, object> properties;

		/// <summary>
		/// Gets or sets the visual id to preview data for.
		/// </summary>
		/// <value>
		/// Visual id.
		/// </value>
		[DataMember(Name = "visualId")]
		public Guid VisualId { get; set; }

		/// <summary>
		/// Gets or sets the data query name.
		/// </summary>
		/// <value>
		/// Data query name.
		/// </value>
		[DataMember(Name = "queryName")]
		public string QueryName { get; set; }

		/// <summary>
		/// Gets the parameters for the request.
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
