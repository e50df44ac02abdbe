/*
 * Hosts a dialog that edits the quick search fields of one workflow. Page_Load passes the
 * workflowId query-string value to the fields control. The OK handler saves through that control
 * and then closes the dialog on the client, while Cancel closes it without a postback.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
	public class QSMain : WorkflowPage
	{
		protected HtmlForm Form1;
		protected HelpLinkButton helpLinkButton;
		protected QuickSearchFieldsWizardUserControl ExpFields;
		protected WizardButton BtnOk;
		protected WizardButton btnCancel;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Runs on every request, postbacks included, and a missing or malformed workflowId
			// makes the Guid constructor throw.
			ExpFields.WorkflowId = new Guid(Request.QueryString["workflowId"]);
			btnCancel.OnClientClick = "top.closeDialog(window);";
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}

		protected void BtnOk_Click(object sender, EventArgs e)
		{
			try
			{
				ExpFields.SaveQuickSearchFields();
				// The close script is registered only after the save returns, so a failed save
				// leaves the dialog open.
				ClientScript.RegisterClientScriptBlock(GetType(), "closewindow", "top.closeDialog(window);", true);
			}
			catch (System.ComponentModel.Design.CheckoutException ex)
			{
				// Checkout conflicts go to the page's own error display instead of an alert.
				base.ShowError(ex.Message);
			}
			catch (Exception ex)
			{
				// Other failures reach the user as a browser alert, delayed 100 ms by setTimeout,
				// with the message passed through EncloseJsValueString rather than pasted raw.
				Page.ClientScript.RegisterStartupScript(typeof(Page), "QuickSearchFieldsSaveDataError", string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", JsUtil.EncloseJsValueString(ex.Message)), true);
			}
		}
	}
}
