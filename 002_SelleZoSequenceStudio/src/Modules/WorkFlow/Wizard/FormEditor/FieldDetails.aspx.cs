/*
 * Builds a properties panel for a form designer and saves edits from it. When a field is selected,
 * the panel shows one table row per editable property of that field; otherwise it shows rows for
 * the whole form. Page_Load picks the case, BuildPropertiesTable assembles the rows from the
 * BuildRow helpers, and the control builders wire every text box, check box and drop-down to a
 * server handler with auto post back. Each handler opens an edit context on the designer, copies
 * posted values from Request.Form, validates, submits and registers startup script so the client
 * redraws the changed field or form. FieldPropertiesCase sets useWS, editStyle and
 * editStyleCheckBox before the row builders read them.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	using ButtonField = SelleZo.Sequence.Forms.ButtonField; using CheckBoxField = SelleZo.Sequence.Forms.CheckBoxField; using ImageField = SelleZo.Sequence.Forms.ImageField; // the form's fields
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Design.Utils;
    using SelleZo.Sequence.Design.Web.UI.Forms;
    using SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Design = SelleZo.Sequence.Design.Web;

    public partial class FieldDetails : FormPage
    {
        /// <summary>
        /// Written into the client script as useWS and passed into SetRowSrc_onclick. It is only
        /// ever set to 0 here, for list fields. BuildPropertiesTable adds the Advanced and Filtered
        /// rows for an AdvancedComboField only while it is not 1.
        /// </summary>
        int useWS;
        /// <summary>
        /// When true, it disables the Required, Overwrite and Disabled check boxes.
        /// FieldPropertiesCase resets it to false each time a field is rendered.
        /// </summary>
        bool editStyle;
        /// <summary>
        /// True for check box fields. Together with editStyle, it disables only the Required check
        /// box.
        /// </summary>
        bool editStyleCheckBox;

        /// <summary>
        /// Runs on every request, post backs included, so the dynamic controls are rebuilt each
        /// time. ASP.NET raises TextChanged, CheckedChanged and SelectedIndexChanged only for
        /// controls that exist again in the tree with the same IDs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing fieldId gives null, which is not equal to "-1", so the normal field or
            // form panel is built.
            if (Request.QueryString["fieldId"] == "-1")
            {
                // Visible false leaves the table out of the rendered output entirely, while the
                // multiple-selection block is forced visible through its inline display style.
                MainTable.Visible = false;
                multipleSelection.Style.Add("display", "block");
            }
            else
            {
                // Outside the multiple-selection case the block is not rendered at all.
                multipleSelection.Visible = false;

                if (FormDesigner.Field == null) // Form case
                    FormPropertiesCase();
                else // Field case
                    FieldPropertiesCase();
            }
        }

        /// <summary>
        /// Sets the panel title from the field name and emits a script block declaring the client
        /// variables fieldType and useWS, then builds the field rows. The block is registered under
        /// the key "setValue", so a second registration with the same type and key in one request
        /// is ignored.
        /// </summary>
        private void FieldPropertiesCase()
        {
            var type = FormDesigner.Field;

            titleBold.InnerText = type.Name + " Properties";
            editStyle = false;
            // Check box fields cannot be made required from this panel, because BuildRow10
            // disables that check box for them.
            editStyleCheckBox = type is CheckBoxField;

            if (type is ListField)
                useWS = 0;

            var sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Both values are emitted as quoted JavaScript strings, so a useWS of 0 arrives on the
            // client as '0', not as a number.
            sb.AppendFormat("var fieldType ='{0}';\n\t", Sequence.Utility.WfUtil.GetFormFieldTypeId(type));
            sb.AppendFormat("var useWS ='{0}';\n", useWS);
            sb.Append("//-->\n</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "setValue", sb.ToString());

            BuildPropertiesTable("field");
        }

        /// <summary>
        /// Maps a posted check box value to an integer flag. "on" and "true" give 1; anything else,
        /// including null or "True" with a capital, gives 0, because the comparisons are exact.
        /// </summary>
        private int ToInt(string val)
        {
            return ("on" == val || "true" == val) ? 1 : 0;
        }

        /// <summary>
        /// Builds the grid and appends it to fieldsDiv. A type of "field" gives the field rows and
        /// any other value gives the form rows. The panel shows rows in the order of the Rows.Add
        /// calls, and which rows appear depends on the field's runtime type and on the designer's
        /// type.
        /// </summary>
        private void BuildPropertiesTable(string type)
        {
            var tb = new Table();
            tb.Style.Add("width", "100%");
            tb.CssClass = "clsFormTbl";
            tb.CellPadding = 1;
            tb.CellSpacing = 0;
            tb.Attributes.Add("bordercolor", "#eaeaef");
            tb.Attributes.Add("border", "1");
            tb.Style.Add("background-color", "#ffffff");
            tb.Style.Add("font-size", "11px");
            tb.Style.Add("border-collapse", "collapse");

            // In the form case this is null and is never read.
            var iField = FormDesigner.Field;

            if (type == "field")
            {
                // The first row shows the data field for input fields and the field name for
                // others.
                tb.Rows.Add(BuildRow1(iField));

                // Only text box and list fields get the data field type drop-down.
                if (iField is TextBoxField || iField is ListField)
                    tb.Rows.Add(BuildFieldTypeRow(iField));

                // Buttons get no second name row. For labels, BuildRow2 returns a row with no
                // cells, and that row is still added.
                if (!(iField is ButtonField)) tb.Rows.Add(BuildRow2(iField));

                tb.Rows.Add(BuildRow3(iField));
                // BuildRow4 returns an empty row for fields that are not input fields.
                tb.Rows.Add(BuildRow4(iField));

                // List fields get a row source row. Unless the field is an SPComboField or a
                // DynamicMethodComboField, it also gets Edit Rows, and in workflow designers combo
                // boxes and advanced combos add the Advanced and Filtered rows.
                if (iField is ListField)
                {
                    tb.Rows.Add(BuildRow5(iField));

                    // These two list types get neither Edit Rows nor the Advanced and Filtered
                    // rows.
                    if (!(iField is SPComboField) && !(iField is DynamicMethodComboField))
                    {
                        tb.Rows.Add(BuildRow6(iField));

                        if (FormDesigner is Design.UI.Forms.WorkflowFormDesigner)
                        {
                            if ((iField is ComboBoxField) || ((iField is AdvancedComboField) && useWS != 1))
                            {
                                tb.Rows.Add(BuildRow7(iField));
                                tb.Rows.Add(BuildRow8(iField));
                            }
                        }
                    }
                }

                tb.Rows.Add(BuildRow9(iField));

                // The Required row appears only for input fields, and never in a dashboard filter
                // designer.
                if (iField is InputField && !(FormDesigner is Design.UI.Forms.DashboardFilterFormDesigner))
                    tb.Rows.Add(BuildRow10(iField));

                tb.Rows.Add(BuildRow11(iField));
                tb.Rows.Add(BuildRow12(iField));
                tb.Rows.Add(BuildRow13(iField));
                tb.Rows.Add(BuildRow14(iField));
                tb.Rows.Add(BuildRow15(iField));
                tb.Rows.Add(BuildRow16(iField));

                // Labels have no Overwrite row.
                if (!(iField is LabelField)) tb.Rows.Add(BuildRow17(iField));

                tb.Rows.Add(BuildRow18(iField));
                tb.Rows.Add(BuildRow19(iField));

                // Only TextField types get the Validation row.
                if (iField is TextField)
                    tb.Rows.Add(BuildRow20(iField));

                if (this.FormDesigner is Design.UI.Forms.WorkflowFormDesigner)
                {
                    var des = (Design.UI.Forms.WorkflowFormDesigner)this.FormDesigner;
                    // The as cast yields null for any other activity type, which skips the
                    // Duplicatable row.
                    var fa = (des.Activity as Activities.FormActivity);

                    if (fa != null && fa.AllowDuplication)
                    {
                        if (!(iField is LabelField))
                        {
                            tb.Rows.Add(BuildRow21(iField));
                        }
                    }
                }
            }
            else
            {
                // Dashboard filter designers get neither the name and description rows nor the
                // Form Type drop-down.
                if (!(FormDesigner is Design.UI.Forms.DashboardFilterFormDesigner))
                {
                    tb.Rows.Add(BuildRow_1());
                    tb.Rows.Add(BuildRow_2());
                }

                tb.Rows.Add(BuildRow_3());
                tb.Rows.Add(BuildRow_4());

                if (!(FormDesigner is Design.UI.Forms.DashboardFilterFormDesigner))
                {
                    tb.Rows.Add(BuildRow_5());
                }

                // These rows are added in every designer: the control list, the XSLT path and the
                // page size.
                tb.Rows.Add(BuildRow_6());
                tb.Rows.Add(BuildRow_7());
                tb.Rows.Add(BuildRow_8());
            }

            fieldsDiv.Controls.Add(tb);
        }

        /// <summary>
        /// For list fields the drop-down edits DbSecondaryFieldType; for other input fields it
        /// edits DbFieldType. See BuildTableCellWithCombo.
        /// </summary>
        private TableRow BuildFieldTypeRow(FormField iField)
        {
            var tr = new TableRow { ID = "tdDataFieldType" };

            tr.Cells.Add(BuildTableCell("Data Field Type"));
            tr.Cells[0].Wrap = false;
            tr.Cells[0].Style.Add("width", "40%");
            tr.Cells.Add(BuildTableCellWithCombo("fieldType", iField as InputField, "130px", false));
            tr.Cells[1].Style.Add("Width", "60%");

            return tr;
        }

        /// <summary>
        /// For input fields the row holds DbFieldName in a text box, a hidden list of data source
        /// columns and a button running ShowFields_onclick(). Other fields get the field name text
        /// box with the ID clientName.
        /// </summary>
        private TableRow BuildRow1(FormField iField)
        {
            var tr = new TableRow { ID = "tdDataField" };

            if (iField is InputField)
            {
                tr.Cells.Add(BuildTableCell("Data Field"));
                tr.Cells[0].Wrap = false;
                tr.Cells[0].Style.Add("width", "40%");
                // Passing "fieldName" as the text box ID is what makes
                // BuildTableCellWithTextBoxAndButton insert the column list box between the text
                // box and the button.
                tr.Cells.Add(BuildTableCellWithTextBoxAndButton("fieldName", (iField as InputField).DbFieldName, "110px", false, "showFields", "ShowFields_onclick()"));
                tr.Cells[1].Style.Add("Width", "60%");
            }
            else
            {
                tr.Cells.Add(BuildTableCell("Field Name"));
                tr.Cells[0].Wrap = false;
                tr.Cells[0].Style.Add("width", "40%");
                tr.Cells.Add(BuildTableCellWithTextBox("clientName", iField.Name, "130px", false));
                tr.Cells[1].Style.Add("Width", "60%");
            }

            return tr;
        }

        /// <summary>
        /// Labels get a row with no cells.
        /// </summary>
        private TableRow BuildRow2(FormField iField)
        {
            var tr = new TableRow();

            if (!(iField is LabelField))
            {
                tr.Cells.Add(BuildTableCell("Field Name"));
                tr.Cells[0].Wrap = false;
                tr.Cells[0].Style.Add("width", "40%");
                tr.Cells.Add(BuildTableCellWithTextBox("clientName", iField.Name, "130px", false));
            }

            return tr;
        }

        /// <summary>
        /// Caption edits a button's Text or another field's Tooltip, both under the ID alias;
        /// txt_TextChanged treats the two cases differently. A label that is not an ImageField
        /// instead gets an Edit button that runs SetLabel_onclick().
        /// </summary>
        private TableRow BuildRow3(FormField iField)
        {
            var tr = new TableRow();

            if (iField is ButtonField)
            {
                tr.Cells.Add(BuildTableCell("Caption"));
                tr.Cells.Add(BuildTableCellWithTextBox("alias", ((iField as ButtonField).Text), "130px", false));
            }
            else if (!(iField is LabelField) || (iField is ImageField))
            {
                tr.Cells.Add(BuildTableCell("Caption"));
                tr.Cells.Add(BuildTableCellWithTextBox("alias", iField.Tooltip, "130px", false));
            }
            else
            {
                tr.Cells.Add(BuildTableCell("Edit"));
                tr.Cells.Add(BuildTableCellWithButton("setDefault", "return SetLabel_onclick()"));
            }

            return tr;
        }

        /// <summary>
        /// Adds the Default Value row for input fields only. Fields other than lists show the raw
        /// default in an editable text box. List fields show a read-only, disabled text box holding
        /// a display text looked up from the list's data source.
        /// </summary>
        private TableRow BuildRow4(FormField iField)
        {
            var tr = new TableRow();

            if (iField is InputField)
            {
                tr.Cells.Add(BuildTableCell("Default Value"));

                // A null default shows as an empty string; any other value shows through ToString.
                var value = (iField as InputField).DefaultValue == null ? string.Empty : (iField as InputField).DefaultValue.ToString();
                DbTableDataSourceDefinition dataSource = null;
                IDataSourceDefinition tableDataSource = null;

                var comb = (iField as ListField);
                var dataSourceTableName = string.Empty;
                if (comb != null)
                {
                    // Only a DbTableDataSourceDefinition data source can be used for the text
                    // lookup below.
                    tableDataSource = ((DataBoundField)comb).DataSource;
                    if (tableDataSource is DbTableDataSourceDefinition)
                    {
                        dataSource = tableDataSource as DbTableDataSourceDefinition;
                        dataSourceTableName = dataSource.TableName;
                    }
                }

                if (comb == null) // not a dropdownlist
                {
                    tr.Cells.Add(BuildTableCellWithTextBoxAndButton("txtDefault", value, "110px", false, "setDefault", "SetDefault_onclick()"));
                }
                else // dropdown list
                {
                    var labelValue = string.Empty;
                    var fieldName = comb.DbFieldName;
                    // A null or empty default leaves labelValue empty, so the text box shows
                    // nothing.
                    if (comb.DefaultValue != null && comb.DefaultValue.ToString() != string.Empty)
                    {
                        try
                        {
                            // a non-constant expression has no display value
                            var expression = comb.DefaultValue.Parse<object>(FormDesigner.GetExpressionParameters());
                            // The default is parsed with the designer's expression parameters, and
                            // only a constant body goes on to the data source lookup.
                            if (expression.Body.NodeType != System.Linq.Expressions.ExpressionType.Constant)
                            {
                                labelValue = value;
                            }
                            else
                            {
                                if (dataSource == null)
                                    if (tableDataSource is DbTableDataSourceDefinition)
                                        dataSource = tableDataSource as DbTableDataSourceDefinition;

                                if (dataSource != null)
                                {
                                    // Queries the executor with the single filter fldId set to the
                                    // raw default text. The DataTextField column of the first row
                                    // becomes the display text, and the raw value is used if that
                                    // column is empty. If no row comes back, labelValue stays
                                    // empty.
                                    var executor = (IDbTableDataSourceExecutor)dataSource.GetExecutor();

                                    var filters = new Dictionary<string, object>();
                                    filters.Add("fldId", value);

                                    // The using block disposes the reader even when Read or the
                                    // column access throws.
                                    using (var resultSet = (System.Data.IDataReader)executor.Execute(filters))
                                    {
                                        if (resultSet.Read())
                                        {
                                            var text = resultSet[comb.DataTextField].ToString();
                                            labelValue = text != string.Empty ? text : value;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A parse failure or a failed query falls back to showing the raw
                            // default text.
                            labelValue = value;
                        }
                    }
                    // readOnly is true and the ID is txtDefault, so BuildTextBox also disables
                    // this box. A list default can then change only through SetDefault_onclick().
                    tr.Cells.Add(BuildTableCellWithTextBoxAndButton("txtDefault", labelValue, "110px", true, "setDefault", "SetDefault_onclick()"));
                }
            }

            return tr;
        }

        /// <summary>
        /// Shows the command text of a database data source, the method signature of a method data
        /// source, and nothing for other sources. The box is read-only; editing goes through
        /// SetRowSrc_onclick. For example, an SPComboField with useWS 0 gets the script return
        /// SetRowSrc_onclick(0,'True'), because bool.ToString yields True or False.
        /// </summary>
        private TableRow BuildRow5(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Row Source"));

            var onClick = "return SetRowSrc_onclick(" + useWS + ",'" + (iField is SPComboField).ToString() + "')";
            var rowSrc = string.Empty;

            if (iField is ListField)
            {
                var dataSource = (iField as ListField).DataSource;
                if (dataSource is IDbDataSourceDefinition)
                {
                    rowSrc = (dataSource as IDbDataSourceDefinition).CommandText;
                }
                else if (dataSource is MethodDataSourceDefinition)
                {
                    rowSrc = (dataSource as MethodDataSourceDefinition).Method.Signature;
                }
            }

            tr.Cells.Add(BuildTableCellWithTextBoxAndButton("rowSrc", rowSrc, "110px", true, "setRowSrc", onClick));

            return tr;
        }

        /// <summary>
        /// The Edit Rows button passes the entity name and table id parsed from the command text,
        /// plus DataValueField, to RowSrc_onclick. The data source is read as
        /// IDbDataSourceDefinition; BuildPropertiesTable calls this only for list fields other than
        /// SPComboField and DynamicMethodComboField.
        /// </summary>
        private TableRow BuildRow6(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Edit Rows"));

            var commandText = string.Empty;
            var comb = (iField as ListField);
            var onClick = string.Empty;
            if (comb != null)
            {
                commandText = ((iField as ListField).DataSource as IDbDataSourceDefinition).CommandText;
                var query = EntityQueryUtil.GetEntityQuery(commandText);
                var entityName = string.Empty;
                var tableId = Guid.Empty;
                // When the command text yields no entity query, the script receives an empty name
                // and Guid.Empty.
                if (query != null)
                {
                    entityName = query.Name.ToString();
                    tableId = EntityQueryUtil.GetTableId(query);
                }
                // For example, entity Orders with value field Id produces return
                // RowSrc_onclick("Orders", "<table guid>","Id").
                onClick = string.Format(@"return RowSrc_onclick(""{0}"", ""{1}"",""{2}"")", entityName, tableId, comb.DataValueField);
            }

            // When the field is not a list, onClick stays empty and BuildButton renders the button
            // disabled.
            tr.Cells.Add(BuildTableCellWithButton("editRow", onClick));

            return tr;
        }

        /// <summary>
        /// Checked when the field is an AdvancedComboField. Clicking runs ChkAdvanced() on the
        /// client. The post back reaches checkBox_CheckedChanged, which has no case for
        /// checkAdvanced, so it only validates, submits and redraws.
        /// </summary>
        private TableRow BuildRow7(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Advanced"));
            tr.Cells.Add(BuildTableCellWithCheckBox("checkAdvanced", iField is AdvancedComboField, true, "return ChkAdvanced();"));

            return tr;
        }

        /// <summary>
        /// Builds the pFiltered check box from IsFiltered, next to a button that calls OpenFilter.
        /// The button passes the form id, field id, JavaScript-encoded command text, field name,
        /// filtering and related field names and the field's CLR type name, each inside single
        /// quotes. Null names render as empty strings, because string concatenation treats null as
        /// empty.
        /// </summary>
        private TableRow BuildRow8(FormField iField)
        {
            var filteredField = iField as FilteredListField;
            var isFiltered = filteredField != null && filteredField.IsFiltered;
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Filtered combo"));

            var tc = new TableCell();
            tc.Controls.Add(BuildCheckBox("pFiltered", isFiltered, false, string.Empty));

            var sb = new StringBuilder();
            string dataSource = null;
            string filteringFieldName = null;
            string filteringRelatedFieldName = null;
            string relatedField = null;

            if (filteredField != null)
            {
                // The data source of a FilteredListField is cast directly, so a data source of any
                // other type throws InvalidCastException here.
                var dbSource = (DbTableDataSourceDefinition)filteredField.DataSource;
                // Only the first relation of the data source is used.
                var relation = dbSource.Relations.FirstOrDefault();

                // JavaScriptStringEncode escapes quotes and backslashes, so the command text fits
                // inside the single-quoted argument.
                dataSource = System.Web.HttpUtility.JavaScriptStringEncode(dbSource.CommandText);

                // The filtering names are filled only when the field is filtered and has a
                // filtering field.
                if (isFiltered && (filteredField.FilteringField != null))
                {
                    filteringFieldName = filteredField.FilteringField.Field.Name;
                    if (relation != null)
                    {
                        filteringRelatedFieldName = relation.DestinationFieldName;
                        relatedField = relation.SourceFieldName;
                    }
                }
            }
            sb.Append("OpenFilter('" + FormDesigner.FormId + "','" + iField.Id + "','" + dataSource + "','" + iField.Name + "','" + filteringFieldName + "','" + relatedField + "','" + filteringFieldName + "','" + iField.GetType() + "')");
            tc.Controls.Add(BuildButton("filtersrc", sb.ToString()));

            tr.Cells.Add(tc);

            return tr;
        }

        /// <summary>
        /// Non-input fields show unchecked, and labels get the box disabled. On the client,
        /// ConfirmUpdatable(this) runs on click before the post back.
        /// </summary>
        private TableRow BuildRow9(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Updatable"));
            var isUpdatable = false;
            StringBuilder sb = new StringBuilder();

            if (iField is InputField)
                isUpdatable = (iField as InputField).IsUpdatable;

            sb.Append("ConfirmUpdatable(this)");

            tr.Cells.Add(BuildTableCellWithCheckBox("checkUpdate", isUpdatable, iField is LabelField, sb.ToString()));

            return tr;
        }

        /// <summary>
        /// BuildPropertiesTable calls this only for input fields, so the cast below never yields
        /// null here.
        /// </summary>
        private TableRow BuildRow10(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Required"));
            // Disabled for check box fields and whenever editStyle is set.
            tr.Cells.Add(BuildTableCellWithCheckBox("checkReq", (iField as InputField).IsRequired, editStyle || editStyleCheckBox, string.Empty));

            return tr;
        }

        /// <summary>
        /// This row and the next four show Style values through ToString. They post back to
        /// txt_TextChanged under the IDs width, height, left, top and zIndex.
        /// </summary>
        private TableRow BuildRow11(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Width"));
            tr.Cells.Add(BuildTableCellWithTextBox("width", iField.Style.Width.ToString(), "130px", false));

            return tr;
        }

        private TableRow BuildRow12(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Height"));
            tr.Cells.Add(BuildTableCellWithTextBox("height", iField.Style.Height.ToString(), "130px", false));

            return tr;
        }

        private TableRow BuildRow13(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Left"));
            tr.Cells.Add(BuildTableCellWithTextBox("left", iField.Style.Left.ToString(), "130px", false));

            return tr;
        }

        private TableRow BuildRow14(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Top"));
            tr.Cells.Add(BuildTableCellWithTextBox("top", iField.Style.Top.ToString(), "130px", false));

            return tr;
        }

        private TableRow BuildRow15(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Z-Index"));
            tr.Cells.Add(BuildTableCellWithTextBox("zIndex", iField.Style.ZIndex.ToString(), "130px", false));

            return tr;
        }

        /// <summary>
        /// Shows TabOrder. txt_TextChanged rejects a number that another field already uses.
        /// </summary>
        private TableRow BuildRow16(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Order"));
            tr.Cells.Add(BuildTableCellWithTextBox("order", iField.TabOrder.ToString(), "130px", false));

            return tr;
        }

        /// <summary>
        /// Shows IsOverwritable for input fields and unchecked for others. editStyle disables the
        /// box.
        /// </summary>
        private TableRow BuildRow17(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Overwrite"));
            var overwrite = false;

            if (iField is InputField)
                overwrite = (iField as InputField).IsOverwritable;

            tr.Cells.Add(BuildTableCellWithCheckBox("checkOver", overwrite, editStyle, string.Empty));

            return tr;
        }

        private TableRow BuildRow18(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Hidden"));
            // Hidden is the inverse of IsVisible, and checkBox_CheckedChanged inverts it back when
            // saving.
            var hidden = !(iField).IsVisible;

            tr.Cells.Add(BuildTableCellWithCheckBox("checkHidd", hidden, false, string.Empty));

            return tr;
        }

        private TableRow BuildRow19(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Disabled"));
            var isDisabled = false;
            isDisabled = iField.IsDisabled;

            tr.Cells.Add(BuildTableCellWithCheckBox("checkDis", isDisabled, editStyle, string.Empty));

            return tr;
        }

        /// <summary>
        /// Joins the RegularExpression of every regular expression rule, so the rules ^a and b$
        /// display as ^ab$. Saving replaces all rules with one rule, see txt_TextChanged. The box
        /// is read-only and disabled; editing goes through OpenInputVal(), and that button is
        /// disabled for check box fields because their script is empty.
        /// </summary>
        private TableRow BuildRow20(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Validation"));
            var validation = string.Empty;
            if (iField is InputField)
            {
                foreach (FormFieldValidationRule item in (iField as InputField).ValidationRules)
                {
                    if (item is RegularExpressionValidationRule)
                    {
                        validation += (item as RegularExpressionValidationRule).RegularExpression;
                    }

                }
            }

            string onClick = iField is CheckBoxField ? string.Empty : "return OpenInputVal()";
            tr.Cells.Add(BuildTableCellWithTextBoxAndButton("validate", validation, "110px", true, "btnValInput", onClick));

            return tr;
        }

        /// <summary>
        /// Shows IsDuplicatable for input fields and unchecked for others. The box is never
        /// disabled.
        /// </summary>
        private TableRow BuildRow21(FormField iField)
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Duplicatable"));
            bool isDuplicatable = false;
            if (iField is InputField)
            {
                isDuplicatable = (iField as InputField).IsDuplicatable;
            }
            tr.Cells.Add(BuildTableCellWithCheckBox("chkDuplicatable", isDuplicatable, false, string.Empty));

            return tr;
        }

        /// <summary>
        /// Label cell with 3px left padding. Every caller passes a constant caption.
        /// </summary>
        private TableCell BuildTableCell(string text)
        {
            var tc = new TableCell();

            tc.Style.Add("Padding-left", "3px");
            tc.Text = text;

            return tc;
        }

        private TableCell BuildTableCellWithTextBox(string txtId, string text, string width, bool readOnly)
        {
            var tc = new TableCell();

            tc.Controls.Add(BuildTextBox(txtId, text, width, readOnly));

            return tc;
        }

        /// <summary>
        /// Every text box posts back on change. Read-only boxes get no TextChanged handler, and the
        /// IDs default, txtDefault and validate are also disabled; browsers do not submit disabled
        /// inputs with the form. Editable boxes get client key and focus handlers, and their
        /// TextChanged goes to txt_TextChanged, which dispatches on the ID.
        /// </summary>
        private TextBox BuildTextBox(string txtId, string text, string width, bool readOnly)
        {
            var txtBox = new TextBox();

            txtBox.AutoPostBack = true;
            txtBox.EnableViewState = true;

            txtBox.ID = txtId;

            txtBox.CssClass = "universalClass";
            txtBox.Style.Add("font-size", "11px");
            txtBox.Style.Add("width", width);
            txtBox.Text = text;
            if (readOnly)
            {
                if (txtId == "default" || txtId == "txtDefault" || txtId == "validate")
                {
                    txtBox.Enabled = false;
                }

                txtBox.ReadOnly = true;
            }
            else
            {
                txtBox.Attributes["onkeydown"] = "txt_onkeydown()";
                txtBox.Attributes["onpropertychange"] = "txt_onpropertychange()";
                txtBox.Attributes["onkeyup"] = "return LockEdit()";
                // On focus, the client stores the current value in both prevTextValue and
                // oldDataField.
                txtBox.Attributes["onfocus"] = "prevTextValue = oldDataField = this.value;";
                txtBox.Attributes["onblur"] = "return txt_onblur()";

                txtBox.TextChanged += new EventHandler(this.txt_TextChanged);
            }

            return txtBox;
        }

        /// <summary>
        /// Lays out, in order, the text box, the column list (only when the ID is fieldName), a
        /// non-breaking space and the "..." button.
        /// </summary>
        private TableCell BuildTableCellWithTextBoxAndButton(string txtId, string text, string width, bool readOnly, string btnId, string funoOclick)
        {
            var tc = new TableCell();

            tc.Controls.Add(BuildTextBox(txtId, text, width, readOnly));
            if (txtId == "fieldName")
            {
                tc.Controls.Add(BuildListBox());
            }
            tc.Controls.Add(new LiteralControl("&nbsp;"));
            tc.Controls.Add(BuildButton(btnId, funoOclick));

            return tc;
        }

        private TableCell BuildTableCellWithCombo(string comboId, InputField inputField, string width, bool readOnly)
        {
            var tc = new TableCell();

            var listField = inputField as ListField;
            if (listField != null)
            {
                tc.Controls.Add(BuildDropDownList(comboId, listField.DbSecondaryFieldType, width, readOnly));
            }
            else
            {
                tc.Controls.Add(BuildDropDownList(comboId, inputField.DbFieldType, width, readOnly));
            }

            return tc;
        }

        /// <summary>
        /// Offers only eleven DbType names, matched case-insensitively: String, Guid, Decimal,
        /// Double, Single, Int16, Int32, Int64, Boolean, DateTime and Byte, in Enum.GetNames order.
        /// Setting SelectedValue to a name missing from the list, such as AnsiString, throws
        /// ArgumentOutOfRangeException. The field's current type must therefore be one of these.
        /// </summary>
        private DropDownList BuildDropDownList(string comboId, System.Data.DbType dataFieldType, string width, bool readOnly)
        {
            var proType = new DropDownList();
            proType.ID = comboId;
            proType.AutoPostBack = true;
            proType.EnableViewState = true;

            proType.CssClass = "universalClass";
            proType.Style.Add("font-size", "11px");
            proType.Style.Add("width", width);

            proType.SelectedIndexChanged += new EventHandler(dataFieldTypes_SelectedIndexChanged);

            proType.Enabled = !readOnly;

            foreach (var item in Enum.GetNames(typeof(System.Data.DbType)))
            {
                switch (item.ToLower())
                {
                    case "string":
                    case "guid":
                    case "decimal":
                    case "double":
                    case "single":
                    case "int16":
                    case "int32":
                    case "int64":
                    case "boolean":
                    case "datetime":
                    case "byte":
                        proType.Items.Add(item);
                        break;
                }
            }

            proType.SelectedValue = dataFieldType.ToString();

            return proType;
        }

        /// <summary>
        /// Parses the selected name back into a DbType, ignoring case. List fields store it as
        /// DbSecondaryFieldType and other input fields as DbFieldType. Decimal sets the matching
        /// size to 18 and String sets it to 255; any other type leaves the size unchanged. Errors
        /// are shown through IUIService.
        /// </summary>
        protected void dataFieldTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                using (IFormFieldEditContext ctx = FormDesigner.RequestFieldEditContext())
                {
                    var field = ctx.Field as InputField;
                    var listField = ctx.Field as ListField;
                    var proType = (DropDownList)sender;
                    var selValue = (System.Data.DbType)Enum.Parse(typeof(System.Data.DbType), proType.SelectedValue, true);

                    if (listField != null)
                    {
                        listField.DbSecondaryFieldType = selValue;

                        switch (selValue)
                        {
                            case System.Data.DbType.Decimal:
                                listField.DbSecondaryFieldSize = 18;
                                break;
                            case System.Data.DbType.String:
                                listField.DbSecondaryFieldSize = 255;
                                break;
                        }
                    }
                    else
                    {
                        field.DbFieldType = selValue;

                        switch (selValue)
                        {
                            case System.Data.DbType.Decimal:
                                field.DbFieldSize = 18;
                                break;
                            case System.Data.DbType.String:
                                field.DbFieldSize = 255;
                                break;
                        }
                    }

                    // The redraw script is registered before Validate and SubmitChanges. If either
                    // throws, the error is shown, but the registered Update script still runs on
                    // the client.
                    UpdateAndRefreshForm(field, field.Name);

                    ctx.Validate();
                    ctx.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                GetService<Design.IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// A hidden list of the designer's data source column names, with the ID dataFields. A null
        /// column list leaves it empty. On the client, a change or double-click runs
        /// DataFields_onchange(); on the server, SelectedIndexChanged goes to
        /// dataFields_SelectedIndexChanged.
        /// </summary>
        private ListBox BuildListBox()
        {
            var lstb = new ListBox();

            lstb.Style.Add("display", "none");
            lstb.ID = "dataFields";
            lstb.AutoPostBack = true;
            lstb.EnableViewState = true;

            lstb.Style.Add("height", "40px");
            lstb.CssClass = "universalClass";
            lstb.Style.Add("font-size", "11px");
            lstb.Style.Add("Width", "85%");

            lstb.Attributes.Add("onchange", "DataFields_onchange();");
            lstb.Attributes.Add("ondblclick", "DataFields_onchange();");

            lstb.SelectedIndexChanged += new EventHandler(this.dataFields_SelectedIndexChanged);

            string[] fields = FormDesigner.GetDataSourceColumnsList();
            if (fields != null)
            {
                foreach (string item in fields)
                {
                    lstb.Items.Add(item);
                }
            }

            return lstb;
        }

        private TableCell BuildTableCellWithCheckBox(string checkBoxid, bool check, bool disabled, string funoOclick)
        {
            var tc = new TableCell();

            tc.Controls.Add(BuildCheckBox(checkBoxid, check, disabled, funoOclick));


            return tc;
        }

        /// <summary>
        /// Every check box posts back on change to checkBox_CheckedChanged, which dispatches on the
        /// ID. Key-up and mouse-up run LockEdit(). An onclick script is added only when one is
        /// given.
        /// </summary>
        private CheckBox BuildCheckBox(string checkBoxid, bool check, bool disabled, string funoOclick)
        {
            var chkBx = new CheckBox();

            chkBx.ID = checkBoxid;
            chkBx.Checked = check;
            chkBx.AutoPostBack = true;
            chkBx.EnableViewState = true;

            chkBx.Enabled = !disabled;

            chkBx.Attributes.Add("onkeyup", "return LockEdit()");
            chkBx.Attributes.Add("onmouseup", "return LockEdit()");

            chkBx.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);

            if (!string.IsNullOrEmpty(funoOclick))
            {
                chkBx.Attributes.Add("onclick", funoOclick);
            }

            return chkBx;
        }

        private TableCell BuildTableCellWithButton(string btnId, string funoOclick)
        {
            var tc = new TableCell();

            tc.Controls.Add(BuildButton(btnId, funoOclick));

            return tc;
        }

        /// <summary>
        /// An HTML input button labelled "...", which runs only client script and never posts back.
        /// Passing string.Empty renders it disabled.
        /// </summary>
        private HtmlInputButton BuildButton(string btnId, string funoOclick)
        {
            var btn = new HtmlInputButton();

            btn.Attributes.Add("class", "btnWiz");
            btn.Value = "...";

            btn.ID = btnId;
            if (funoOclick != string.Empty)
            {
                btn.Attributes.Add("onclick", funoOclick);
            }
            else
            {
                btn.Disabled = true;
            }

            return btn;
        }

        /// <summary>
        /// Entered when the designer has no selected field.
        /// </summary>
        private void FormPropertiesCase()
        {
            titleBold.InnerText = "Form Properties";

            BuildPropertiesTable("form");
        }

        /// <summary>
        /// Edits Title. The form branch of txt_TextChanged reads all of the form's inputs at once,
        /// whichever box changed.
        /// </summary>
        private TableRow BuildRow_1()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Form Name"));
            tr.Cells[0].Style.Add("width", "40%");
            tr.Cells.Add(BuildTableCellWithTextBox("formTitle", FormDesigner.Form.Title, "130px", false));

            return tr;
        }

        private TableRow BuildRow_2()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Description"));
            tr.Cells.Add(BuildTableCellWithTextBox("formDesc", FormDesigner.Form.Description, "130px", false));

            return tr;
        }

        private TableRow BuildRow_3()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Client-Side Code"));
            tr.Cells.Add(BuildTableCellWithButton("events", "return Events_onclick()"));

            return tr;
        }

        private TableRow BuildRow_4()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Background Color"));
            // The palette button runs Palete_onclick() next to the colour text box.
            tr.Cells.Add(BuildTableCellWithTextBoxAndButton("bgColor", FormDesigner.Form.Style.BackgroundColor, "110px", false, "palete", "return Palete_onclick()"));

            return tr;
        }

        /// <summary>
        /// Item values are 1 for single and 2 for multiple records. On the client, onchange runs
        /// TypeChange with the activity id and the form id; the activity id is Guid.Empty unless
        /// the designer's activity is a FormActivity. The server side goes to
        /// ddlType_SelectedIndexChanged.
        /// </summary>
        private TableRow BuildRow_5()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Form Type"));

            var tc = new TableCell();
            tc.Style.Add("border-bottom", "1px solid");
            tc.Style.Add("border-right:1px", "solid");
            var proType = new DropDownList();

            var lstItem = new ListItem("Single Record", "1");
            proType.Items.Add(lstItem);

            proType.ID = "formType";
            proType.AutoPostBack = true;
            proType.EnableViewState = true;

            lstItem = new ListItem("Multiple Records", "2");
            proType.Items.Add(lstItem);
            proType.SelectedValue = (FormDesigner.Form.IsMultiple) ? "2" : "1";
            proType.Style.Add("width", "130px");
            proType.Style.Add("font-size", "11px");
            proType.CssClass = "universalClass";

            Guid processGuid = Guid.Empty;
            if (FormDesigner is Design.UI.Forms.WorkflowFormDesigner)
            {
                var designer = (Design.UI.Forms.WorkflowFormDesigner)FormDesigner;
                if (designer.Activity != null && designer.Activity is Activities.FormActivity)
                {
                    processGuid = ((Activities.FormActivity)designer.Activity).Id;
                }
            }

            proType.Attributes.Add("onchange", "TypeChange('" + processGuid + "','" + FormDesigner.FormId + "');");
            proType.SelectedIndexChanged += new EventHandler(this.ddlType_SelectedIndexChanged);


            tc.Controls.Add(proType);
            tr.Cells.Add(tc);
            return tr;
        }

        /// <summary>
        /// A blank first item, then every field sorted by name, each with the value T plus its
        /// name; a field Amount gets the value TAmount. This list does not post back; only
        /// ControlList_onchange() runs on the client.
        /// </summary>
        private TableRow BuildRow_6()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("Control List"));

            var tc = new TableCell();

            var ctlList = new DropDownList();

            ctlList.ID = "controlList";
            var lstItem = new ListItem(string.Empty, "T-0000");
            ctlList.Items.Add(lstItem);
            foreach (var item in FormDesigner.Form.Fields.OrderBy(f => f.Name))
            {
                lstItem = new ListItem(item.Name, "T" + item.Name);
                ctlList.Items.Add(lstItem);
            }

            ctlList.Style.Add("Width", "130px");
            ctlList.Style.Add("font-size", "11px");
            ctlList.CssClass = "universalClass";
            ctlList.Attributes.Add("onchange", "ControlList_onchange()");

            tc.Controls.Add(ctlList);

            tr.Cells.Add(tc);

            return tr;
        }

        private TableRow BuildRow_7()
        {
            var tr = new TableRow();

            tr.Cells.Add(BuildTableCell("XSLT Path"));
            tr.Cells.Add(BuildTableCellWithTextBox("formXSLT", FormDesigner.Form.Style.Xslt, "130px", false));

            return tr;
        }

        /// <summary>
        /// Single-record forms show a page size of 1 with the row hidden. Multiple-record forms
        /// cast Settings to MultipleFormSettings to read PageSize.
        /// </summary>
        private TableRow BuildRow_8()
        {
            var tr = new TableRow() { ID = "trPageSize" };
            var pageSize = !FormDesigner.Form.IsMultiple ? 1 : ((MultipleFormSettings)FormDesigner.Form.Settings).PageSize;

            tr.Style["display"] = FormDesigner.Form.IsMultiple ? "block" : "none";

            tr.Cells.Add(BuildTableCell("Page Size"));
            tr.Cells.Add(BuildTableCellWithTextBox("formPageSize", pageSize.ToString(), "130px", false));

            return tr;
        }

        /// <summary>
        /// A field's check box was changed: the field's flag of that name (updatable, required, overwritable, hidden,
        /// disabled, duplicatable, filtered) takes its value, and the form is updated as a text box change updates it.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            var chkBox = (CheckBox)sender;

            // The form panel has no check boxes, so a check box change with no selected field does
            // nothing.
            if (FormDesigner.Field == null)
            {
                return;
            }

            try
            {
                using (var context = FormDesigner.RequestFieldEditContext())
                {
                    var field = context.Field;
                    var inputField = field as InputField;
                    var oldFieldName = field.Name;

                    // An ID with no case here, such as checkAdvanced, changes nothing, but the
                    // context is still validated and submitted and the field redrawn.
                    switch (chkBox.ID)
                    {
                        case "checkUpdate":
                            // The flags that belong to InputField are silently ignored for other
                            // field types.
                            if (inputField != null)
                                inputField.IsUpdatable = chkBox.Checked;
                            break;

                        case "checkReq":
                            if (inputField != null)
                                inputField.IsRequired = chkBox.Checked;
                            break;

                        case "checkOver":
                            if (inputField != null)
                                inputField.IsOverwritable = chkBox.Checked;
                            break;

                        case "chkDuplicatable":
                            if (inputField != null)
                                inputField.IsDuplicatable = chkBox.Checked;
                            break;

                        case "checkHidd":
                            field.IsVisible = !chkBox.Checked;
                            break;

                        case "checkDis":
                            field.IsDisabled = chkBox.Checked;
                            break;

                        case "pFiltered":
                            var filteredField = field as FilteredListField;
                            if (filteredField != null)
                                filteredField.IsFiltered = chkBox.Checked;
                            break;
                    }

                    context.Validate();
                    context.SubmitChanges();
                    // The redraw passes the name captured before the edit, so the client can find
                    // the field's old element.
                    UpdateAndRefreshForm(field, oldFieldName);
                }
            }
            catch (Exception ex)
            {
                GetService<Design.IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Reads posted values from Request.Form by the text box ID, not from TextBox.Text. With a
        /// selected field, one case per ID edits the field, then the handler validates, submits and
        /// redraws it under its old name. Without a field, the handler copies every form input at
        /// once and tells the client to update the form.
        /// </summary>
        private void txt_TextChanged(object sender, EventArgs e)
        {
            var txttBox = (TextBox)sender;

            if (FormDesigner.Field != null)
            {
                try
                {
                    using (var context = FormDesigner.RequestFieldEditContext())
                    {
                        var field = context.Field;
                        var inputField = field as InputField;
                        var buttonField = field as ButtonField;
                        var oldFieldName = field.Name;
                        var id = txttBox.ID;

                        switch (id)
                        {
                            case "width":
                                // A posted empty string keeps the current width; any other text
                                // goes through int.Parse, so 120 sets 120. Non-numeric text throws
                                // FormatException, which the catch below shows as an error.
                                // Height, top and left follow the same rule.
                                field.Style.Width = Request.Form["width"] == string.Empty && Request.Form["width"] != null ? field.Style.Width : int.Parse(Request.Form["width"]);
                                break;

                            case "height":
                                field.Style.Height = Request.Form["height"] == string.Empty && Request.Form["height"] != null ? field.Style.Height : int.Parse(Request.Form["height"]);
                                break;

                            case "fieldName":
                                if (inputField != null)
                                    inputField.DbFieldName = Request.Form["fieldName"];
                                break;

                            case "top":
                                field.Style.Top = Request.Form["top"] == string.Empty && Request.Form["top"] != null ? field.Style.Top : int.Parse(Request.Form["top"]);
                                break;

                            case "left":
                                field.Style.Left = Request.Form["left"] == string.Empty && Request.Form["left"] != null ? field.Style.Left : int.Parse(Request.Form["left"]);
                                break;

                            case "clientName":
                                // A name changes only when one was posted and it differs from the
                                // current name. If another field, compared by Id, already has that
                                // name, the client shows the Exists message with the old name and
                                // the field keeps it.
                                if (Request.Form["clientName"] != null && field.Name != Request.Form["clientName"])
                                {
                                    if (FormDesigner.Form.Fields.FirstOrDefault(f => f.Name == Request.Form["clientName"] && f.Id != field.Id) != null)
                                    {
                                        Page.ClientScript.RegisterStartupScript(typeof(Page), "alert", "<script type=\"text/javascript\">\n<!--\n\tExists(\"" + "Field Name must be unique" + "\",\"clientName\",\"" + System.Web.HttpUtility.JavaScriptStringEncode(field.Name) + "\");\n//-->\n</script>\n");
                                    }
                                    else
                                    {
                                        // The accepted name is HTML-encoded before storing, so A&B
                                        // is stored as A&amp;B. Labels copy the name into Tooltip.
                                        field.Name = Server.HtmlEncode(Request.Form["clientName"]);

                                        if (field is LabelField)
                                            field.Tooltip = field.Name;
                                    }
                                }
                                break;

                            case "validate":
                                // Any posted value replaces all existing validation rules with one
                                // regular expression rule.
                                if (Request.Form["validate"] != null)
                                {
                                    var fvr1 = new RegularExpressionValidationRule();
                                    fvr1.RegularExpression = Request.Form["validate"];
                                    inputField.ValidationRules.Clear();
                                    inputField.ValidationRules.Add(fvr1);
                                }
                                break;

                            case "zIndex":

                                int fieldzIndex;
                                // Only an integer that differs from the current value is stored;
                                // invalid text is ignored without a message.
                                if (Request.Form["zIndex"] != null && int.TryParse(Request.Form["zIndex"], out fieldzIndex) && field.Style.ZIndex != fieldzIndex)
                                    field.Style.ZIndex = fieldzIndex;
                                break;

                            case "order":

                                if (Request.Form["order"] != null)
                                {
                                    int order;
                                    if (int.TryParse(Request.Form["order"], out order) && field.TabOrder != order)
                                    {
                                        // Tab order must be unique among the other fields. A
                                        // duplicate is rejected with the Exists message, and
                                        // invalid text is ignored.
                                        var exists = FormDesigner.Form.Fields.FirstOrDefault(currentField => currentField.TabOrder == order && currentField.Id != field.Id) != null;
                                        if (exists)
                                            Page.ClientScript.RegisterStartupScript(typeof(Page), "alert", "<script type=\"text/javascript\">\n<!--\n\tExists(\"" + "Field sequence number must be unique" + "\",\"zIndex\",\"" + order + "\");\n//-->\n</script>\n");
                                        else
                                            field.TabOrder = order;
                                    }
                                }
                                break;

                            case "txtDefault":
                            case "default":
                                // A non-empty posted value is stored as a string DefaultValue on
                                // input fields. An empty value clears the default, except for
                                // labels and list fields.
                                if (Request.Form[txttBox.ID] != string.Empty)
                                {
                                    if (inputField != null)
                                        inputField.DefaultValue = Request.Form[txttBox.ID];
                                }
                                else
                                {
                                    if (!((field is LabelField) || (field is ListField)))
                                        inputField.DefaultValue = null;
                                }
                                break;

                            case "alias":
                                var textalias = Request.Form["alias"];
                                if (textalias != null)
                                {
                                    // Buttons take the caption as both Text and Tooltip, with no
                                    // uniqueness check. Other fields need a Tooltip that no other
                                    // field has; otherwise the Exists message restores the old
                                    // caption.
                                    if (buttonField != null)
                                    {
                                        buttonField.Text = textalias;
                                        field.Tooltip = textalias;
                                    }
                                    else if (field.Tooltip != textalias)
                                    {
                                        var exists = FormDesigner.Form.Fields.FirstOrDefault(currentField => currentField.Tooltip == textalias && currentField.Id != field.Id) != null;
                                        if (exists)
                                            Page.ClientScript.RegisterStartupScript(typeof(Page), "alert", "<script type=\"text/javascript\">\n<!--\n\tExists(\"" + "Field caption must be unique" + "\",\"alias\",\"" + System.Web.HttpUtility.JavaScriptStringEncode(field.Tooltip) + "\");\n//-->\n</script>\n");
                                        else
                                            field.Tooltip = textalias;
                                    }
                                }
                                break;
                        }

                        context.Validate();
                        context.SubmitChanges();
                        UpdateAndRefreshForm(field, oldFieldName);
                    }
                }
                catch (Exception ex)
                {
                    GetService<Design.IUIService>().ShowError(ex.Message);
                }
            }
            else // Form case
            {
                try
                {
                    // The posted formType is compared with 2, the value of the Multiple Records
                    // item. The page size is parsed only for multiple-record forms, and
                    // non-numeric text there throws FormatException.
                    using (var context = FormDesigner.RequestEditContext())
                    {
                        var form = context.Form;
                        form.Title = Request.Form["formTitle"];
                        form.Description = Request.Form["formDesc"];
                        form.Style.BackgroundColor = Request.Form["bgColor"];
                        var isRepeated = Util.NVL(Request.Form["formType"], 1);
                        form.IsMultiple = isRepeated == 2;
                        if (form.IsMultiple)
                            ((MultipleFormSettings)form.Settings).PageSize = int.Parse(Request.Form["formPageSize"]);

                        // UpdateXSLT submits the posted XSLT path through its own edit context
                        // before this context writes the same value.
                        UpdateXSLT();
                        form.Style.Xslt = Request.Form["formXSLT"];

                        context.Validate();
                        context.SubmitChanges();
                    }
                }
                catch (CheckoutException ex)
                {
                    GetService<Design.IUIService>().ShowError(ex.Message);
                }

                var procId = Guid.Empty;
                if (FormDesigner is Design.UI.Forms.WorkflowFormDesigner)
                {
                    var designer = (Design.UI.Forms.WorkflowFormDesigner)FormDesigner;
                    if (designer.Activity != null && designer.Activity is Activities.FormActivity)
                    {
                        procId = ((Activities.FormActivity)designer.Activity).Id;
                    }
                }
                // Registered even after a checkout failure. UpdateForm receives the encoded posted
                // formType, the activity id or Guid.Empty, and the form id.
                var formScript = "\n<script type=\"text/javascript\">\n<!--\n\tUpdateForm('" + System.Web.HttpUtility.JavaScriptStringEncode(Request.Form["formType"]) + "','" + procId + "','" + FormDesigner.FormId + "');\n//-->\n</script>\n";
                Page.ClientScript.RegisterStartupScript(typeof(Page), "updateForm", formScript);
            }
        }

        /// <summary>
        /// Opens a separate edit context, stores the posted formXSLT value as the form's XSLT path,
        /// validates and submits. A checkout failure is shown as an error and the path stays
        /// unsaved.
        /// </summary>
        private void UpdateXSLT()
        {
            var oldXslt = FormDesigner.Form.Style.Xslt;
            var newXslt = Request.Form["formXSLT"];

            try
            {
                using (var ctx = FormDesigner.RequestEditContext())
                {
                    ctx.Form.Style.Xslt = newXslt;
                    ctx.Validate();
                    ctx.SubmitChanges();
                }
            }
            catch (CheckoutException ex)
            {
                GetService<Design.IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Renders the field's design-mode HTML through DisplayFieldDesignMode and registers
        /// Update(oldName, newName, html) for the client. The script is registered under the key
        /// "update", so only the first call in a request is emitted.
        /// </summary>
        private void UpdateAndRefreshForm(FormField field, string oldName)
        {
            var empID = (int)Util.NVL(Session["EmpID"], 0);
            var isRtlOrientation = !this.FormDesigner.UICulture.TextInfo.IsRightToLeft;
            var html = field.DisplayFieldDesignMode(FormDesigner.Form.IsMultiple, isRtlOrientation);

            // Removes CR LF pairs and escapes double quotes so the HTML fits inside a
            // double-quoted JavaScript literal; <b class="x"> becomes <b class=\"x\">.
            html = html.Replace("\r\n", "").Replace("\"", "\\\"");

            var btnScript = "\n<script type=\"text/javascript\">\n<!--\n\tUpdate('" + oldName + "','" + field.Name + "',\"" + html + "\");\n//-->\n</script>\n";
            Page.ClientScript.RegisterStartupScript(typeof(Page), "update", btnScript);
        }

        private void dataFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                using (IFormFieldEditContext ctx = FormDesigner.RequestFieldEditContext())
                {
                    // The column list is built only for input fields, so the direct cast holds for
                    // the fields this panel shows.
                    var field = (InputField)ctx.Field;
                    // Stores the posted fieldName text box value, not the list's selected item. No
                    // redraw script is registered here.
                    field.DbFieldName = Request.Form["fieldName"];

                    ctx.Validate();
                    ctx.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                GetService<Design.IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Sets IsMultiple from the posted formType and swaps the default XSLT when the type
        /// changes, comparing paths case-insensitively. Switching to multiple records turns
        /// addform.XSLT into AddFormContinous.xslt; switching back turns AddFormContinous.xslt into
        /// AddForm.xslt, and any other path is kept. A startup script then updates the XSLT box and
        /// the page size row and value on the client.
        /// </summary>
        private void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Form form = null;
            try
            {
                using (var ctx = FormDesigner.RequestEditContext())
                {
                    form = ctx.Form;
                    var isRepeated = Util.NVL(Request.Form["formType"], 1);
                    form.IsMultiple = isRepeated == 2;
                    if (form.IsMultiple && form.Style.Xslt.Equals("AddForm.xslt", StringComparison.InvariantCultureIgnoreCase))
                        form.Style.Xslt = "AddFormContinous.xslt";
                    if (!form.IsMultiple && form.Style.Xslt.Equals("AddFormContinous.xslt", StringComparison.InvariantCultureIgnoreCase))
                        form.Style.Xslt = "AddForm.xslt";
                    ctx.Validate();
                    ctx.SubmitChanges();
                }
            }
            catch (CheckoutException ex)
            {
                GetService<Design.IUIService>().ShowError(ex.Message);
            }

            // If the edit context could not be obtained, form stays null and no script is emitted.
            // If a later step threw CheckoutException, the script still reflects the form object
            // as changed in memory.
            if (form == null)
                return;

            var pageSize = !form.IsMultiple ? 1 : ((MultipleFormSettings)form.Settings).PageSize;

            var sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("document.getElementById(\"formXSLT\").value = \"{0}\";\n\t", System.Web.HttpUtility.JavaScriptStringEncode(form.Style.Xslt));
            sb.AppendFormat("document.getElementById(\"trPageSize\").style.display = \"{0}\";\n\t", form.IsMultiple ? "block" : "none");
            // The page size is written as a bare JavaScript number, 1 for single-record forms.
            sb.AppendFormat("document.getElementById(\"formPageSize\").value = {0};\n", pageSize);
            sb.Append("//-->\n</script>");
            Page.ClientScript.RegisterStartupScript(typeof(Page), "update xslt", sb.ToString());
        }
    }

}
