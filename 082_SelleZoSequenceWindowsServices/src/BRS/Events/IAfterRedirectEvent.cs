/*
 * Event contract that handles workflow instance notifications after a redirect.
 */
namespace SelleZo.Sequence.WindowsServices.BRS.Events
{
	public interface IAfterRedirectEvent : IEvent
	{
		void OnAfterRedirect(object sender, WorkflowInstanceEventArgs args);
	}
}
