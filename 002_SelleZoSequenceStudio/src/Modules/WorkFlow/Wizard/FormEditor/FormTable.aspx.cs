/*
 * Edits the data table that backs a form activity. Page_Load runs on every request and reads the
 * ids and table hints from the query string, and it takes the current table name from the
 * activity's data source. OnPreRender wires the client handlers and the modal wizards for the
 * connection string and the key values. On the first request it also fills the controls from the
 * activity's DbTableDataSourceDefinition. btnNew and btnNext both post back to ConnectForNewTable.
 * That method builds a new table definition from the posted values, replaces the activity's data
 * source in a workflow edit context, submits the definition, and returns the table name to the
 * opener window.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using System.Collections.Generic;
using SelleZo.Sequence.Design.Security;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class FormTable : FormActivityPage
    {

        # region Fields (6) 

        /// <summary>
        /// From the "LinkedActivity" query value; "0", "-1" or empty counts as no linked activity
        /// in SetDataOfPage.
        /// </summary>
        string lnkActivity;
        string tableName;
        string tableId;
        string recTable;
        string tableLink;
        /// <summary>
        /// Holds the same CommandText as tableName and is shown in txtTo when there is no linked
        /// activity.
        /// </summary>
        string oldTableName;

        # endregion Fields 

        protected HtmlInputButton Button4;
        protected HtmlForm Form1;
        protected RadioButton RadioButton1;
        protected RadioButton RadioButton2;
        protected HtmlSelect selectForm;
        protected HtmlSelect selectExt;
        protected HtmlInputText txtTo;
        protected HtmlInputText txtVal;
        protected HtmlInputText txtTableLink;
        protected HtmlInputText txtID;
        protected HtmlInputText txtFieldName;
        protected HtmlInputText txtFieldValue;
        protected Button KeyValueButton;
        protected HtmlInputText txtSecondaryFieldName;
        protected HtmlInputText txtSecondaryFieldValue;
        protected Button SecondaryKeyValueButton;
        protected TextBox txtConnectionString;
        protected Button btnConnectionString;
        protected HtmlInputCheckBox chkDuplicatable;
        protected HtmlInputCheckBox chkCustView;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnNew;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnNext;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnBack;
        protected HtmlInputHidden HidTableName;
        protected HtmlInputHidden HidTableLink;

        # region Methods (7) 

        // Protected Methods (2) 

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each Guid constructor throws if its query value is missing or malformed, so all
            // three ids are required on every request.
            WorkflowId = new Guid(Request.QueryString["workflowId"]);
            ActivityId = new Guid(Request.QueryString["activityId"]);
            FormId = new Guid(Request.QueryString["formId"]);
            tableId = Request.QueryString["TableID"];
            // The page requires the activity to be a DataBoundActivity with a data source;
            // otherwise this line throws.
            tableName = (Activity as DataBoundActivity).DataSource.CommandText;
            recTable = Request.QueryString["RecTable"];
            tableLink = Request.QueryString["TableLink"];
            lnkActivity = Request.QueryString["LinkedActivity"];
            oldTableName = (Activity as DataBoundActivity).DataSource.CommandText;
            // Overwrites the query value with the id of the workflow that owns the activity.
            WorkflowId = Activity.Workflow.Id;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Add the script init for the connection strings select button.
            ConnectionStringsWizardOptions options = new ConnectionStringsWizardOptions(this);
            // The dialog returns the chosen connection name into this text box through its
            // ClientID.
            options.ClientValueControl = txtConnectionString.ClientID;
            btnConnectionString.Attributes["onclick"] = Page.ClientScript.GetShowModalDialogReference(options);

            // Add display logic for the waizard buttons.
            btnNew.Attributes.Add("onclick", "return btnNew_onclick();");
            btnNext.Attributes.Add("onclick", "return btnNext_onclick();");

            // Both radio buttons run the same client handler.
            RadioButton1.Attributes.Add("onclick", "radio1_onclick()");
            RadioButton2.Attributes.Add("onclick", "radio1_onclick()");

            txtFieldName.Attributes.Add("onblur", "return txtFieldNameOnBlur()");
            txtSecondaryFieldName.Attributes.Add("onblur", "return txtSecondaryFieldNameOnBlur()");

            // The two expression wizards differ only in title and target box; their targets are
            // literal ids, not ClientIDs.
            WorkflowExpressionWizardOptions WFExpOptions = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity);
            WFExpOptions.PageTitle = "Form Activity";
            WFExpOptions.WizardTitle = "Key Value Expression";
            WFExpOptions.ClientValueControl = "txtFieldValue";
            WFExpOptions.ExpressionFormat = SqExpressionFormat.String;
            

            KeyValueButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(WFExpOptions);

            WorkflowExpressionWizardOptions WFExpOptions2 = new WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity);
            WFExpOptions2.PageTitle = "Form Activity";
            WFExpOptions2.WizardTitle = "Secondary Key Value Expression";
            WFExpOptions2.ClientValueControl = "txtSecondaryFieldValue";
            WFExpOptions2.ExpressionFormat = SqExpressionFormat.String;

            SecondaryKeyValueButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(WFExpOptions2);

            // Controls are filled only on the first request; after that the posted values are
            // kept.
            if (!this.IsPostBack)
            {
                SetDataOfPage();
            }

            // Produces the client variable ",fldIActId,fldIWfId,fldAIId,", with commas on both
            // sides of every name; SetDataOfPage checks the same three names.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.Append("\n\tvar systemKeyFields = \",");
            sb.Append("fldIActId,");
            sb.Append("fldIWfId,");
            sb.Append("fldAIId,");
            sb.Append("\";\n");
            sb.Append("//-->\n</script>\n");
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "systemKey", sb.ToString());
        }

        // Private Methods (5) 

        private void FillList()
        {
            // Lists the workflow's other form activities, and each option's tooltip shows that
            // activity's CommandText.
            IEnumerable<FormActivity> FormActivities = from act in Workflow.Activities.OfType<FormActivity>() where act.Id != ActivityId select act;
            foreach (FormActivity act in FormActivities)
            {
                ListItem oItem = new ListItem(act.Name, act.Id.ToString());
                oItem.Attributes["title"] = act.DataSource.CommandText;
                selectForm.Items.Add(oItem);
            }
        }

        private void SetVariablesJS()
        {
            // The three ids are Guids; only lnkActivity comes from the query string as text, and
            // it is passed through JavaScriptStringEncode so it stays inside its quoted literal.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "setVariables", "<script type=\"text/javascript\">\n\tvar formId='" + this.FormId + "';\n\tvar activityId ='" + this.ActivityId + "';\n\tvar workflowId='" + this.WorkflowId.ToString() + "';\n\tvar LinkedActivity='" + HttpUtility.JavaScriptStringEncode(lnkActivity) + "';\n\t</script>");
        }

        private void SetDataOfPage()
        {
            // Everything below requires the activity's source to be a DbTableDataSourceDefinition.
            DbTableDataSourceDefinition dataSource = Activity.DataSource as DbTableDataSourceDefinition;

            // Load the values that recide in the activity.
            txtFieldName.EnableViewState = true;
            txtFieldValue.EnableViewState = true;
            txtSecondaryFieldName.EnableViewState = true;
            txtSecondaryFieldValue.EnableViewState = true;
            HidTableLink.EnableViewState = true;
            HidTableName.EnableViewState = true;

            chkCustView.EnableViewState = true;
            chkDuplicatable.EnableViewState = true;

            RadioButton1.Attributes.Add("value", "1");
            RadioButton2.Attributes.Add("value", "2");

            // Add the radio and checkbox data dynamically so there is no need to have anything in the info collections.
            string strVal = "<script>";
            // The radio state is not set on the server; a startup script clicks RadioButton1 when
            // the source is updatable, otherwise RadioButton2, so the client onclick handler runs
            // as if the user clicked.
            if (dataSource.IsUpdatable)
                strVal += "document.getElementById('" + RadioButton1.ClientID + "').click()";
            else
                strVal += "document.getElementById('" + RadioButton2.ClientID + "').click()";
            strVal += "</script>";
            Page.ClientScript.RegisterStartupScript(typeof(Page), "onload", strVal);

            // Checked only when AllowDuplication is true and the activity is not a TaskActivity; a
            // TaskActivity always shows unchecked.
            chkDuplicatable.Checked = (Activity.AllowDuplication == true && (Activity as TaskActivity) == null);
            chkCustView.Checked = Activity.AllowCustomizedView;
            txtConnectionString.Text = dataSource.ConnectionDefinition.Name;
            // Only the first key field and value are shown, and ConnectForNewTable saves
            // one-element arrays.
            if (dataSource.KeyFields != null && dataSource.KeyFields.Length > 0)
            {
                txtFieldName.Value = dataSource.KeyFields[0];
                // If the key field is one of the three system names, compared without case, the
                // blur handler runs at startup as if the user had just left the box.
                if ((string.Compare("fldIActId", txtFieldName.Value, true) == 0) || (string.Compare("fldIWfId", txtFieldName.Value, true) == 0) || (string.Compare("fldAIId", txtFieldName.Value, true) == 0))
                    Page.ClientScript.RegisterStartupScript(typeof(Page), "onkeyblur", "txtFieldNameOnBlur();", true);
            }
            if (dataSource.KeyValues != null && dataSource.KeyValues.Length > 0)
            {
                txtFieldValue.Value = dataSource.KeyValues[0].ToString();
            }
            if (dataSource.SecondaryKeyFields != null && dataSource.SecondaryKeyFields.Length > 0)
            {
                txtSecondaryFieldName.Value = dataSource.SecondaryKeyFields[0];
                if ((string.Compare("fldIActId", txtSecondaryFieldName.Value, true) == 0) || (string.Compare("fldIWfId", txtSecondaryFieldName.Value, true) == 0) || (string.Compare("fldAIId", txtSecondaryFieldName.Value, true) == 0))
                    Page.ClientScript.RegisterStartupScript(typeof(Page), "onkeyblur", "txtSecondaryFieldNameOnBlur();", true);
            }
            if (dataSource.SecondaryKeyValues != null && dataSource.SecondaryKeyValues.Length > 0)
            {
                txtSecondaryFieldValue.Value = dataSource.SecondaryKeyValues[0].ToString();
            }
            FillList();
            SetVariablesJS();
            // The query string table values are shown only when the activity already has a
            // CommandText.
            if (!string.IsNullOrEmpty(tableName))
            {
                txtVal.Value = tableName;
                txtID.Value = tableId;
                txtTo.Value = recTable;
                txtTableLink.Value = tableLink;
            }
            // With no linked activity, txtTo shows the current table name and replaces any
            // RecTable value set above.
            if ((lnkActivity == "0") || (lnkActivity == "-1") || string.IsNullOrEmpty(lnkActivity))
            {
                txtTo.Value = oldTableName;
            }
            else
            {
                GetLinkedActivity();
            }
        }

        private void GetLinkedActivity()
        {
            // Do nothing.
        }

        /// <summary>
        /// Reads the hidden and text values straight from the posted form by name, then builds a
        /// fresh definition, so any setting not copied here is not carried over.
        /// </summary>
        private void ConnectForNewTable()
        {
            // Get the values typed in the form.
            string tblName = Request.Form["HidTableName"];
            string val = Request.Form["HidTableLink"];
            string tableLink = Request.Form["txtTableLink"];
            string connectionStringName = Request.Form["txtConnectionString"];

            WorkflowEditContext editContext = null;
            string name = string.Empty;
            try
            {
                DbTableDataSourceDefinition code;
                // RadioButton1 gives an updatable table definition; otherwise an external table
                // definition is built.
                if (RadioButton1.Checked)
                    code = new DbTableDataSourceDefinition();
                else
                    code = new DbExternalTableDataSourceDefinition();

                editContext = DesignService.RequestEditContext(Activity);
                FormActivity act = (FormActivity)editContext.RootWorkflowElement;

                // A non-empty HidTableLink selects the posted HidTableName; otherwise the name is
                // "UACT" plus the activity id as 32 hex digits without hyphens.
                if (!string.IsNullOrEmpty(val))
                    name = tblName;
                else
                    name = "UACT" + act.Id.ToString("N");

                // An empty connection name or the default name means the default connection, and
                // ConnectionName is set only for any other name.
                code.UseDefaultConnection = string.IsNullOrEmpty(connectionStringName) || connectionStringName == DbConnectionDefinition.DefaultConnectionName;
                if (!code.UseDefaultConnection)
                    code.ConnectionName = connectionStringName;

                code.TableName = name;

                // An empty box leaves that array unset; filled values are stored as object
                // expressions of the raw text.
                if (txtFieldName.Value != string.Empty) code.KeyFields = new string[] { txtFieldName.Value };
                if (txtFieldValue.Value != string.Empty) code.KeyValues = new SqExpression[] { SqExpression.Object(txtFieldValue.Value) };

                if (txtSecondaryFieldName.Value != string.Empty) code.SecondaryKeyFields = new string[] { txtSecondaryFieldName.Value };
                if (txtSecondaryFieldValue.Value != string.Empty) code.SecondaryKeyValues = new SqExpression[] { SqExpression.Object(txtSecondaryFieldValue.Value) };

                act.ReplaceDataSource(code);
                act.AllowDuplication = chkDuplicatable.Checked;
                act.AllowCustomizedView = chkCustView.Checked;

                // Validation runs before submitting, and only the workflow definition is
                // submitted.
                editContext.Validate();
                editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);

                // The script writes the table name, JavaScript-encoded, into the opener's DataTbl
                // field, reloads the opener if that fails, and then closes the window.
                StringBuilder sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
                sb.Append("try\n\t{");
                sb.Append("\n\t\ttop.opener.document.getElementById(\"DataTbl\").value=\"" + HttpUtility.JavaScriptStringEncode(name) + "\";");
                sb.Append("\n\t}\n\tcatch(e){\n\t\ttop.opener.location.reload();}\n\ttop.close();\n");
                sb.Append("//-->\n</script>\n");
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "navigate", sb.ToString());
            }
            catch (System.ComponentModel.Design.CheckoutException ex)
            {
                ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                ShowError("The system failed to create the activity view.\n" + ex.Message);
            }
            finally
            {
                // Disposes the edit context on success and on failure; it is still null if
                // RequestEditContext threw.
                if (editContext != null)
                    editContext.Dispose();
            }
        }
        # endregion Methods 

        /// <summary>
        /// Both wizard buttons save the same way.
        /// </summary>
        protected void btnNew_Click(object sender, EventArgs e)
        {
            ConnectForNewTable();
        }
        protected void btnNext_Click(object sender, EventArgs e)
        {
            ConnectForNewTable();
        }

    }

}
