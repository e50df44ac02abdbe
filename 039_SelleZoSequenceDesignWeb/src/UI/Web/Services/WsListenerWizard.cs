/*
 * Hosts a listener editor inside a wizard dialog and reports the outcome back to the window that
 * opened it. Query-string options decide whether the editor starts blank or holds a copy of an
 * existing listener definition, which is loaded only on the first request. On OK the editor saves
 * and the page replaces its output with a script that returns the saved definition's Id and calls
 * top.closeDialog; Cancel writes the same script with no return value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    public class WsListenerWizard : SystemDefinitionObjectWizard
    {
        /// <summary>
        /// Built from the URL query on first read of Options; null until then.
        /// </summary>
        WsListenerWizardOptions options;

        #region Web Controls
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WebServiceListenerPage;
        #endregion

        #region Properties
        SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardPage
        {
            get
            {
                // The editor is looked up inside this page, so the active page must be the one
                // that contains it.
                return (SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        WsListenerWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new WsListenerWizardOptions(this, this.Request.Url.Query);
                }

                return options;
            }
        }

        WsListenerEditor WsListenerEditor
        {
            get
            {
                // Looked up by the id "WsListenerEditor" on every read.
                return WizardPage.FindControl<WsListenerEditor>("WsListenerEditor");
            }
        }
        #endregion Properties

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached on every load because event subscriptions do not survive
            // postbacks.
            WizardForm.CancelButtonClick += OCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var control = WsListenerEditor;

                // The editor receives a clone, so edits touch a copy rather than the returned
                // object; if no definition is found, the editor is left unchanged.
                if (!Options.IsNew)
                {
                    WebServiceListenerDefinition proxy = WebServiceListenerDefinition.GetWebServiceListener(this, Options.WebServiceListenerDefinitionId);

                    if (proxy != null)
                    {
                        control.Definition = (WebServiceListenerDefinition)proxy.Clone();
                    }
                }
                else
                {
                    control.IsNew = true;
                }
            }
            // Runs on every render and appends to the class the header already has.
            WizardForm.HeaderStyle.CssClass += " withTabs";

            base.OnPreRender(e);
        }

        void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var control = WsListenerEditor;

                // Save runs before any script is written, so a failed save goes to ShowError and
                // the dialog stays open.
                control.Save();

                // Note the following:
                // 1) We must not use JavaScript's window.close because it causes issues with Microsoft Internet Explorer
                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                // The Id is converted to text and enclosed as a JavaScript string before it goes
                // into the script.
                Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(control.Definition.Id.ToString()));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                // Ends the response so the script is the entire page; the ThreadAbortException
                // this raises is caught below.
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This exception is thrown by the Response.End method, ignoring as this is intentional...
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }

        void OCancelButtonClick(object sender, EventArgs e)
        {
            // Note the following:
            // 1) We must not use JavaScript's window.close because it causes issues with Microsoft Internet Explorer
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #endregion Methods
    }
}
