/*
 * Runs the publish wizard for a dashboard page. On a valid postback it reads the template,
 * visuals, name, dimensions location and overwrite choice from the ChooseLayout control on the
 * first wizard page. It passes them, with the default SSRS and SharePoint connections, to
 * Publish.PublishPage. Those connections come from a DashboardPublishContext that is created
 * lazily and shared by the validator and the click handler.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Publishing;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Analytics.Design.Publishing {
	public partial class DashboardPublish : SequencePage
    {
        private DashboardPublishContext publishContext;
        
        private ChooseLayout ChooseLayoutControl {
            get {
                // Looked up by the control id "chooseLayout" on wizard page 0 on every access.
                return WizardForm.WizardPages[0].FindControl<ChooseLayout>("chooseLayout");
            }
        }

        protected void btnPublish_Click(object sender, EventArgs e) {
            if (Page.IsValid) {

                // get parameters from control
                var dashboard = ChooseLayoutControl.Dashboard;
                var templateId = ChooseLayoutControl.SelectedTemplate;
                var dimensionsLocation = ChooseLayoutControl.DimensionsLocation;

                // Validation runs before the click event, so this normally reuses the context
                // built by OnPublishContextValidatorServerValidate.
                EnsurePublishContext();
                // On success a startup script shows an alert and closes the hosting dialog; any
                // exception is shown through IUIService, and the dialog stays open.
                try {
                    Publish.PublishPage(
                        publishContext.SharepointConnection,
                        publishContext.SsrsConnection,
                        dashboard,
                        ChooseLayoutControl.SelectedVisuals,
                        ChooseLayoutControl.PageName,
                        templateId,
                        dimensionsLocation,
                        ChooseLayoutControl.OverwriteExistingPage);

                    // close the dialog
                    var script = @"alert(""The dashboard was successfully published."");
top.closeDialog(window)";
                    ScriptManager.RegisterStartupScript(this, GetType(), "close", script, true);

                }
                catch (Exception ex) {
                    ((IUIService)this).ShowError(ex.Message);
                }
            }
        }
        #region Event Handlers

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
        }
        #endregion

		protected void OnPublishContextValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
            EnsurePublishContext();
            // Both connections are required; a missing default for either one fails page
            // validation, so btnPublish_Click publishes nothing.
            args.IsValid = publishContext.SsrsConnection != null && publishContext.SharepointConnection != null;
		}

        #region Private Methods
        private void EnsurePublishContext() {
            if (publishContext == null) {
                publishContext = new DashboardPublishContext(this);
            }
        }
        #endregion
    }
}
