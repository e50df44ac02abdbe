/*
 * Modal page that wraps the connections list and returns the chosen connection id to its opener.
 * On the first request, an id passed in the query string preselects that connection, which the
 * list then treats as the default. Finish writes the selected id back through window.returnValue
 * and closes the dialog; Cancel only closes it.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionsManager : SequencePage
	{
		#region Fields
		SharepointConnectionsWizardOptions options;
		#endregion

		#region Properties
		SharepointConnectionsWizardOptions Options
		{
			get 
			{
				if (this.options == null)
				{
					this.options = new SharepointConnectionsWizardOptions(this, Request.Url.Query);
				}

				return this.options;
			}
		}
		SharepointConnectionsList ConnectionsList
		{
			// The list is always looked up on the first templated page, whichever page is active.
			get { return this.SharepointConnectionWizardForm.TemplatedPages[0].FindControl<SharepointConnectionsList>("ConnectionsList"); }
		}
        WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)this.SharepointConnectionWizardForm.ActivePage; }
        }
		#endregion

		#region Protected Methods
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
            // Registered on each render so client script can reach the Finish button inside the
            // active wizard page.
            this.RegisterControlOnClient(this.WizardPage.FindControl<Button>("FinishButton"));

            if (!this.IsPostBack)
			{
				// Set in this page's PreRender, which runs before the list's own, so the list sees
				// the id when it initializes and makes it the default.
				Guid connectionId = this.Options.ConnectionId;

				if (connectionId != Guid.Empty)
				{
					this.ConnectionsList.SelectedConnectionId = connectionId;
				}
			}
		}
		#endregion

		#region Protected Event Handlers
		protected void OnFinishButtonClick(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}

			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=");
			// SelectedConnection loads the definition again from the store by the id kept in the
			// list's view state.
			Response.Write(JsUtil.EncloseJsValueString(this.ConnectionsList.SelectedConnection.Id.ToString()));
			Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
            // Stops the request so no page markup follows the closing script.
            Response.End();
        }
		protected void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        #endregion
    }
}
