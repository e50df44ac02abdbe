/*
 * Asks the engine's late-status data provider to mark this instance's share of overdue workflow
 * instances; any exception is traced and written to the event log instead of leaving the method.
 */
using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Marks this instance's share of the running workflow instances that are past due as late.
	/// </summary>
	public class WorkflowLateStatusModifier : IWorkflowLateStatusModifier
	{
		public void UpdateWorkflowLateStatus(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort)
		{
			try
			{
				// The instance count and share index are passed on unchanged, so the provider
				// chooses which instances form this share.
				engine.GetDataProviderWithCheck<IWorkflowLateStatusDataProvider>().UpdateWorkflowLateStatus(numOfServices, modValue);
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nUpdating the late status of workflow instances.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
