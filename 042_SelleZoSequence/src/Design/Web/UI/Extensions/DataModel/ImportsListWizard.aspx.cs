/*
 * Runs a modal dialog wizard that edits one part of a data model and hands the result back to the
 * opening window. On the first request it builds `ImportsListWizardModalDialogOptions` from the
 * URL query and deserializes `DataModel` from `options.Object`. On every request it wires the
 * wizard's OK and Cancel buttons. OK saves the editor control and answers with a tiny script page
 * that sets `window.returnValue` to `DataModelString` and calls `top.closeDialog(window)`. Cancel
 * sends the same page without a return value.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.Wizard;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class ImportsListWizard : DataModelBasePage, IComponentWizardView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DataSourcesListPage;
        protected UpdateProgress UpdateProgress1;

        public ImportsListWizard()
        {
        }

        /// <summary>
        /// Resolved on each access by control id on the first wizard page, so it depends on the
        /// wizard's page list already being built.
        /// </summary>
        ImportsListEditor ImportsEditor
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<ImportsListEditor>("ImportsListEditorControl");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Postbacks skip this, so the model is built from the query string only on the first
            // request.
            if (!IsPostBack)
            {
                var options = new ImportsListWizardModalDialogOptions(this, Request.Url.Query);
                DataModel = Utils.DataModelDeserializer(options.Object);
            }

            // Event subscriptions do not survive between requests, so both handlers are attached
            // again on every load, postbacks included.
            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        public override void OnHostCreated()
        {
            base.OnHostCreated();
            // Makes the editor's validation summary available to other host users, keyed by the
            // `ValidationSummary` type.
            Host.AddService(typeof(ValidationSummary), ImportsEditor.FindControl<ValidationSummary>("ControlValidationSummary"));
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // An invalid page returns here, and the normal wizard page renders again.
            if (!Page.IsValid)
            {
                return;
            }

            // Save runs before `DataModelString` is read below.
            ImportsEditor.Save();
            
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write(JsUtil.EncloseJsValueString(DataModelString));
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Stops the page lifecycle, so no wizard markup follows the script.
            Response.End();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #region IComponentWizardView Members

        /// <summary>
        /// Both flags are false, and `OnLoad` attaches the OK and Cancel handlers by hand.
        /// </summary>
        public bool AutoAttachSaveEvents
        {
            get { return false; }
        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public void SaveTo(object component)
        {
        }

        #endregion
    }

    public class ImportsListWizardModalDialogOptions : DataSourcesOptions
    {
        public ImportsListWizardModalDialogOptions(Control owner, string query)
            : base(owner, query)
        {
            // Points the dialog options at this page's own address.
            Url = "~/Web/UI/Extensions/DataModel/ImportsListWizard.aspx";
        }
    }
}
