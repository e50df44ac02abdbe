using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// ClosedRecipientBreadCrumbsCleaner interface.
	/// </summary>
	public interface IClosedRecipientBreadCrumbsCleaner
	{
		/// <summary>
		/// It deletes all breadcrumbs (log entries) for recipients who were actually on a task and the instance
		/// is not active anymore.
		/// </summary>
		void DeleteClosedRecipientBreadCrumbs(IWorkflowEngine engine, int numOfServices, int modValue, DateTime fromDate, DateTime toDate, ref bool bAbort);
	}
}
