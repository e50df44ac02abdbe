/*
 * Deploys a dashboard through the default SSRS connection and reports the outcome on the second
 * wizard page. The dashboard is resolved lazily from the workflowSpaceId and dashboardId query
 * values, the same way ChooseLayout does it. The connection context is created on first use
 * through the PublishContext property and shared by the validator and the start button handler.
 * Only the SSRS connection is required here.
 */
using System;
using System.Threading;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Publishing;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using System.Linq;

namespace SelleZo.Sequence.Analytics.Design.Publishing {
    public partial class DashboardPublishSSRS : SequencePage {

        private DashboardPublishContext publishContext;

        #region Public Properties

        private DashboardPublishContext PublishContext {
            get {
                EnsurePublishContext();
                return publishContext;
            }
        }

        private WorkflowSpace workflowSpace;
        private Dashboard dashboard;

        internal WorkflowSpace WorkflowSpace {
            get {
                if (workflowSpace == null) {
                    // new Guid throws when the query value is missing or is not a GUID.
                    var workflowSpaceId = new Guid(Page.Request["workflowSpaceId"]);
                    if (workflowSpaceId != Guid.Empty) {
                        var service = GetService<IWorkflowDefinitionService>();
                        workflowSpace = service.GetWorkflowSpace(workflowSpaceId);
                    }
                }
                return workflowSpace;
            }
        }

        internal Dashboard Dashboard {
            get {
                if (dashboard == null) {
                    var dashboardId = new Guid(Page.Request["dashboardId"]);

                    // The dashboard stays null when either id is empty or when no dashboard in the
                    // first dashboard extension matches.
                    if (dashboardId != Guid.Empty && WorkflowSpace != null) {
                        var extension = WorkflowSpace.Extensions
                            .OfType<WorkflowSpaceDashboardExtension>()
                            .FirstOrDefault();

                        dashboard = extension.Dashboards.FirstOrDefault(rm => rm.Id == dashboardId);
                    }
                }
                return dashboard;
            }
        }

        #endregion

        #region Event Handlers

        protected void OnStartPublishButtonClick(object sender, EventArgs e) {

            // waits for confirmation screen to get up
            Thread.Sleep(750);

            // The result controls live on wizard page 1 and are looked up before validation; when
            // the page is invalid, they are left unchanged.
            var lblMessageControl = WizardForm.WizardPages[1].FindControl<Label>("lblMessage");
            var imgStatusControl = WizardForm.WizardPages[1].FindControl<Image>("imgStatus");

            if (Page.IsValid) {
                try {
                    // On success the label and confirmation image are set. Any exception switches
                    // to the failure text and image and shows its message in lblErrorDetails,
                    // which is made visible only on failure.
                    Deploy.DeployDashboard(PublishContext.SsrsConnection, this.Dashboard);

                    lblMessageControl.Text = "The dashboard was successfully deployed.";
                    imgStatusControl.ImageUrl = "../../../../Shared Resources/images/RunTime/confirm.png";
                } catch (Exception ex) {
                    lblMessageControl.Text = "Dashboard publishing failed to complete";
                    imgStatusControl.ImageUrl = "../../../../Shared Resources/images/RunTime/confirm01.png";
                    var lblErrorDetailsControl = WizardForm.WizardPages[1].FindControl<Label>("lblErrorDetails");
                    lblErrorDetailsControl.Visible = true;
                    lblErrorDetailsControl.Text = ex.Message;
                }
            }
        }
        #endregion

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
        }

        protected void OnPublishContextValidatorServerValidate(object source, ServerValidateEventArgs args) {
            // Fails validation when there is no default SSRS connection, so
            // OnStartPublishButtonClick skips the deployment.
            args.IsValid = PublishContext.SsrsConnection != null;
        }

        #region Private Functions

        private void EnsurePublishContext() {
            if (publishContext == null) {
                publishContext = new DashboardPublishContext(this);
            }
        }

        #endregion
    }
}
