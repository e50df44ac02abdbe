using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.DebuggerVisualizers;
using SelleZo.Sequence.Diagnostics.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Diagnostics
{
	/// <summary>
	/// The workflow debugger's visualizer services, registered as the factory "WorkflowDebugger"
	/// (appSettings "DebuggerVisualizers.Factory.WorkflowDebugger"): a quick watch window opened
	/// with "vis.f=WorkflowDebugger" evaluates in the paused run the window's query names
	/// ("workflowInstanceId", and "activityInstanceId" for the selected activity's instance, as
	/// the debugger's pages name them).
	/// </summary>
	public sealed class WorkflowDebuggerVisualizerServiceProviderFactory : IVisualizerServiceProviderFactory
	{
		public VisualizerServiceProvider CreateProvider(Page page)
		{
			HttpContext context = HttpContext.Current;
			long workflowInstanceId;
			if (context == null || !long.TryParse(context.Request.QueryString["workflowInstanceId"], out workflowInstanceId))
			{
				return null;
			}

			long activityInstanceId;
			long.TryParse(context.Request.QueryString["activityInstanceId"], out activityInstanceId);

			var run = new PausedRunEvaluator(workflowInstanceId, activityInstanceId);
			var provider = new VisualizerServiceProvider();
			provider.AddService(typeof(IDebuggeeExpressionEvaluator), run);
			provider.AddService(typeof(IQuickWatchUIService), run);
			return provider;
		}

		/// <summary>
		/// Evaluates an expression of the paused run as the run's own expressions are: "rt" is the
		/// run (and the selected activity's instance), so a variable reads as
		/// rt.WorkflowInstance.Variables["name"]. The quick watch keeps its own regions.
		/// </summary>
		sealed class PausedRunEvaluator : IDebuggeeExpressionEvaluator, IQuickWatchUIService
		{
			readonly long workflowInstanceId;
			readonly long activityInstanceId;

			public PausedRunEvaluator(long workflowInstanceId, long activityInstanceId)
			{
				this.workflowInstanceId = workflowInstanceId;
				this.activityInstanceId = activityInstanceId;
			}

			public object Evaluate(string expression, IVisualizerTrace trace)
			{
				IWorkflowEngine engine = WorkflowDebuggingTypeDescriptionProvider.Engine;
				WorkflowInstance workflowInstance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(this.workflowInstanceId);
				ActivityInstance activityInstance = workflowInstance.ActivityInstances.FirstOrDefault(i => i.Id == this.activityInstanceId);

				return SqExpression.Object(expression).Invoke(true, engine, workflowInstance, activityInstance);
			}

			public object GetRegion(string regionName, VisualizerServiceProvider provider)
			{
				return null;
			}
		}
	}
}
