/*
 * Maps a view name to a concrete web view type from a fixed table and creates that type through
 * its parameterless constructor. Names are matched without regard to case, and a null or unknown
 * name raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Views;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// Makes the explorer's web views by the names the explorer and its pages use.
	/// </summary>
	public class AspUIViewFactory : IUIViewFactory
	{
		/// <summary>
		/// Built once per process and only read afterwards. A key is not always its type's name:
		/// "StageBarView" maps to WorkflowStageBarView, and the two Asp entries come from the Forms
		/// client namespace.
		/// </summary>
		private static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "WorkflowExplorerView", typeof(WorkflowExplorerView) },
			{ "WorkflowExplorerDialogView", typeof(WorkflowExplorerDialogView) },
			{ "ToolBarView", typeof(ToolBarView) },
			{ "TabsView", typeof(TabsView) },
			{ "StageBarView", typeof(WorkflowStageBarView) },
			{ "WorkflowTreeView", typeof(WorkflowTreeView) },
			{ "ExternalLinksView", typeof(ExternalLinksView) },
			{ "WorkflowPropertiesView", typeof(WorkflowPropertiesView) },
			{ "ActivityPropertiesView", typeof(ActivityPropertiesView) },
			{ "NotificationView", typeof(NotificationView) },
			{ "WorkflowDiagramView", typeof(WorkflowDiagramView) },
			{ "ProcessWallView", typeof(ProcessWallView) },
			{ "FormView", typeof(FormView) },
			{ "TaskFormView", typeof(TaskFormView) },
			{ "MessageDetailsView", typeof(MessageDetailsView) },
			{ "CreateMessageView", typeof(CreateMessageView) },
			{ "AddMessageRecipientsView", typeof(AddMessageRecipientsView) },
			{ "ReassignMessageRecipientsView", typeof(ReassignMessageRecipientsView) },
			{ "RecallMessageRecipientsView", typeof(RecallMessageRecipientsView) },
			{ "MessageRecipientsTreeView", typeof(MessageRecipientsTreeView) },
			{ "ActivityRollbackConfirmationView", typeof(ActivityRollbackConfirmationView) },
			{ "DelegationStartConfirmationView", typeof(DelegationStartConfirmationView) },
			{ "AspFormView", typeof(SelleZo.Sequence.Forms.Client.Web.UI.Views.AspFormView) },
			{ "AspTaskView", typeof(SelleZo.Sequence.Forms.Client.Web.UI.Views.AspTaskView) },
		};

		public IUIView CreateView(string viewName)
		{
			// Each call gives a new instance; a view type without a public parameterless
			// constructor makes Activator throw.
			return (IUIView)Activator.CreateInstance(GetViewType(viewName));
		}

		/// <summary>
		/// Throws for a name that names no view.
		/// </summary>
		public Type GetViewType(string viewName)
		{
			Type type;
			// The null check comes first because TryGetValue throws ArgumentNullException for a
			// null key. For example, "toolbarview" finds ToolBarView, while "Unknown" throws.
			if (viewName == null || !viewTypes.TryGetValue(viewName, out type))
				throw new ArgumentException("There is no view named '" + viewName + "'.", "viewName");

			return type;
		}
	}
}
