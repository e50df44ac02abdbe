/*
 * Contract for paged workflow redirection that takes the service count and this service's mod
 * value, exposing before and after redirect events.
 */
using SelleZo.Sequence;
using SelleZo.Sequence.WindowsServices.BRS;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using SelleZo.Sequence.WindowsServices.BRS.Events;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	public interface IRedirector
	{
		event WorkflowEngineEventHandler BeforeRedirect;

		event WorkflowEngineEventHandler AfterRedirect;

		void RedirectWorkflows(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool bAbort);
	}
}
