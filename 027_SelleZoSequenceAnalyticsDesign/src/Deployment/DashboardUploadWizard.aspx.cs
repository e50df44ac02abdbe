/*
 * Runs a two-page import wizard: page 0 holds an async upload control with import and cancel
 * buttons, and page 1 shows the outcome. On every pre-render the upload is limited to a single
 * file, and while page 0 is active it is registered on the client. The buttons are always
 * registered on the client, along with a block of variables the client script reads. SuccessScreen
 * and ErrorScreen fill page 1 and set a refreshOpener client flag that tells the opener whether to
 * reload. The back button returns to page 0.
 */
namespace SelleZo.Sequence.Analytics.Design.Deployment
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Deployment;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Net;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Security;

    public partial class DashboardImport : DeploymentPage
	{
        protected void Page_Load(object sender, EventArgs e)
        {
        }

		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to import a dashboard package.";
		}

        protected void btnImport_Click(object sender, EventArgs e)
        {
        }

		protected void btnBack_Click(object sender, EventArgs e)
		{
			// Going back to index 0 also makes the next pre-render register the upload control on
			// the client again.
			WizardForm.ActivePageIndex = 0;
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The control is always looked up on page 0, so these limits are applied on every
            // request whichever page is showing.
            RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");

            // One input with multiple selection disabled means each import handles exactly one
            // package.
            rauPackageUpload.MaxFileInputsCount = 1;
            rauPackageUpload.InitialFileInputsCount = 1;
            rauPackageUpload.MultipleFileSelection = Rad.Web.UI.AsyncUpload.MultipleFileSelection.Disabled;

            if (WizardForm.ActivePageIndex == 0)
            {
                this.RegisterControlOnClient(rauPackageUpload);
            }

            this.RegisterJavascriptVariables();
        }

        /// <summary>
        /// workflowId and importType come from the request and are JavaScript-encoded before being
        /// placed inside string literals. The three message texts are written from DesignRs
        /// resources as they are.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            WizardButton importButton = WizardForm.WizardPages[0].FindControl<WizardButton>("btnImport");
            WizardButton cancelButton = WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");

            UIExtensions.RegisterControlOnClient(ScriptManager.GetCurrent(this.Page), importButton);
            UIExtensions.RegisterControlOnClient(ScriptManager.GetCurrent(this.Page), cancelButton);

            var sb = new System.Text.StringBuilder();

            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var workflowId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(this.Request["workflowId"]));
            sb.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(this.Request["importType"]));
            sb.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            sb.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            sb.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            sb.Append("//-->\n</script>\n");

            // The fixed key "RegisterJavascriptVariables" means the block is emitted once per page
            // even if this runs again in the same request.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", sb.ToString());
        }

        /// <summary>
        /// Shows the confirmation state on page 1 and hides the back button, since a finished
        /// import has nothing to return to.
        /// </summary>
        private void SuccessScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            WizardForm.WizardPages[1].Title = "Dashboard Import - Confirmation";
            actionStatus.DisplaySuccess();

            WizardForm.WizardPages[1].FindControl<LinkButton>("lbtnClickHere").Visible = true;
            WizardForm.WizardPages[1].FindControl<Label>("lblClickHere").Visible = true;

            WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = false;

            // let the client know it can refresh safely because the upload is complete and successful
            ScriptManager.RegisterStartupScript(this, this.GetType(), "refresh opener", "var refreshOpener = true;\n", true);
        }

        /// <summary>
        /// Unlike SuccessScreen, this leaves the back button's visibility as it is and hides the
        /// "click here" link and label. It registers under the same "refresh opener" key with the
        /// flag set to false.
        /// </summary>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            WizardForm.WizardPages[1].Title = "Dashboard Import - Error";
            actionStatus.DisplayFailure(msg);

            WizardForm.WizardPages[1].FindControl<LinkButton>("lbtnClickHere").Visible = false;
            WizardForm.WizardPages[1].FindControl<Label>("lblClickHere").Visible = false;

            // let the client know to NOT refresh because the final step of the dialog lifecycle didn't complete successfully
            ScriptManager.RegisterStartupScript(this, this.GetType(), "refresh opener", "var refreshOpener = false;\n", true);
        }

        
        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // no validation necessary on this server validator, because it will run regardless,
            // so we jsut ignore it.
        }
    }
}
