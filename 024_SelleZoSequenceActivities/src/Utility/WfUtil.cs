using System;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 024's own workflow helper (the core's WfUtil is internal to it).
	/// </summary>
	internal static class WfUtil
	{
		/// <summary>
		/// The workflow of the engine's definition service that holds the activity with this id;
		/// null when the engine has no definition service or no workflow holds the activity.
		/// </summary>
		internal static Workflow GetWorkflowByActivityId(IServiceProviderEx engine, Guid activityId)
		{
			var definitionService = engine.GetService<IWorkflowDefinitionService>();
			return definitionService == null ? null : definitionService.Workflows.FirstOrDefault(w => w.GetActivity(activityId) != null);
		}
	}
}
