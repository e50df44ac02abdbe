/*
 * Lists a workflow's statistics in a list box with Add, Edit, Remove and Refresh buttons. DataBind
 * fills the list and sizes it. OnPreRender points Add and, when an item is selected, Edit at modal
 * dialogs whose close callback reloads the page. Remove deletes the selected item through an edit
 * context, rebinds the list and reports the outcome in a client alert.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Constants;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
	public partial class StatisticsList : WorkflowElementDesignerView<Workflow>
	{
		protected Workflow Workflow
		{
			get { return Host.WorkflowElement; }
		}

		public Guid StatisticId
		{
			get
			{
				// Callers treat Guid.Empty as "nothing selected".
				Guid id = Guid.Empty;
				GuidUtil.TryParse(StatisticsLst.SelectedValue, out id);
				return id;
			}
		}

		public override void DataBind()
		{
			base.DataBind();

			if (Workflow != null)
			{
				int count = Workflow.Statistics.StatisticItems.Count;
				int maxWidth = 0;

				// Fixed sizes are set only for short lists and names. For example, 40 items whose
				// longest name has 95 characters leave both height and width as the markup defines
				// them.
				if (count < 34)
					StatisticsLst.Height = 425;

				StatisticsLst.Items.Clear();
				foreach (WorkflowStatisticItem item in Workflow.Statistics.StatisticItems)
				{
					maxWidth = Math.Max(item.Name.Length, maxWidth);
					// The value is the id in "D" form, which StatisticId parses and the Edit
					// dialog's query string passes on.
					ListItem listItem = new ListItem(item.Name, item.Id.ToString("D"));

                    StatisticsLst.Items.Add(listItem);
				}

				if (maxWidth < 90)
					StatisticsLst.Width = 610;
			}
			else
			{
				StatisticsLst.Height = 425;
				StatisticsLst.Width = 610;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (Workflow != null)
			{
				// Reloads the page when a dialog closes, so added or edited statistics appear in
				// the list.
				string onClientCallback = "function() { window.location.reload(); return false; }";

                ShowModalDialogOptions opts = new ShowModalDialogOptions(this);
                opts.Width = 1024;
                opts.Height = 768;
                opts.Scrollable = false;
                opts.Resizable = true;
                opts.ShowStatusBar = false;
                opts.QueryString["workflowId"] = Workflow.Id.ToString("D");
                opts.Url = "~/Web/UI/Statistics/CreateStatistics.aspx";
                opts.ClientCallback = onClientCallback;

				AddButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(opts);

				// The Edit dialog is set up only when an item is selected; otherwise EditButton's
				// OnClientClick is left untouched.
				if (StatisticId != Guid.Empty)
				{
                    opts = new ShowModalDialogOptions(this);
                    opts.Width =1024;
                    opts.Height = 768;
                    opts.Scrollable = false; opts.ShowStatusBar = false; opts.Resizable = true;
                    opts.QueryString["workflowId"] = Workflow.Id.ToString("D");
                    opts.QueryString["statisticId"] = StatisticsLst.SelectedValue;
                    opts.Url = "~/Web/UI/Statistics/StatisticsWizard.aspx";
                    opts.ClientCallback = onClientCallback;

					EditButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(opts);
				}
			}
			else
			{
				AddButton.Enabled = false;
				EditButton.Enabled = false;
				RemoveButton.Enabled = false;
				RefreshButton.Enabled = false;
			}
		}

		protected void StatisticsList_SelectedIndexChanged(object sender, EventArgs args)
		{
			// Edit and Remove are enabled exactly when an item is selected.
			EditButton.Enabled = StatisticsLst.SelectedIndex != -1;
			RemoveButton.Enabled = StatisticsLst.SelectedIndex != -1;
		}

		protected void RefreshButton_Click(object sender, EventArgs args)
		{
			// The selected value is saved because DataBind clears Items. If that value cannot be
			// selected again, for example because the item was removed elsewhere, Edit and Remove
			// are disabled.
			string statisticId = StatisticsLst.SelectedValue;
			DataBind();
			if (!UIExtensions.TrySetSelectedValue(this.StatisticsLst, statisticId))
			{
				this.EditButton.Enabled = false;
				this.RemoveButton.Enabled = false;
			}
		}

		protected void RemoveButton_Click(object sender, EventArgs args)
		{
			string message = null;
			if (StatisticId != Guid.Empty)
			{
				try
				{
					// The removal is made on the edit context's root element, and the context is
					// disposed when the block ends.
					using (WorkflowEditContext context = Host.RequestEditContext())
					{
						Workflow workflow = (Workflow)context.RootWorkflowElement;
						WorkflowStatisticItem statistic = workflow.Statistics.StatisticItems.FirstOrDefault(s => s.Id == StatisticId);
						workflow.Statistics.StatisticItems.Remove(statistic);
						context.Validate();
						context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.FullValidation);
					}
					// Rebinds from the submitted definition, so the removed item is no longer
					// listed; nothing is selected afterwards, so Edit and Remove are disabled.
					DataBind();
					message = "The selected statistics was successfully deleted.";
					RemoveButton.Enabled = false;
					EditButton.Enabled = false;
				}
				catch (Exception ex)
				{
					// A SqlException with number 50000 is reported as the statistic being used by
					// a gauge, with the exception's message used as the gauge name.
					if (ex is System.Data.SqlClient.SqlException && (ex as System.Data.SqlClient.SqlException).Number == 50000)
					{
						message = string.Format("The selected statistics cannot be deleted\nbecause gauge '{0}' uses it.", ex.Message);
					}
					else
					{
						message = "Failed to deleted the selected statistics.";
					}
				}
			}
			else
			{
				message = "The selected statistics does not exist.";
			}

			// The message is escaped by JsUtil before it is placed in the alert's string literal.
			ScriptManager.RegisterStartupScript(this, this.GetType(), "Remove Statistics",
				string.Format("alert(\"{0}\")", JsUtil.StringToJsValueString(message)), true);
		}
	}
}
