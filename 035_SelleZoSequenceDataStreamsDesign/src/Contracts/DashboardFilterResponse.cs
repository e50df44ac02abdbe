using System.Runtime.Serialization;

using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Contracts
{
	/// <summary>
	/// Contains a response for the visual designer dashboard filter requests.
	/// </summary>
	[DataContract]
	public sealed class DashboardFilterResponse : IResponse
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
		/// Gets or sets the dashboard filter content.
		/// </summary>
		/// <value>
		/// Dashboard filter content.
		/// </value>
		[DataMember(Name = "filter")]
		public object Filter { get; set; }

		/// <summary>
		/// The filter content is what the request pipeline takes as this response's payload.
		/// </summary>
		object IResponse.Content
        {
			get { return Filter; }
		}
	}
}
