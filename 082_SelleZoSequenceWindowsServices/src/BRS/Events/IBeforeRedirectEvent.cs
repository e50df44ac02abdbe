/*
 * Event contract that handles workflow instance notifications before a redirect.
 */
namespace SelleZo.Sequence.WindowsServices.BRS.Events
{
	public interface IBeforeRedirectEvent : IEvent
	{
		void OnBeforeRedirect(object sender, WorkflowInstanceEventArgs args);
	}
}
