/*
 * Lets the user choose an icon for the workflow being edited. On the first render the selector is
 * loaded from the workflow's WorkflowUIExtension, and the OK button writes the chosen icon back
 * through an edit context. On success the response is replaced by a small page that asks the top
 * window to close this dialog. On failure the exception message is shown and the dialog stays
 * open.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public class IconPicker : WorkflowPage
    {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage IconPickerPage;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            
            // Event handlers added in code are not restored on postback, so the OK handler is
            // attached again on every request.
            WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!IsPostBack)
            {
                // Only the first load reads the stored icon. On postbacks the selector keeps the
                // icon the user picked.
                this.IconSelector.Icon = this.Workflow.Extensions.Find<WorkflowUIExtension>().Icon;
            }
        }

        /// <summary>
        /// The selector is found again on each access rather than kept in a field.
        /// </summary>
        IconSelector IconSelector {
            get {
                return this.IconPickerPage.FindControl<IconSelector>("IconSelector");
            }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // When the page is invalid, nothing is saved and the dialog is not closed, so
            // validation messages can render.
            if (!this.Page.IsValid)
            {
                return;
            }
            
            try
            {
                // The icon is set on the context's root workflow and submitted with DefinitionOnly
                // before the context is disposed.
                using (WorkflowEditContext context = this.Host.RequestEditContext())
                {
                    ((SelleZo.Sequence.Workflow)context.RootWorkflowElement).Extensions.Find<WorkflowUIExtension>().Icon = this.IconSelector.Icon;
                    context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
                }
            }
            catch (Exception ex)
            {
                // Returning here skips the close script, so the dialog stays open showing the
                // error.
                this.GetService<IUIService>().ShowError(ex.Message);
                return;
            }
            Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
            Response.Write("top.closeDialog(window);\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the page after the close script, so the normal page markup is not
            // rendered.
            Response.End();
        }
    }
}
