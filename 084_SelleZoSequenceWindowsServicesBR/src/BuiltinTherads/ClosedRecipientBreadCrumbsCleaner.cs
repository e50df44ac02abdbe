/*
 * Deletes the recipient breadcrumbs of closed workflow instances between two dates with one
 * data-provider call. The service count and mod value are passed through unchanged. Any exception
 * is traced and written to the event log instead of being rethrown.
 */
using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{

	public class ClosedRecipientBreadCrumbsCleaner : IClosedRecipientBreadCrumbsCleaner
	{

		public void DeleteClosedRecipientBreadCrumbs(IWorkflowEngine engine, int numOfServices, int modValue, DateTime fromDate, DateTime toDate, ref bool bAbort)
		{
			try
			{
				engine.GetDataProvider<IClosedRecipientBreadCrumbsCleanerDataProvider>().DeleteClosedRecipientBreadCrumbs(numOfServices, modValue, fromDate, toDate);
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nDeleting recipient breadcrumbs of closed workflow instances.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
