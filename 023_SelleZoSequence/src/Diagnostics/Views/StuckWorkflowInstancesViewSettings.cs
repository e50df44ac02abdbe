namespace SelleZo.Sequence.Diagnostics.Views
{
	using System;
	using SelleZo.Sequence.Views;

	/// <summary>
	/// The filter of the stuck workflow instances view: the kind of stuck instance, one instance id
	/// (0 for all), a workflow space (Guid.Empty for all) and the created/updated date ranges
	/// (null for open).
	/// </summary>
	[Serializable]
	public class StuckWorkflowInstancesViewSettings : ViewSettings
	{
		public StuckWorkflowInstanceViewType StuckWorkflowInstanceViewType { get; set; }

		public long WorkflowInstanceId { get; set; }

		public Guid WorkflowSpaceId { get; set; }

		public DateTime? UpdatedFrom { get; set; }

		public DateTime? UpdatedTo { get; set; }

		public DateTime? CreatedFrom { get; set; }

		public DateTime? CreatedTo { get; set; }

		public bool IncludeRowNumbers { get; set; }
	}
}
