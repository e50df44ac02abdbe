/*
 * Dialog page that shows a list of external assembly definitions and returns the chosen name to
 * the window that opened it. On the first request it preselects the entry named by the query
 * string value. Ok writes a small script page that sets window.returnValue to the selected name
 * and calls top.closeDialog, while Cancel only closes. Both handlers end the response so the
 * normal page markup never follows. The list and Ok button are looked up by ID inside the wizard's
 * active page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Dynamic.Definitions;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Web;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
    /// <summary>
    /// External Assemblies list by isolation level.
    /// </summary>
    public class ExternalAssembliesWizard : SystemDefinitionObjectWizard
    {
        #region Fields

        /// <summary>
        /// Built lazily by Options from the request query and kept for the rest of the request.
        /// </summary>
        ExternalAssembliesWizardOptions options;

        #endregion

        #region Controls

        protected WizardForm WizardForm;
        protected WizardTemplatedPage CreateNewExternalAssemblyPage;

        #endregion

        #region Proprieties

        WizardTemplatedPage WizardPage
        {
            // The cast expects the active page to be a WizardTemplatedPage; any other page type
            // throws InvalidCastException.
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        ExternalAssembliesWizardOptions Options
        {
            get
            {
                if (this.options == null)
                    this.options = new ExternalAssembliesWizardOptions(this, Request.Url.Query);
                return this.options;
            }
        }

        private ExternalAssembliesList ExternalAssembliesList
        {
            // Found only while the active wizard page contains a control with this ID.
            get { return WizardPage.FindControl<ExternalAssembliesList>("ExternalAssembliesList"); }
        }
        #endregion

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached on every load, because a new page instance serves each
            // request.
            WizardForm.CancelButtonClick += this.OnCancelButtonClick;
            WizardForm.OkButtonClick += this.OnOkButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.WizardPage.FindControl<Button>("Ok"));
            // The preselection runs only on the first request, so on postbacks the list keeps the
            // user's own choice.
            if (!Page.IsPostBack)
            {
                var options = new ExternalAssembliesWizardOptions(this, Request.Url.Query);
                if (! string.IsNullOrEmpty(this.Options.Value))
                {
                    this.ExternalAssembliesList.SelectedDefinitionName = options.Value;
                }
            }

            base.OnPreRender(e);
        }

        void OnOkButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // The name is written as a JavaScript string value, so the caller receives it through
            // returnValue.
            Response.Write(JsUtil.EncloseJsValueString(this.ExternalAssembliesList.SelectedDefinitionName));
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");

            // Response.End stops page processing (ASP.NET raises ThreadAbortException), so only
            // the script page is sent.
            Response.End();

        }

        void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            // No returnValue is set here, so the caller gets no selection.
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");

            Response.End();
        }
        #endregion
    }
}
