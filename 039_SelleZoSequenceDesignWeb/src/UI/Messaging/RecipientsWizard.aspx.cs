/*
 * Handles the update click on a recipients wizard page: it reads the picker's serialized selection
 * and passes it back to the opening window as "index,value" before closing it.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using Wizard = SelleZo.Sequence.Design.Web.UI.Masters.Wizard;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public class RecipientsWizard : ActivityPage
    {
        protected WizardForm wizardForm;
        protected WizardTemplatedPage recipientsWizard;

        protected void OnUpdateButtonClick(object sender, EventArgs e)
        {
            // On failed validation, nothing is returned and the window stays open.
            if (!Page.IsValid)
                return;

            var template = wizardForm.FindControl<WizardTemplatedPage>("recipientsWizard");
            var picker = template.ContentTemplateContainer.FindControl<RecipientsPicker>("recipientsPicker");

            // Throws if the index request value is absent or not an integer.
            var index = int.Parse(Request["index"]);

            // Escaping keeps quotes in the serialized value from ending the script string.
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "close", string.Format("window.returnValue = \"{0},{1}\"; window.close();", index, HttpUtility.JavaScriptStringEncode(Convert.ToString(picker.GetSerializeObject()))), true);
        }

        /// <summary>
        /// The cast throws if the page's master is not a Wizard.
        /// </summary>
        public new Wizard Master { get { return (Wizard)base.Master; } }
    }
}
