using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Design.Model
{
	/// <summary>
	/// Model class for dashboard information.
	/// </summary>
	[DataContract]
	public class AddDashboardResponse
    {
		/// <summary>
		/// Gets or sets the dashboard Guid.
		/// </summary>
		/// <value>
		/// Dashboard Guid.
		/// </value>
		[DataMember]
		public Guid Id { get; set; }

		/// <summary>
		/// Gets or sets the dashboard name.
		/// </summary>
		/// <value>
		/// Dashboard name.
		/// </value>
		[DataMember]
		public string Name { get; set; }
	}
}
