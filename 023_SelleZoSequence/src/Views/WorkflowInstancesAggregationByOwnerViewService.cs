using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The summary of the processes the current user owns (the portal's "processes I own"): the
	/// user's running workflow instances that the user owns, read through the engine's instances
	/// view (view type Owner, state Open), one row per process with WorkflowSpaceId, WorkflowName,
	/// Count and LastStarted, as WorkflowInstancesAggregationViewService counts them. A host lists
	/// it under sequence.engine/services beside the instances view.
	/// </summary>
	public class WorkflowInstancesAggregationByOwnerViewService : WorkflowEngineService, IWorkflowInstancesAggregationByOwnerViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			return WorkflowInstancesAggregationViewService.Aggregate(Engine, WorkflowInstancesViewType.Owner, settings);
		}
	}
}
