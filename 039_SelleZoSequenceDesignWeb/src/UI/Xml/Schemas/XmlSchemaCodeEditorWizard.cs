/*
 * Backs a modal dialog for editing XSD text. It fills a text box from the query-string options and
 * accepts an uploaded file, which is checked and pushed into the client-side code editor through
 * an AJAX request. On postback it validates the text as a schema, and on OK it returns the text to
 * the opener through a small script that closes the dialog. Cancel closes the dialog without a
 * return value, and only logged-in users may open the page.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using ScriptManager = System.Web.UI.ScriptManager;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaCodeEditorWizard : SequencePage
    {
        private XmlSchemaCodeEditorWizardOptions options;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage SchemaPage;

        /// <summary>
        /// Parsed once from the query string of the current URL and then reused for the rest of the
        /// request.
        /// </summary>
        private XmlSchemaCodeEditorWizardOptions Options
        {
            get
            {
                if (this.options == null)
                    this.options = new XmlSchemaCodeEditorWizardOptions(this, this.Request.Url.Query);

                return this.options;
            }
        }
        
        private TextBox SchemaTextBox
        {
            get { return this.SchemaPage.FindControl<TextBox>("SchemaTextBox"); }
        }
        
        private RadAjaxManager PageAjaxManager
        {
            get { return this.SchemaPage.FindControl<RadAjaxManager>("PageAjaxManager"); }
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only the first load takes the initial value; on postbacks the text box keeps what
            // the user typed.
            if (!this.IsPostBack)
                this.SchemaTextBox.Text = this.Options.Value;

            this.RegisterControlOnClient(this.PageAjaxManager);
            this.RegisterControlOnClient(this.SchemaTextBox);
        }
        
        protected void OnSchemaUploadFileUploaded(object sender, FileUploadedEventArgs e)
        {
            var schemaContent = string.Empty;

            try
            {
                using (var reader = new StreamReader(e.File.InputStream))
                {
                    schemaContent = reader.ReadToEnd();
                }

                // This step checks only that the upload is well-formed XML. If it is not, the
                // message is shown and an empty string is stored so the editor is cleared.
                using (var xmlReader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(schemaContent)))
                {
                    XDocument.Load(xmlReader);
                    this.Page.Items["SchemaContent"] = schemaContent;
                }
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowMessage(ex.Message);
                this.Page.Items["SchemaContent"] = string.Empty;
                return;
            }

            // The XML is kept even when it is not a valid schema; the schema error is only
            // reported to the user.
            try
            {
                XsdUtil.ReadSchema(schemaContent);
            }
            catch(Exception ex)
            {
                this.GetService<IUIService>().ShowMessage(ex.Message);
            }
        }
        
        protected void OnPageAjaxManagerAjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            // Page.Items lasts only for the current request, so content is found here only when
            // the upload was handled in the same request. Removing the entry keeps it from being
            // used twice.
            var schemaContent = this.Page.Items["SchemaContent"] as string;
            this.Page.Items.Remove("SchemaContent");

            ScriptManager.RegisterStartupScript(this, typeof(Page), "SetCodeEditorValue", "setCodeEditorValue(" + JsUtil.EncloseJsValueString(schemaContent) + ");", true);
        }
        
        protected void OnSchemaValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            try
            {
                // A schema that fails to read marks the validator invalid, which makes the OK
                // handler return early.
                XsdUtil.ReadSchema(args.Value);
            }
            catch (Exception ex)
            {
                args.IsValid = false;
                this.GetService<IUIService>().ShowMessage(ex.Message);
            }
        }
        
        protected void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
                return;

            // Replaces the whole response with a script that sets window.returnValue to the
            // JS-escaped text and asks the top window to close this dialog. Response.End stops the
            // rest of the page from rendering.
            this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            this.Response.Write("window.returnValue=");
            this.Response.Write(JsUtil.EncloseJsValueString(this.SchemaTextBox.Text));
            this.Response.Write(";\n");
            this.Response.Write("top.closeDialog(window)\n");
            this.Response.Write("\n//-->\n</script></head><body></body></html>");
            this.Response.End();
        }
        
        protected void OnWizardFormCancelButtonClick(object sender, EventArgs e)
        {
            this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            this.Response.Write("top.closeDialog(window)\n");
            this.Response.Write("\n//-->\n</script></head><body></body></html>");
            this.Response.End();
        }
        
        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }
    }
}
