/*
 * Page listing a workflow instance's variables in a paged grid inside a wizard form. The instance
 * id comes from the request, and the instance is loaded once through the workflow execution
 * service. Access needs runtime view rights on the instance and design-time view rights on its
 * workflow. The grid binds one page of variables at a time, sorted by name, and gives the full
 * count as its virtual item count so the pager covers all of them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Runtime;
using System.Linq;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Security.Permissions;
using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;

namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowInstanceVariablesPreview : WorkflowPage
	{
		/// <summary>
		/// -1 means both not parsed yet and no valid id, so an unparsable id is parsed again on
		/// each read.
		/// </summary>
		long workflowInstanceId = -1;

		protected long WorkflowInstanceId
		{
			get
			{
				if (workflowInstanceId == -1)
				{
					// TryParse writes 0 on failure, so the field is set back to -1.
					if (Int64.TryParse(Request["workflowInstanceId"], out workflowInstanceId) == false)
					{
						workflowInstanceId = -1;
					}
				}

				return workflowInstanceId;
			}
		}

		WorkflowInstance workflowInstance;

		public virtual WorkflowInstance WorkflowInstance
		{
			get
			{
				// Cached after the first lookup; a null result is looked up again on the next
				// read.
				if (workflowInstance == null)
				{
					IWorkflowExecutionService service = Engine.GetService<IWorkflowExecutionService>();
					workflowInstance = service.GetWorkflowInstance(WorkflowInstanceId);
				}

				return workflowInstance;
			}
		}

		protected void gridVariables_ItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
			{
				// Each row's data item is one name/value pair taken from the instance's Variables.
				var dataItem = (KeyValuePair<string, object>)e.Item.DataItem;
				Label lblName = e.Item.FindControl<Label>("lblName");
				Label lblValue = e.Item.FindControl<Label>("lblValue");

				lblName.Text = dataItem.Key;
				// A null value shows as empty text; the tooltip repeats the full text.
				lblValue.Text = (dataItem.Value != null ? dataItem.Value.ToString() : String.Empty);
				lblValue.ToolTip = lblValue.Text;
			}
		}

		protected void gridVariables_PageIndexChanged(object sender, GridPageChangedEventArgs e)
		{
			var grid = WizardForm.ActivePage.FindControl<RadGrid>("gridVariables");
			// NeedDataSource slices the variables by CurrentPageIndex, so the new index decides
			// which page is bound next.
			grid.MasterTableView.CurrentPageIndex = e.NewPageIndex;
		}

		protected override bool IsAccessAllowed()
		{
			WorkflowInstance workflowInstance = WorkflowInstance;

			// Both checks must pass.
			return workflowInstance.AuthorizationContext.CheckAccess(WorkflowRuntimeAuthorizedActions.ViewInstance) && HasDesignTimePermissions(workflowInstance.Workflow, WorkflowDesignTimeAuthorizedActions.View);
		}

		protected void gridVariables_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			var grid = WizardForm.ActivePage.FindControl<RadGrid>("gridVariables");

			int itemsPerPage = grid.MasterTableView.PageSize;
			int currentPage = grid.MasterTableView.CurrentPageIndex;

			// The full count goes to VirtualItemCount while only one page is bound, so the pager
			// shows every page.
			grid.MasterTableView.VirtualItemCount = WorkflowInstance.Variables.Count;
			// With 25 variables, page size 10 and page index 2, this skips 20 and takes the last
			// 5.
			grid.DataSource = WorkflowInstance.Variables.OrderBy(v => v.Key).Skip(currentPage * itemsPerPage).Take(itemsPerPage);
		}
	}
}
