using SelleZo.Sequence.Web.Utility;
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Dialog page that hosts the DataSourceType control and hands the chosen type back to the
    /// window that opened it.
    /// </summary>
    public class DataSourceTypeWizard : SequencePage
    {
        #region Fields

        protected WizardForm WizardForm;
        protected WizardTemplatedPage DataSourceTypePage;

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="DataSourceType"/> control.
        /// </summary>
        private DataSourceType DataSourceType
        {
            // Looks up the control on the active page rather than a fixed index, so the control
            // must sit on whichever wizard page is current when OK is clicked.
            get { return WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<DataSourceType>("DataSourceTypeControl"); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Called when the <see cref="Control"/> is loaded.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The handlers are attached on every request, including postbacks, because the button
            // events are raised after OnLoad.
            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnWizardFormOkButtonClick;
        }

        /// <summary>
        /// Called when <c>OkButton</c> of the <see cref="WizardForm"/> is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        private void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {            
            // This can be empty if no tile was picked, and that empty string is still returned to
            // the opener.
            string type = DataSourceType.Type;

            // Replaces the page with a small script that sets window.returnValue and closes the
            // dialog. Response.End stops the rest of the page lifecycle, so nothing after this
            // call renders.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // The value is wrapped as a JavaScript string literal so it cannot break out of the
            // script.
            Response.Write(JsUtil.EncloseJsValueString(type));
            Response.Write("\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        /// <summary>
        /// Called when <c>CancelButton</c> of the <see cref="WizardForm"/> is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Closes the dialog without setting returnValue, so the opener receives no value.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        #endregion
    }
}
