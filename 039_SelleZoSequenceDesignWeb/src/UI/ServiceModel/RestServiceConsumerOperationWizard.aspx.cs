/*
 * Runs inside a modal dialog to edit one operation of a service description (WSDL). On the first
 * request it decodes the Base64 value carried by the dialog options into a ServiceDescription and
 * gives it to the editor, together with the operation name and the new flag. When OK is clicked
 * and the page is valid, the editor saves and the whole description is written back to Base64.
 * That Base64 is handed to the opener as window.returnValue before the dialog closes. Cancel
 * closes the dialog without setting a return value.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
    public class RestServiceConsumerOperationWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage OperationPage;

        internal RestServiceConsumerOperationEditor OperationEditor
        {
            // Looked up anew on each access by the ID "OperationEditor" inside the first wizard
            // page.
            get { return WizardForm.WizardPages[0].FindControl<RestServiceConsumerOperationEditor>("OperationEditor"); }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            WizardForm.OkButtonClick += OnWizardFormOkButtonClick;
            WizardForm.CancelButtonClick += OnWizardFormCancelButtonClick;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Decoding runs only on the first request, not on postbacks such as the OK click, so
            // those do not overwrite the editor's values.
            if (!IsPostBack)
            {
                var op = new RestServiceConsumerOperationWizardOptions(this, Request.Url.Query);

                System.Web.Services.Description.ServiceDescription description;
                // Invalid Base64 makes FromBase64String throw a FormatException, and XML that is
                // not WSDL makes Read throw; neither is caught here.
                using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(op.Value)))
                {
                    description = System.Web.Services.Description.ServiceDescription.Read(ms);
                }

                OperationEditor.ServiceDescription = description;
                OperationEditor.OperationName = op.OperationName;
                OperationEditor.IsNew = op.IsNew;
            }
        }

        private void OnWizardFormCancelButtonClick(object sender, EventArgs e)
        {
            // Writes a bare page whose only script closes the dialog. Response.End then stops the
            // normal page rendering.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        private void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            // When a validator fails, the handler returns and the dialog stays open with its
            // messages.
            if (!this.Page.IsValid)
                return;
            try
            {
                // Save runs before ServiceDescription is read, so the serialized description
                // reflects whatever Save did.
                OperationEditor.Save();

                var result = OperationEditor.ServiceDescription;

                string sdefinition;

                using (var ms = new System.IO.MemoryStream())
                {
                    result.Write(ms);
                    ms.Flush();
                    // Write leaves the position at the end, so the stream is rewound before its
                    // bytes are copied out.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    var bytes = new byte[ms.Length];
                    ms.Read(bytes, 0, (int)ms.Length);
                    sdefinition = Convert.ToBase64String(bytes);
                }

                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                // Base64 contains only letters, digits, '+', '/' and '=', so the value is safe to
                // put inside the JavaScript string literal.
                Response.Write(JsUtil.EncloseJsValueString(sdefinition));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is reported through IUIService, and the dialog stays open.
                this.GetService<IUIService>().ShowError(ex);
            }
        }
    }
}
