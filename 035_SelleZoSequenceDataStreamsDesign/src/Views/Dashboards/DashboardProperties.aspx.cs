/*
 * Hosts the wizard dialog that edits a dashboard's properties. OK finds the
 * DashboardPropertiesEditor on the active page, saves it into its dashboard and writes a small
 * HTML page. That page returns the dashboard's name to the caller and closes the dialog. Cancel
 * writes a page that only closes the dialog. Both handlers end the response, and both are attached
 * when child controls are created.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Services;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Threading;
    using System.Web.UI;

    /// <summary>
    /// Class with all the logic behind the DashboardProperties.aspx. Holds the wizard with its pages.
    /// </summary>
    public partial class DashboardProperties : SelleZo.Sequence.Design.Web.UI.ComponentWizard<Dashboard>
    {
        private void WizardFormCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the request here, so nothing else from the page is rendered after
            // the script.
            Response.End();
        }

        /// <summary>
        /// Returns the template page based on the current control in the form designer.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>Returns the template page template page</returns>
        private WizardTemplatedPage GetCurrentTemplatePage(Control control)
        {
            // Recurses through Parent until a WizardTemplatedPage is met; reaching the root
            // returns null.
            if (control is WizardTemplatedPage)
            {
                return control as WizardTemplatedPage;
            }

            if (control.Parent == null)
            {
                return null;
            }

            return this.GetCurrentTemplatePage(control.Parent);
        }

        private void WizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            try
            {
                DashboardPropertiesEditor propertiesEditor = this.WizardForm.ActivePage.FindControl<DashboardPropertiesEditor>("DashboardPropertiesEditor");
                propertiesEditor.SaveTo(propertiesEditor.Component);

                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                // The dashboard name is quoted as a script string before it is written as the
                // dialog's return value.
                Response.Write(JsUtil.EncloseJsValueString(propertiesEditor.Component.Name));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");

                // Response.End raises ThreadAbortException, which the first catch swallows, so the
                // normal end of the response is not shown as an error.
                Response.End();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                // Any other failure, for example during SaveTo, is shown through the UI service,
                // and the dialog stays open.
                this.GetService<SelleZo.Sequence.Design.Web.IUIService>().ShowError(exception);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.WizardForm.OkButtonClick += new EventHandler(this.WizardFormOkButtonClick);
            this.WizardForm.CancelButtonClick += new EventHandler(this.WizardFormCancelButtonClick);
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
    }
}
