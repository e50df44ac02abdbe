/*
 * Page that hosts SmtpConnectionEditor in a wizard dialog for adding or editing one SMTP
 * connection. On the first request it reads its options from the query string. It then either
 * hands the editor a copy of the stored connection or marks the editor as new. OK has the editor
 * save and answers with a small script page that returns the connection's id to the opener and
 * closes the dialog. Cancel closes the dialog with no return value.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage SPConnectionPage;
        protected UpdateProgress UpdateProgress1;

        WizardTemplatedPage WizardPage
        {
            get
            {
                return (WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        SmtpConnectionWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SmtpConnectionWizardOptions(this, Request.Url.Query);
                }

                return options;
            }
        }

        private SmtpConnectionWizardOptions options;

        private SmtpConnectionEditor ConnectionEditorControl
        {
            get
            {
                return WizardPage.FindControl<SmtpConnectionEditor>("SmtpConnectionEditor");
            }
        }

        /// <summary>
        /// Handlers are attached on every request, before ASP.NET raises postback events, because
        /// event wiring is not kept between requests.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            WizardForm.CancelButtonClick += OCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs before the editor's own prerender, so Definition or IsNew is in place when the
            // editor first fills its inputs.
            if (!Page.IsPostBack)
            {
                SmtpConnectionEditor editor = ConnectionEditorControl;

                if (!Options.IsNew)
                {
                    SmtpConnectionDefinition definition =
                        SmtpConnectionDefinition.GetConnection(this, Options.ConnectionId);

                    if (definition != null)
                    {
                        // A clone goes to the editor, so its edits change a copy and not the
                        // object GetConnection returned. If nothing is found, the editor stays
                        // empty and not new, and Save will then throw.
                        editor.Definition = (SmtpConnectionDefinition)definition.Clone();
                    }
                }
                else
                {
                    editor.IsNew = true;
                }
            }

            base.OnPreRender(e);
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                SmtpConnectionEditor editor = ConnectionEditorControl;
                editor.Save();

                // Response.End stops the page after the script, so no wizard markup follows it.
                if (editor.Definition != null)
                {
                    Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
                    Response.Write("window.returnValue=");
                    Response.Write(JsUtil.EncloseJsValueString(editor.Definition.Id.ToString()));
                    Response.Write(";" + "\n");
                    Response.Write("top.closeDialog(window)" + "\n");
                    Response.Write("\n//-->\n</script></head><body></body></html>");
                    Response.End();
                }
            }
            catch (Exception ex)
            {
                // Errors from Save, such as the missing-definition one, are shown through the UI
                // service.
                var ui = GetService<IUIService>();
                ui.ShowError(ex);
            }
        }

        /// <summary>
        /// Closes the dialog without setting window.returnValue, so the opener gets no id.
        /// </summary>
        private void OCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
            Response.Write("top.closeDialog(window)" + "\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}
