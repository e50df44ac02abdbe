/*
 * Modal dialog page that hosts the connection editor. Its options come from the request query
 * string. On the first request it hands the editor either a clone of the existing connection or
 * the IsNew flag. OK saves through the editor and writes a script that returns the connection Id
 * to the opener and closes the dialog. Cancel closes it without a return value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Analytics.Design.DesignerOptions;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    public partial class SsrsConnectionWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm SsrsConnectionWizardForm;
        protected WizardTemplatedPage SsrsConnectionEditorPage;
        
        private SsrsConnectionWizardOptions options;
        private SsrsConnectionWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    // Built lazily from the query string the dialog was opened with.
                    options = new SsrsConnectionWizardOptions(this, Request.Url.Query);
                }
                return options;
            }
        }

        private SsrsConnectionEditor ConnectionEditor
        {
            get { return SsrsConnectionWizardForm.TemplatedPages[0].FindControl<SsrsConnectionEditor>("ConnectionEditor"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            SsrsConnectionWizardForm.CancelButtonClick += new EventHandler(OnSsrsConnectionWizardFormCancelButtonClick);
            SsrsConnectionWizardForm.OkButtonClick += new EventHandler(OnSsrsConnectionWizardFormOkButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Child controls run their PreRender after the page's own, so the editor's OnPreRender
            // sees the Connection or IsNew set below when it fills its fields.
            base.OnPreRender(e);

            // Only the first request seeds the editor; afterwards it keeps its own state in
            // ViewState.
            if (!IsPostBack)
            {
                var editor = ConnectionEditor;
                if (!Options.IsNew)
                {
                    var existingConnection = SsrsConnectionDefinition.GetConnection(Options.ConnectionId, this);
                    // If no connection has that Id, the editor gets neither a connection nor
                    // IsNew.
                    if (existingConnection != null)
                    {
                        editor.Connection = (SsrsConnectionDefinition)existingConnection.Clone();
                    }
                }
                else
                {
                    editor.IsNew = true;
                }
            }
        }

        private void OnSsrsConnectionWizardFormOkButtonClick(object sender, EventArgs e)
        {            
            if (!this.Page.IsValid)
            {
                return;
            }
            try
            {
                ConnectionEditor.Save();
                // With no connection after Save, no script is written and the page renders
                // normally.
                if (ConnectionEditor.Connection != null)
                {
                    Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                    Response.Write("window.returnValue=");
                    Response.Write(JsUtil.EncloseJsValueString(ConnectionEditor.Connection.Id.ToString()));
                    Response.Write(";\n");

                    Response.Write("top.closeDialog(window)\n");

                    Response.Write("\n//-->\n</script></head><body></body></html>");
                    // Response.End stops the rest of the page lifecycle, so only the script
                    // reaches the dialog window.
                    Response.End();
                }
            }
            catch (Exception)
            {
                throw;
            }            
        }

        private void OnSsrsConnectionWizardFormCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }        
    }
}
