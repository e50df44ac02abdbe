namespace SelleZo.Sequence.Diagnostics.Views
{
	/// <summary>
	/// Which stuck workflow instances the error-handling view lists: those whose activity failed, or
	/// those left abandoned in a process (the view's drop-down posts the numbers).
	/// </summary>
	public enum StuckWorkflowInstanceViewType
	{
		Failed = 1,
		AbandonedProcess = 2
	}
}
