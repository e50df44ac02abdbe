/*
 * Hosts the wizard dialog for a dashboard's options. The OK and Cancel handlers are attached in
 * CreateChildControls. OK saves the editor found on the active wizard page into its dashboard,
 * then closes the dialog and tells the caller whether the filters visibility changed. Cancel
 * closes the dialog on the client without saving.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Utils;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Class with all the logic behind the DashboardOptions.aspx. Holds the wizard with its pages.
    /// </summary>
    public partial class DashboardOptions : ComponentWizard<Dashboard>
    {
        /// <summary>
        /// Gets the wizard form object associated with the form on the form designer.
        /// </summary>
        /// <value>
        /// The wizard form.
        /// </value>
        public WizardForm Wizard
        {
            get
            {
                return this.WizardForm;
            }
        }

        /// <summary>
        /// Gets the editor control that has all the fields to set the extra properties of the dashboard.
        /// </summary>
        /// <value>
        /// The dashboard filters editor.
        /// </value>
        private DashboardOptionsEditor Editor
        {
            get
            {
                // The editor is looked up by the ID "DashboardOptionsEditor" on whichever wizard
                // page is active, so it depends on that page holding a control with that ID.
                return this.WizardForm.ActivePage.FindControl<DashboardOptionsEditor>("DashboardOptionsEditor");
            }
        }

        /// <summary>
        /// Gets the window type of web designer.
        /// </summary>
        /// <value>
        /// The type of the window.
        /// </value>
        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.WizardWindow; }
        }

        /// <summary>
        /// Creates the child controls and attaches the wizard button handlers.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // These handlers are attached on each request when child controls are built, so the
            // wizard buttons reach them on postback.
            this.Wizard.OkButtonClick += new EventHandler(this.OnWizardOkButtonClick);
            this.Wizard.CancelButtonClick += new EventHandler(this.OnWizardCancelButtonClick);
        }

        /// <summary>
        /// Handles the cancel click event on the DashboardOptions.aspx. Closes the window.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void OnWizardCancelButtonClick(object sender, EventArgs e)
        {
            // Close the dialog in client side, no postback
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "closeDialog", "top.closeDialog(window);", true);
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// Handles the click event of the wizard ok button.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void OnWizardOkButtonClick(object sender, EventArgs e)
        {
            // While validation fails the dialog stays open, and nothing is saved.
            if (!this.Page.IsValid)
            {
                return;
            }

            // The old value is read before SaveTo so the change can be detected by comparing it
            // with the new one.
            var oldValue = this.Editor.Component.DashboardFiltersVisibility;
            this.Editor.SaveTo(this.Editor.Component);
            var isVisibilityChanged = oldValue != this.Editor.Component.DashboardFiltersVisibility;

            // Send response to client side with closeDialog parameter
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "closeDialog", string.Format("window.returnValue={0}; top.closeDialog(window);", JsUtil.EncloseJsValueString(isVisibilityChanged ? "true" : "false")), true);
        }
    }
}
