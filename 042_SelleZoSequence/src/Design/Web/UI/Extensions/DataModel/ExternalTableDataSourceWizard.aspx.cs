/*
 * Dialog page that collects a connection string and a table name for an external table data
 * source. On load it wires the Continue button and makes the connection string button open a
 * connection strings dialog that writes its result into the text box. Continue validates the
 * input, builds a unique data source name, and asks IEntityDataModelService to create the external
 * data model. It then writes a minimal page that returns the name, prefixed with the auto-generate
 * flag, and closes the dialog.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Extensions.ExternalDataSources;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class ExternalTableDataSourceWizard : SequencePage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ExternalDataSourcePage;
        protected UpdateProgress UpdateProgress;

        public bool AutoAttachSaveEvents { get { return false; } }
        public bool AutoAttachCancelEvents { get { return false; } }

        public WizardForm Wizard { get { return null; } }

        private IEntityDataModelService entityDataModelService;
        /// <summary>
        /// Resolved from the workflow runtime engine on first use and cached for the life of this
        /// page instance.
        /// </summary>
        private IEntityDataModelService EntityDataModelService
        {
            get
            {
                if (entityDataModelService == null)
                {
                    entityDataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
                }

                return entityDataModelService;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Button continueButton = ExternalDataSourcePage.FindControl<Button>("ContinueButton");
            Button connectionStringButton = ExternalDataSourcePage.FindControl<Button>("ConnectionStringButton");
            TextBox connectionStringTextBox = ExternalDataSourcePage.FindControl<TextBox>("ConnectionStringTextBox");

            continueButton.Click += OnContinueButtonClick;

            ConnectionStringsWizardOptions connectionStringWizardOptions = new ConnectionStringsWizardOptions(this);
            // The connection strings dialog gets the client id of the text box, so its chosen
            // value lands there.
            connectionStringWizardOptions.ClientValueControl = connectionStringTextBox.ClientID;
            connectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(connectionStringWizardOptions);
        }

        protected void OnContinueButtonClick(object sender, EventArgs e)
        {
            TextBox connectionStringTextBox = ExternalDataSourcePage.FindControl<TextBox>("ConnectionStringTextBox");
            TextBox tableTextBox = ExternalDataSourcePage.FindControl<TextBox>("TableTextBox");
            CheckBox autoGenerateCheckBox = ExternalDataSourcePage.FindControl<CheckBox>("AutoGenerateCheckBox");

            // Returns without output when validation fails, which leaves the dialog open.
            if(!this.Page.IsValid)
            {
                return;
            }

            // Example: connection "Db1" and table "Orders" give "ext.Db1:EXT" plus 32 hex digits
            // plus "/Orders". An empty connection string leaves out ".Db1". The "N" GUID format
            // has no hyphens and makes each name unique.
            string retval = "ext";
            if (!String.IsNullOrEmpty(connectionStringTextBox.Text))
            {
                retval += ".";
                retval += connectionStringTextBox.Text;
            }

            retval = retval + ":EXT" + Guid.NewGuid().ToString("N");
            retval = retval + "/" + tableTextBox.Text;
            // The string converts implicitly to EntityName, whose Namespace is passed to the
            // service together with the table name.
            EntityName queryName = retval;

            try
            {
                EntityDataModelService.CreateExternalDataModel(queryName.Namespace, tableTextBox.Text);
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex.Message);
                return;
            }

            // The first character carries the auto-generate choice, "1" or "0", ahead of the name,
            // e.g. "1ext.Db1:EXT…/Orders".
            retval = (autoGenerateCheckBox.Checked ? "1" : "0") + retval;

            // Writes a standalone script page instead of the normal rendering; Response.End ends
            // the request so nothing after it is rendered.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write(JsUtil.EncloseJsValueString(retval, true));
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        protected void OnTableButtonClick(object sender, ImageClickEventArgs e)
        {
            TextBox tableTextBox = ExternalDataSourcePage.FindControl<TextBox>("TableTextBox");
            Button continueButton = ExternalDataSourcePage.FindControl<Button>("ContinueButton");

            if (!String.IsNullOrEmpty(tableTextBox.Text))
            {
                // Only when a table name is present, registers a script that calls EnableOkButton
                // with the Continue button's client id after 50 ms.
                string scriptFormat = @"setTimeout(function(){{EnableOkButton('{0}');}},50);";

                string script = string.Format(scriptFormat, continueButton.ClientID);
                ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "showContinueButton", script, true);
            }
        }

        public void SaveTo(object component) { }
    }
}
