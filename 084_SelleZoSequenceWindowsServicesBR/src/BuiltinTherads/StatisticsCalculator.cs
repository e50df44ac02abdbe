/*
 * Runs one pass over every statistic item of the active workflows, handing each item to the
 * statistics data provider to compute. The abort flag is passed by reference and read before each
 * item, so a caller holding the same variable can stop the pass between items. A failing item is
 * traced and written to the event log, and the pass goes on. A failure in getting the services or
 * in walking the workflows ends the pass and is logged the same way.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Computes the statistics defined on the active workflows, one statistic at a time.
	/// </summary>
	public class StatisticsCalculator : IStatisticsCalculator
	{
		public void CalculateStatistics(IWorkflowEngine engine, ref bool bAbort)
		{
			try
			{
				var definitionService = engine.GetServiceWithCheck<IWorkflowDefinitionService>();
				var provider = engine.GetDataProviderWithCheck<IStatisticsDataProvider>();

				foreach (WorkflowStatisticItem statistic in definitionService.Workflows.Where(wf => wf.IsActive).SelectMany(wf => wf.Statistics.StatisticItems))
				{
					if (bAbort)
					{
						break;
					}

					try
					{
						provider.CalculateStatistics(statistic);
					}
					catch (Exception ex)
					{
						string errMsg = string.Format("SEQUENCE Background Runtime Service.\nCalculating statistics. Failed to calculate statistic {0}.", statistic.Name);
						DiagnosticUtility.Runtime.TraceException(errMsg, ex);
						DiagnosticUtility.EventLog.LogError(errMsg, ex);
					}
				}
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nCalculating statistics.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
