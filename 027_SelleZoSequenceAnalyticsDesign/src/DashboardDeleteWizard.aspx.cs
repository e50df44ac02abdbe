/*
 * Page code for the delete dialog. It reads the dashboard and workflow space ids from the request
 * query through lazily created options, and shows the dashboard's name on first load. On finish it
 * deletes the dashboard and writes a script that sets the dialog's return value to true and closes
 * it. Options and DashboardManager are each created at most once per page instance and cached in
 * fields.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardDeleteWizard : SequencePage
	{
		DashboardDeleteWizardOptions options;
		IDashboardManager dashboardManager;
		
		DashboardDeleteWizardOptions Options
		{
			get 
			{
				if (this.options == null)
				{
					this.options = new DashboardDeleteWizardOptions(this, Request.Url.Query);
				}
				
				return this.options; 
			}
		}
		
		IDashboardManager DashboardManager
		{
			get
			{
				if (this.dashboardManager == null)
				{
					this.dashboardManager = new DashboardManager(Options.WorkflowSpaceId);
				}
				
				return this.dashboardManager;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!IsPostBack)
			{
				// Single throws unless exactly one dashboard in the space has the id, e.g. when
				// the query carries no parsable id; the name is HTML-encoded before going into the
				// label.
				var dashboard = DashboardManager.GetDashboards().Single(d => d.Id == Options.DashboardId);
				DeletePage.FindControl<Label>("DashboardDeleteTitle").Text = string.Format("Deleting Dashboard {0}", AntiXss.HtmlEncode(dashboard.Name));
			}
		}

		protected void OnFinishButtonClick(object sender, EventArgs e)
		{
			// With failed validation nothing is written and the page renders again.
			if (Page.IsValid)
			{
				try
				{
					// Uses a fresh manager for the same workflow space instead of the cached
					// property.
					new DashboardManager(Options.WorkflowSpaceId).DeleteDashboard(this.Options.DashboardId);
					
					//set the return value and close the dialog
					Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
					Response.Write("window.returnValue=true");
					Response.Write(";\n");
					Response.Write("top.closeDialog(window)\n");
					Response.Write("\n//-->\n</script></head><body></body></html>");
					Response.End();
				}
				catch (Exception)
				{
					// A failure shows a generic message and leaves the dialog open.
					GetService<IUIService>().ShowMessage("There was an error deleting the Dashboard");
				}
			}
		}
	}
}
