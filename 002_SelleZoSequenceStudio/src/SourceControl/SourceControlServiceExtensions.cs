namespace SelleZo.Sequence.SourceControl
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// What a recursive get-version of a workflow would take: its elements that no other user has checked out, each
	/// with whether it was ever checked in (an element with no version is new).
	/// </summary>
	public static class SourceControlServiceExtensions
	{
		public static IEnumerable<WorkflowElementVersionItem> GetCanGetVersionRecursive(this ISourceControlService service, Workflow workflow, int userId)
		{
			var items = new List<WorkflowElementVersionItem>();
			foreach (var entry in service.GetWorkflowElementsStatus(workflow))
			{
				if (entry.Value != null && entry.Value.IsCheckedOut && entry.Value.CheckedOutByUserId != userId)
				{
					continue;
				}

				var versions = service.GetVersions(workflow.Id, entry.Key);
				items.Add(new WorkflowElementVersionItem(entry.Key, versions == null || !versions.Any()));
			}

			return items;
		}
	}

	/// <summary>
	/// A workflow element a get-version can take, and whether it was never checked in.
	/// </summary>
	public sealed class WorkflowElementVersionItem
	{
		public WorkflowElementVersionItem(WorkflowElement workflowElement, bool isNewWorkflowElement)
		{
			WorkflowElement = workflowElement;
			IsNewWorkflowElement = isNewWorkflowElement;
		}

		public WorkflowElement WorkflowElement { get; private set; }

		public bool IsNewWorkflowElement { get; private set; }
	}
}
