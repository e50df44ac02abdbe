namespace SelleZo.Sequence.Diagnostics.Views
{
	using SelleZo.Sequence.Views;

	/// <summary>
	/// The engine's view of stuck workflow instances; CreateViewSettings hands out a
	/// StuckWorkflowInstancesViewSettings.
	/// </summary>
	public interface IStuckWorkflowInstancesViewService : IViewService
	{
	}
}
