namespace SelleZo.Sequence.Diagnostics.Views
{
	/// <summary>
	/// Which stuck workflow instances the error-handling view lists: those whose activity failed,
	/// those left abandoned in a process, those whose failed activity was compensated, and those
	/// stalled on a task assigned to nobody (the view's drop-down posts the numbers 1 to 4).
	/// </summary>
	public enum StuckWorkflowInstanceViewType
	{
		Failed = 1,
		AbandonedProcess = 2,
		CompensatedProcess = 3,
		UnassignedTasks = 4
	}
}
