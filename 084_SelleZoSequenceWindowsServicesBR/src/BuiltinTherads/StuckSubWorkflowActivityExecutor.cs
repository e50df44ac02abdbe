/*
 * Asks the data provider for activity instance ids and, for each instance that still exists,
 * redirects its workflow instance through the execution service. numOfServices, modValue and
 * pageSize are passed unchanged to the provider, which decides which ids come back. The ref abort
 * flag is checked before each id, so a caller can stop the loop between items. A failure on one id
 * is traced and logged and the loop continues. A failure in the service lookups or in the id
 * enumeration ends the pass.
 */
using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Moves on the workflow instances whose sub-workflow activity stayed behind after its
	/// sub-workflow ended: each such activity instance's workflow instance is redirected.
	/// </summary>
	public class StuckSubWorkflowActivityExecutor : IStuckSubWorkflowActivityExecutor
	{
		public void Execute(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool abort)
		{
			try
			{
				var executionService = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				var provider = engine.GetDataProviderWithCheck<IStuckSubWorkflowActivityExecutorDataProvider>();

				foreach (long activityInstanceId in provider.GetActivityInstanceIds(numOfServices, modValue, pageSize))
				{
					if (abort)
					{
						break;
					}

					try
					{
						ActivityInstance activityInstance = executionService.GetActivityInstance(activityInstanceId);
						// An id whose activity instance is no longer found is skipped without any
						// log entry.
						if (activityInstance != null)
						{
							executionService.RedirectWorkflowInstance(activityInstance.WorkflowInstanceId);
						}
					}
					catch (Exception ex)
					{
						string errMsg = string.Format("SEQUENCE Background Runtime Service.\nExecuting stuck sub-workflow activities. Failed to execute activity instance {0}.", activityInstanceId);
						DiagnosticUtility.Runtime.TraceException(errMsg, ex);
						DiagnosticUtility.EventLog.LogError(errMsg, ex);
					}
				}
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nExecuting stuck sub-workflow activities.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
