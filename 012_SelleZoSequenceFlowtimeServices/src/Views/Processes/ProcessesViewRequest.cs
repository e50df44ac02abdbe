using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Processes
{
	/// <summary>
	/// A page of the workflows the user can start: those of a category (Guid.Empty for all) whose
	/// name holds the search text.
	/// </summary>
	[DataContract]
	public class ProcessesViewRequest : ListViewRequest
	{
		[DataMember]
		public Guid CategoryId { get; set; }

		[DataMember]
		public string SearchWorkflowName { get; set; }
	}
}
