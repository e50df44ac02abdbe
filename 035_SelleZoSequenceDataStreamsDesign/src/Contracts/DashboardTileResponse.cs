using System.Runtime.Serialization;

using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
	/// <summary>
	/// Contains a response for the dashboard tile requests and the dashboard tile response.
	/// </summary>
	[DataContract]
	public sealed class DashboardTileResponse : IResponse
    {
		/// <summary>
		/// Gets or sets the status code.
		/// </summary>
		/// <value>
		/// Status code.
		/// </value>
		[DataMember(Name = "status")]
		public int Status { get; set; }
		
		/// <summary>
		/// Gets or sets the status description.
		/// </summary>
		/// <value>
		/// Status description string.
		/// </value>
		[DataMember(Name = "statusDescription")]
		public string StatusDescription { get; set; }

		/// <summary>
		/// Gets or sets the dashboard tile content.
		/// </summary>
		/// <value>
		/// Dashboard tile content.
		/// </value>
		[DataMember(Name = "tile")]
		public object Tile { get; set; }

		/// <summary>
		/// The tile content is what the request pipeline takes as this response's payload.
		/// </summary>
		object IResponse.Content
		{
			get { return Tile; }
		}
	}
}
