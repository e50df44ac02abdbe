using System;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// The debugger's properties of a paused run (a <see cref="WorkflowInstance"/>): the run's
	/// values, its workflow's properties, and the break points the debugging service holds for it.
	/// </summary>
	public class WorkflowDebuggingTypeDescriptionProvider : TypeDescriptionProvider
	{
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			var workflowInstance = (WorkflowInstance)instance;
			var descriptor = new DebuggingTypeDescriptor();
			descriptor.AddValues("Workflow instance", workflowInstance);
			descriptor.AddProperties("Workflow", workflowInstance.Workflow);

			var debugging = workflowInstance.Engine.GetService<IWorkflowDebuggingService>();
			if (debugging != null)
			{
				foreach (InstanceBreakPoint breakPoint in debugging.GetBreakPoints(workflowInstance.Id))
				{
					InstanceBreakPoint shown = breakPoint;
					descriptor.Add("Break points", "Break point " + breakPoint.Id, () => LinkText(workflowInstance.Workflow.GetLink(shown.LinkId)) + (shown.Enabled ? string.Empty : " (disabled)"));
				}
			}
			return descriptor;
		}

		/// <summary>
		/// A link by the names of the activities it joins.
		/// </summary>
		internal static string LinkText(Link link)
		{
			return link == null ? string.Empty : Name(link.SourceActivity) + " -> " + Name(link.TargetActivity);
		}

		static string Name(Activity activity)
		{
			return activity == null ? string.Empty : activity.Name;
		}

		/// <summary>
		/// The engine of the debugger's request: the current one, or the web application's.
		/// </summary>
		internal static IWorkflowEngine Engine
		{
			get { return WorkflowRuntime.Engine ?? WorkflowEngineHttpModule.Engine; }
		}
	}
}
