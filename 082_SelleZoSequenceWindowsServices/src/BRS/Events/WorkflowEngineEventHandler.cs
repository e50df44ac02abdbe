/*
 * Delegate shape for the redirect events, carrying workflow instance event arguments.
 */
namespace SelleZo.Sequence.WindowsServices.BRS.Events
{
	public delegate void WorkflowEngineEventHandler(object sender, WorkflowInstanceEventArgs args);
}
