/*
 * Dialog page that edits a list of email headers. On first load it takes the List<EmailHeader>
 * passed in through the query-string dialog options and shows it in the MessageHeaders control as
 * HeaderProxy rows. On Update it converts the rows back to EmailHeader objects, binary-serializes
 * them to Base64, and hands that string to the opener as the window's return value before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class EmailHeadersWizard : EmailMessagePage
    {
        MessageHeaders messageHeaders;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage headerWizard;

        WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        MessageHeaders MessageHeaders
        {
            get
            {
                // The control is found once through the headerWizard page and cached in the field,
                // so later calls reuse the same instance.
                if (messageHeaders == null)
                    messageHeaders = WizardForm.FindControl<WizardTemplatedPage>("headerWizard").FindControl<MessageHeaders>("messageHeaders");
                return messageHeaders;
            }
        }


        protected void OnUpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;
            // Invalid input leaves the dialog open. Base64 text uses only letters, digits, +, /
            // and =, so it can sit inside the double-quoted script literal without escaping.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "close", string.Format("window.returnValue = \"{0}\"; top.closeDialog(window);", GetSerializeObject()), true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var options = new ShowModalDialogOptions(this, Request.Url.Query);
            // Only the first request seeds the control, so on postbacks the edited rows are not
            // replaced by the passed-in list.
            if (!IsPostBack && options.Object != null)
            {
                var headerCollection = options.Object as List<EmailHeader>;
                if (headerCollection != null)
                {
                    MessageHeaders.HeaderCollection = headerCollection.Select(h => new HeaderProxy() { Name = h.Name, Value = h.Value }).ToList();
                }
            }


            // This is wired on every request so the expression wizard for each header gets options
            // bound to this workflow's id.
            MessageHeaders.LoadExpressionWizardOptions += OnMessageHeadersLoadExpressionWizardOptions;

        }

        private void OnMessageHeadersLoadExpressionWizardOptions(object sender, WorkflowExpressionWizardOptionsEventArgs e)
        {
            e.WorkflowExpressionWizardOptions = new WorkflowExpressionWizardOptions(MessageHeaders, Workflow.Id);
        }

        private string GetSerializeObject()
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, MessageHeaders.HeaderCollection.Select(h => new EmailHeader() { Name = h.Name, Value = h.Value }).ToList());
                ms.Flush();
                ms.Position = 0;
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        new public Wizard Master { get { return (Wizard)base.Master; } }
    }
}
