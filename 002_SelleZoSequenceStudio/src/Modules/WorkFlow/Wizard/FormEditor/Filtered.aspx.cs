/*
 * Lets the designer make one list field filter its items by another list field of the same type.
 * Page_Load runs on every request and resolves the edited field from the designer and from the
 * "fieldId" query value. On the first request it fills three lists: the candidate filtering
 * fields, the edited field's table columns, and the chosen candidate's table columns. Changing the
 * candidate reloads only the candidate's columns. Button1 rewrites the field's data source so it
 * has a single relation inside a form edit context, submits it, and asks the client to finish the
 * job.
 */
using SelleZo.Sequence.Design.Events;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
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
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class Filtered : FormFieldPage
    {
        protected Button btnAction;
        /// <summary>
        /// The designer's current field cast to FilteredListField, reset on every request; it is
        /// used for display and candidate filtering, not for saving.
        /// </summary>
        private FilteredListField comboBoxFiltered;
        /// <summary>
        /// Button1_Click uses this id to fetch the field again from the edit context's form, so the
        /// edits land on the object that gets submitted.
        /// </summary>
        private Guid fieldId;
        protected HtmlForm Form1;
        protected DropDownList drpComboList;
        protected TextBox txtCurrentCombo;
        protected DropDownList drpFieldsList;
        protected DropDownList drpCurrentField;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or malformed "fieldId" makes the Guid constructor throw, so the page needs
            // this parameter on every request, postbacks included.
            fieldId = new Guid(Request["fieldId"]);
            comboBoxFiltered = (FilteredListField)FormDesigner.Field;
            // The lists are built only once; postbacks rely on view state to keep their items and
            // selections.
            if (!this.Page.IsPostBack)
            {
                txtCurrentCombo.Text = comboBoxFiltered.Name;
                LoadComboList();
            }
        }

        private void LoadComboList()
        {
            ListItem comboItem;
            // A candidate must have a data source, must not be the edited field, and must have
            // exactly the same runtime type; if the edited field is a ComboBoxField, only
            // ComboBoxField fields qualify, and subclasses are excluded.
            foreach (ListField cmb in FormDesigner.Form.Fields.OfType<ListField>().Where(cb => (cb.DataSource != null && cb != comboBoxFiltered && cb.GetType() == comboBoxFiltered.GetType())))
            {
                comboItem = new ListItem(cmb.Name, cmb.Id.ToString());
                // Preselects the candidate the existing filter points to; the reference's id must
                // match and it must resolve to this same field instance.
                if (comboBoxFiltered.IsFiltered && comboBoxFiltered.FilteringField != null)
                {
                    if (comboBoxFiltered.FilteringField.ToId == cmb.Id)
                    {
                        comboItem.Selected = (comboBoxFiltered.FilteringField.Field == cmb);
                    }
                }
                drpComboList.Items.Add(comboItem);
            }
            // Runs after the candidate list is filled because the selected candidate decides which
            // second table is queried.
            LoadListsFields();
        }

        private void LoadListsFields()
        {
            ListItem oItem;
            SqlDataReader rdPins = null;
            DbDataSourceRelation relation = null;
            string firstTableName = null;
            string FilteringFieldSourceTableName = String.Empty;
            ListField FilteringFieldSource = null;

            // Only a table-bound source gives a table name and a stored relation; otherwise both
            // stay null and no column is preselected.
            DbTableDataSourceDefinition myCombo = comboBoxFiltered.DataSource as DbTableDataSourceDefinition;

            if (myCombo != null)
            {
                // Only the first relation is read; Button1_Click clears the relations and adds
                // exactly one.
                relation = myCombo.Relations.FirstOrDefault();
                firstTableName = myCombo.TableName;
            }

            // With no candidates nothing is queried and Button1.Enabled keeps its markup value.
            if (drpComboList.Items.Count > 0)
            {
                // If no item was marked Selected, a DropDownList reports the first item's value,
                // so the first candidate is used.
                FilteringFieldSource = (ListField)FormDesigner.Form.GetField(new Guid(drpComboList.SelectedValue));
                if (FilteringFieldSource != null)
                    if (FilteringFieldSource.DataSource != null && FilteringFieldSource.DataSource is DbTableDataSourceDefinition)
                    {
                        FilteringFieldSourceTableName = ((DbTableDataSourceDefinition)FilteringFieldSource.DataSource).TableName;
                    }
                SqlParameter prmTable = new SqlParameter("@tableName", DbType.String);
                prmTable.Value = firstTableName;
                SqlParameter prmTableFilterBy = new SqlParameter("@tableNameFilterBy", DbType.String);
                prmTableFilterBy.Value = FilteringFieldSourceTableName;
                // One call passes both table names. Only the column names of the result sets are
                // used (GetName); no rows are read.
                rdPins = Util.GetDataReader("spDev_GetFirstRowFilter", prmTable, prmTableFilterBy);
                try
                {
                for (int i = 0; i < rdPins.FieldCount; i++)
                {
                    oItem = new ListItem(rdPins.GetName(i), rdPins.GetName(i));
                    if (relation != null)
                    {
                        // The saved source column is reselected without regard to case, so a saved
                        // "CustomerId" matches a column "CUSTOMERID".
                        oItem.Selected = oItem.Text.Equals(relation.SourceFieldName, StringComparison.InvariantCultureIgnoreCase);
                    }
                    drpCurrentField.Items.Add(oItem);
                }

                // The second result set is read only when the candidate has a table; otherwise
                // drpFieldsList stays empty.
                if (!string.IsNullOrEmpty(FilteringFieldSourceTableName))
                {
                    rdPins.NextResult();
                    for (int i = 0; i < rdPins.FieldCount; i++)
                    {
                        oItem = new ListItem(rdPins.GetName(i), rdPins.GetName(i));
                        if (relation != null)
                        {
                            oItem.Selected = oItem.Text.Equals(relation.DestinationFieldName, StringComparison.InvariantCultureIgnoreCase);
                        }
                        drpFieldsList.Items.Add(oItem);
                    }
                }
                }
                finally
                {
                    // Closing in finally releases the reader even when filling a list throws.
                    rdPins.Close();
                }
                // A DropDownList with items always has an index of 0 or more, so Button1 is
                // enabled only when the destination list has at least one column.
                Button1.Enabled = (drpFieldsList.SelectedIndex != -1);
            }
        }

        /// <summary>
        /// Rebuilds only the destination column list for the newly chosen candidate;
        /// drpCurrentField keeps its columns.
        /// </summary>
        protected void drpComboList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string tableName = string.Empty;
            ListField combo;
            combo = (ListField)FormDesigner.Form.GetField(new Guid(drpComboList.SelectedValue));
            if (combo != null)
            {
                // Only a table-bound data source supplies a table name.
                if (combo.DataSource is DbTableDataSourceDefinition)
                    tableName = ((DbTableDataSourceDefinition)combo.DataSource).TableName;
            }
            // Cleared first, so a candidate without a table leaves the list empty and the next
            // line disables Button1.
            drpFieldsList.Items.Clear();
            if (!String.IsNullOrEmpty(tableName))
            {
                SqlParameter prmTable = new SqlParameter("@tableName", DbType.String);
                prmTable.Value = tableName;
                // The single-table procedure returns one result set, and only its column names are
                // taken.
                using (SqlDataReader rdPins = Util.GetDataReader("spDev_GetFirstRow", prmTable))
                {
                    for (int i = 0; i < rdPins.FieldCount; i++)
                    {
                        drpFieldsList.Items.Add(new ListItem(rdPins.GetName(i), rdPins.GetName(i)));
                    }
                }
            }
            Button1.Enabled = (drpFieldsList.SelectedIndex != -1);
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                // Every edit goes through the edit context's form; disposing the context ends the
                // edit even if an exception is thrown.
                using (IFormEditContext formEdit = FormDesigner.RequestEditContext())
                {
                    Form formulario = formEdit.Form;

                    FilteredListField myCombo = (FilteredListField)formulario.GetField(fieldId);
                    var dbTableDataSourceDefinition = myCombo.DataSource as DbTableDataSourceDefinition;

                    // The candidate is read from the designer's form, but only its Id is stored in
                    // the reference and the resolver.
                    ListField combo = (ListField)FormDesigner.Form.GetField(new Guid(drpComboList.SelectedValue));
                    var dataSourceDefinition = combo.DataSource as DbTableDataSourceDefinition;
                    
                    // Returning here skips the FinishJob script as well, so the window stays open
                    // and nothing is changed.
                    if (dbTableDataSourceDefinition == null || dataSourceDefinition == null)
                        return;

                    // Clearing first makes the Relations count 0 when the name is built, so a
                    // candidate table "Orders" gives the relation name "Orders0".
                    dbTableDataSourceDefinition.Relations.Clear();

                    string myComboTableName = dbTableDataSourceDefinition.TableName;
                    string comboTableName = string.Empty;

                    if (combo != null)
                    {
                        if (combo.DataSource != null)
                            comboTableName = dataSourceDefinition.TableName;
                    }

                    myCombo.IsFiltered = true;
                    myCombo.FilteringField = new FormFieldReference(combo.Id);
                    // The candidate's name is resolved through the new reference and is later
                    // written into the client script.
                    var FilteringFieldName = myCombo.FilteringField.Field.Name;
                    string mainField = drpCurrentField.SelectedValue;
                    string depField = drpFieldsList.SelectedValue;
                    DbDataSourceRelation rel = new DbDataSourceRelation();
                    rel.Name = comboTableName + dbTableDataSourceDefinition.Relations.Count;
                    rel.DestinationFieldName = depField;
                    rel.SourceFieldName = mainField;
                    // Uses the enum's zero value.
                    rel.DataSourceRelationType = default(DbDataSourceRelationType);
                    rel.DestinationData = new FormFieldDataSourceResolver(combo.Id);
                    dbTableDataSourceDefinition.Relations.Add(rel);

                    // Only combo boxes get the client handler call, and it is appended to any
                    // existing ClientCode rather than replacing it.
                    if (myCombo is ComboBoxField)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("\n\n<script type=\"text/javascript\">\n<!--\n\t");
                        sb.AppendFormat("addFilteredComboEventHandler(\"{0}\", \"{1}\", \"{2}\");", FilteringFieldName, myCombo.Name, myCombo.Id);
                        sb.Append("\n//-->\n</script>");
                        formulario.ClientCode += sb.ToString();
                    }
                    // If Validate throws, SubmitChanges is skipped and the catch block reports the
                    // message.
                    formEdit.Validate();
                    formEdit.SubmitChanges();
                }
                // Script to close the window and return to wizard or IDE.
                ClientScript.RegisterStartupScript(typeof(Page), "finish", "FinishJob();\n", true);
            }
            catch (Exception ex)
            {
                // Any failure, including a bad id or a failed cast, is shown as a message and the
                // window stays open.
                GetService<SelleZo.Sequence.Design.Web.IUIService>().ShowError(ex.Message);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }

}
