using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's workflow statistics service: each statistic item of a workflow is a named
	/// query ("Expression") that the statistics data provider of the "persistence" section runs
	/// over the workflow's instances, giving one number.
	/// </summary>
	public sealed class WorkflowStatisticsService : WorkflowEngineService, IWorkflowStatisticsService
	{
		IWorkflowStatisticsDataProvider DataProvider
		{
			get { return Engine.GetDataProviderWithCheck<IWorkflowStatisticsDataProvider>(); }
		}

		/// <summary>
		/// The values of the workflow's statistic items, by item name.
		/// </summary>
		public IDictionary<string, double> GetWorkflowStatistics(Workflow workflow)
		{
			Guard.ArgumentNotNull("workflow", workflow);

			var statistics = new WorkflowStatisticsDictionary();
			foreach (WorkflowStatisticItem item in StatisticItems(workflow))
			{
				statistics[item.Name] = CalculateStatistics(item);
			}
			return statistics;
		}

		public double CalculateStatistics(WorkflowStatisticItem statisticItem)
		{
			Guard.ArgumentNotNull("statisticItem", statisticItem);

			Workflow workflow = OwnerWorkflow(statisticItem);
			return DataProvider.ExecuteStatisticsQuery(workflow == null ? Guid.Empty : workflow.Id, statisticItem.Name, statisticItem.Get<string>("Expression"));
		}

		/// <summary>
		/// An expression is valid when the store can run it for the workflow.
		/// </summary>
		public bool ValidateStatisticsExpression(Guid workflowId, string expression)
		{
			if (string.IsNullOrEmpty(expression))
			{
				return false;
			}

			try
			{
				DataProvider.ExecuteStatisticsQuery(workflowId, null, expression);
				return true;
			}
			catch (Exception ex)
			{
				if (Diagnostics.DiagnosticUtility.Runtime.ShouldTraceWarning)
				{
					Diagnostics.DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Warning, ex);
				}
				return false;
			}
		}

		static IEnumerable<WorkflowStatisticItem> StatisticItems(WorkflowElement element)
		{
			foreach (WorkflowElement child in element.EnumerateChildWorkflowElements(false))
			{
				if (child is WorkflowStatisticItem)
				{
					yield return (WorkflowStatisticItem)child;
				}
				else if (!(child is Activity))
				{
					foreach (WorkflowStatisticItem item in StatisticItems(child))
					{
						yield return item;
					}
				}
			}
		}

		static Workflow OwnerWorkflow(WorkflowElement element)
		{
			while (element != null && !(element is Workflow))
			{
				element = element.Parent;
			}
			return (Workflow)element;
		}
	}
}
