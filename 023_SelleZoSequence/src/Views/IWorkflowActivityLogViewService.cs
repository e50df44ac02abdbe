namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The engine's view of the activity log: one record per logged action (SubflowId,
	/// ActionKey, ActionName, ActionDate, Arguments, Formatter, ActionExecutorId,
	/// ActionOriginalExecutorId) of the workflow instance the settings name.
	/// </summary>
	public interface IWorkflowActivityLogViewService
	{
		WorkflowActivityLogViewSettings CreateViewSettings();

		ObjectDataReader GetView(WorkflowActivityLogViewSettings settings);
	}

	public class WorkflowActivityLogViewSettings
	{
		public long WorkflowInstanceId { get; set; }
	}
}
