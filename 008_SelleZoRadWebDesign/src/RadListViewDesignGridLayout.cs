/*
 * Generates design-time markup for a ListView laid out as an HTML table and turns each piece into
 * an ITemplate. The layout template builds the table: a thead with a header row from AddHeader, an
 * optional tfoot holding the persisted DataPager, and a tbody whose only row is the item
 * placeholder. Item, alternating and selected templates each emit one tr. When hasButtons is set,
 * that row starts with a button cell, and AddHeader adds a matching blank header cell. Edit and
 * insert templates emit a single row whose one cell spans every grid column and holds a nested
 * two-column form table. Every string is parsed with ControlParser.ParseTemplate in the context of
 * the DesignerHost.
 */
namespace SelleZo.Rad.Web.Design
{
    using SelleZo.Rad.Web.UI;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Grid variant of the designer layout. Column counts must agree across the header, item rows,
    /// spanning edit/insert cells and the pager footer, which is why hasButtons appears in each of
    /// them.
    /// </summary>
    internal class RadListViewDesignGridLayout : RadListViewDesignLayout
    {
        public RadListViewDesignGridLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        /// <summary>
        /// Unlike the flow layout, ID and LayoutName return different strings here: "Grid layout"
        /// and "Grid".
        /// </summary>
        public override string ID
        {
            get { return "Grid layout"; } 
        }

        public override string LayoutName
        {
            get { return "Grid"; } 
        }

        /// <summary>
        /// Returns one tr with class "rlvIEdit". Inside its single cell is a form table with one
        /// label/editor row per field and an optional Update/Cancel row. Editors are chosen the
        /// same way as in the flow layout: DynamicControl, read-only key template, Bind-based
        /// CheckBox, or GetTextBox.
        /// </summary>
        protected override ITemplate CreateEditItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            int fieldsCount = 0;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                fieldsCount = fieldSchema.Length;
            }

            StringBuilder templateString = new StringBuilder("<tr class=\"rlvIEdit\">");
            templateString.Append(Environment.NewLine);

            // The span must cover the button column too. For example, 4 fields with buttons gives
            // colspan="5", which matches AddHeader's 4 field cells plus its blank cell. With no
            // fields, the cell has no colspan attribute.
            int addColOffset = hasButtons ? 1 : 0;
            templateString.AppendFormat("<td{0}>", (fieldsCount > 0) ? String.Format(" colspan=\"{0}\"", fieldsCount + addColOffset) : string.Empty);

            templateString.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");

            if (fieldsCount > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    templateString.AppendLine("<tr>");

                    string columnHeaderText = fieldSchemaItem.Name;
                    // AssociatedControlID must match the editor's id suffix ("TextBox" from
                    // GetTextBox, "CheckBox" below). Keys, identity fields and dynamic fields have
                    // no such editor, so their label gets no association.
                    string forClause = " AssociatedControlID=\"{0}TextBox\" ";
                    if (isDynamic || fieldSchemaItem.Identity || fieldSchemaItem.PrimaryKey)
                        forClause = string.Empty;
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                        forClause = " AssociatedControlID=\"{0}CheckBox\" ";

                    if (!string.IsNullOrEmpty(forClause))
                    {
                        forClause = string.Format(forClause, GetFieldDerivedID(columnHeaderText));
                    }

                    templateString.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", columnHeaderText, forClause, GetFieldDerivedID(columnHeaderText));

                    templateString.Append("<td>");
                    if (isDynamic)
                    {
                        // Under Dynamic Data, key and identity fields render ReadOnly and all
                        // other fields render in Edit mode.
                        string mode = (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity) ? "ReadOnly" : "Edit";
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", columnHeaderText, mode));
                    }
                    else if (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity)
                    {
                        // Key and identity fields use KeyEditItemTemplateStringNoLabel with an
                        // Eval expression, so their values are shown but not bound back.
                        templateString.Append(string.Format(CultureInfo.InvariantCulture, KeyEditItemTemplateStringNoLabel, columnHeaderText, CreateEvalExpression(columnHeaderText, string.Empty), GetFieldDerivedID(columnHeaderText)));
                    }
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                    {
                        // Checked is two-way bound. The "CheckBox" ID suffix is what the Boolean
                        // association clause above points to.
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", columnHeaderText, CreateBindExpression(columnHeaderText, string.Empty), GetFieldDerivedID(columnHeaderText)));
                    }
                    else
                    {
                        templateString.Append(GetTextBox(columnHeaderText, fieldSchemaItem.DataType));
                    }
                    templateString.Append("</td>");
                    templateString.Append(Environment.NewLine);
                    templateString.AppendLine("</tr>");
                }
            }

            if (hasButtons)
            {
                templateString.AppendLine("<tr>");

                // colspan="2" refers to the nested form table's label and editor columns, not to
                // the outer grid.
                templateString.AppendLine("<td colspan=\"2\">");
                templateString.Append(GetButtonString("Update", "Update", RadListViewDesignLayout.UpdateButtonClassName, true));
                templateString.Append(GetButtonString("Cancel", "Cancel", RadListViewDesignLayout.CancelButtonClassName, false));
                templateString.Append(Environment.NewLine);
                templateString.AppendLine("</td>");

                templateString.AppendLine("</tr>");
            }

            // The nested table, the spanning cell and the outer row are closed in the reverse
            // order they were opened. The parsed template depends on this nesting being intact.
            templateString.AppendLine("</table>");
            templateString.AppendLine("</td>");

            templateString.Append("</tr>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Same structure as the edit template. Identity fields get no row, and the Insert/Cancel
        /// row, using command "PerformInsert", is always appended.
        /// </summary>
        protected override ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            int fieldsCount = 0;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                fieldsCount = fieldSchema.Length;
            }

            StringBuilder templateString = new StringBuilder("<tr class=\"rlvIEdit\">");
            templateString.Append(Environment.NewLine);

            // The span still counts identity fields even though the form gives them no row,
            // because it must cover every column of the outer grid. For example, 3 fields with
            // buttons gives colspan="4".
            int addColOffset = hasButtons ? 1 : 0;
            templateString.AppendFormat("<td{0}>", (fieldsCount > 0) ? String.Format(" colspan=\"{0}\"", fieldsCount + addColOffset) : string.Empty);

            templateString.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");

            if (fieldsCount > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    // Identity values come from the data source, so this check drops the whole
                    // label/editor row for them.
                    if (!fieldSchemaItem.Identity)
                    {
                        templateString.AppendLine("<tr>");

                        string columnHeaderText = fieldSchemaItem.Name;
                        string forClause = " AssociatedControlID=\"{0}TextBox\" ";
                        if (isDynamic || fieldSchemaItem.Identity || fieldSchemaItem.PrimaryKey)
                            forClause = string.Empty;
                        else if (fieldSchemaItem.DataType == typeof(Boolean))
                            forClause = " AssociatedControlID=\"{0}CheckBox\" ";
                        if (!String.IsNullOrEmpty(forClause))
                        {
                            forClause = string.Format(forClause, GetFieldDerivedID(columnHeaderText));
                        }

                        templateString.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", columnHeaderText, forClause, GetFieldDerivedID(columnHeaderText));

                        templateString.Append("<td>");
                        if (isDynamic)
                        {
                            if (fieldSchemaItem.Identity)
                            {
                                templateString.Append("&nbsp;");
                            }
                            else
                            {
                                // ValidationGroup="Insert" keeps insert-time Dynamic Data
                                // validation separate from other groups.
                                templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"Insert\" ValidationGroup=\"Insert\" runat=\"server\" />", columnHeaderText));
                            }
                        }
                        else if (fieldSchemaItem.Identity)
                        {
                            templateString.Append("&nbsp;");
                        }
                        else if (fieldSchemaItem.PrimaryKey)
                        {
                            // A non-identity primary key is editable on insert, unlike in the edit
                            // template, where it stays read-only.
                            templateString.Append(GetTextBox(columnHeaderText, fieldSchemaItem.DataType));
                        }
                        else if (fieldSchemaItem.DataType == typeof(Boolean))
                        {
                            templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", columnHeaderText, CreateBindExpression(columnHeaderText, string.Empty), GetFieldDerivedID(columnHeaderText)));
                        }
                        else
                        {
                            templateString.Append(GetTextBox(columnHeaderText, fieldSchemaItem.DataType));
                        }
                        templateString.Append("</td>");
                        templateString.Append(Environment.NewLine);
                        templateString.AppendLine("</tr>");
                    }
                }
            }

            templateString.AppendLine("<tr>");

            templateString.AppendLine("<td colspan=\"2\">");
            templateString.Append(GetButtonString("PerformInsert", "Insert", RadListViewDesignLayout.InsertButtonClassName, true));
            templateString.Append(GetButtonString("Cancel", "Cancel", RadListViewDesignLayout.CancelButtonClassName, false));
            templateString.Append(Environment.NewLine);
            templateString.AppendLine("</td>");

            templateString.AppendLine("</tr>");

            templateString.AppendLine("</table>");
            templateString.AppendLine("</td>");

            templateString.Append("</tr>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Returns one tr with class "rlvISel". When hasButtons is set, the row begins with a
        /// button cell holding Deselect (styled with the select class), plus Delete and Edit if
        /// enabled. After that comes one read-only cell per field, so the columns line up with the
        /// header.
        /// </summary>
        protected override ITemplate CreateSelectedItemTemplate(string skinName, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            StringBuilder templateString = new StringBuilder("<tr class=\"rlvISel\">");
            templateString.Append(Environment.NewLine);

            // The button cell comes first, matching the blank first header cell that AddHeader
            // emits under the same hasButtons condition.
            if (hasButtons)
            {
                templateString.Append("<td>");

                templateString.Append(GetButtonString("Deselect", "Deselect", RadListViewDesignLayout.SelectButtonClassName));
                templateString.Append(Environment.NewLine);
                if (enableDeleting)
                {
                    templateString.Append(GetButtonString("Delete", "Delete", RadListViewDesignLayout.DeleteButtonClassName));
                    templateString.Append(Environment.NewLine);
                }
                if (enableEditing)
                {
                    templateString.Append(GetButtonString("Edit", "Edit", RadListViewDesignLayout.EditButtonClassName));
                    templateString.Append(Environment.NewLine);
                }

                templateString.Append("</td>");
            }

            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    string fieldName = fieldSchemaItem.Name;

                    templateString.Append("<td>");
                    if (isDynamic)
                    {
                        // Dynamic Data fields are always ReadOnly in a selected row.
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else if (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity)
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                    {
                        // Boolean fields use the shared BoolItemTemplateStringNoLabel with the
                        // Eval expression and derived ID. Every other field gets an Eval-bound
                        // Label whose ID ends in "Label".
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    templateString.Append("</td>");
                    templateString.Append(Environment.NewLine);
                }
            }

            templateString.Append("</tr>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }
        protected override ITemplate CreateItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            return BuildItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic, false);
        }

        protected override ITemplate CreateAlternatingItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            return BuildItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic, true);
        }

        /// <summary>
        /// Builds one data row with class "rlvA" for alternating items or "rlvI" otherwise. An
        /// optional leading button cell is followed by one read-only cell per field.
        /// </summary>
        private ITemplate BuildItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic, bool isAlternatingItem)
        {
            var templateString = new StringBuilder();
            templateString.AppendFormat(CultureInfo.InvariantCulture, "<tr class=\"{0}\">", isAlternatingItem ? "rlvA" : "rlvI");
            // The button cell is emitted whenever hasButtons is set, even if selection, deleting
            // and editing are all off. That keeps the column count equal to the header's.
            if (hasButtons)
            {
                templateString.Append("<td>");
                if (enableSelection)
                {
                    templateString.Append(GetButtonString("Select", "Select", RadListViewDesignLayout.SelectButtonClassName));
                    templateString.Append(Environment.NewLine);
                }
                if (enableDeleting)
                {
                    templateString.Append(GetButtonString("Delete", "Delete", RadListViewDesignLayout.DeleteButtonClassName));
                    templateString.Append(Environment.NewLine);
                }
                if (enableEditing)
                {
                    templateString.Append(GetButtonString("Edit", "Edit", RadListViewDesignLayout.EditButtonClassName));
                    templateString.Append(Environment.NewLine);
                }
                templateString.Append("</td>");
            }

            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    string fieldName = fieldSchemaItem.Name;
                    templateString.Append("<td>");
                    // Under Dynamic Data each field is a ReadOnly DynamicControl. Otherwise each
                    // field is an Eval-bound Label, or the Boolean template for Boolean fields.
                    if (isDynamic)
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    else if (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity)
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    templateString.Append("</td>");
                    templateString.Append(Environment.NewLine);
                }
            }

            templateString.Append("</tr>");
            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Assembles the grid container: a skinned div holding a full-width table. The thead comes
        /// from AddHeader, the tfoot is added only when a DataPager is set, and the tbody holds the
        /// item placeholder row. The shared calendar comes after the table, inside the div.
        /// </summary>
        protected override ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool hasButtons)
        {
            var templateString = new StringBuilder();
            // Skin class example: "Default" gives "RadListView RadListView_Default". A null or
            // empty skin leaves just "RadListView".
            templateString.AppendLine(string.Format(CultureInfo.InvariantCulture, "<div class=\"RadListView{0}\">", string.IsNullOrEmpty(skinName) ? string.Empty : " RadListView_" + skinName));
            templateString.AppendLine("<table cellspacing=\"0\" style=\"width:100%;\">");

            templateString.AppendLine("<thead>");
            templateString.Append(AddHeader(hasButtons));
            templateString.AppendLine("</thead>");

            if (this.DataPager != null)
            {
                IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
                // The footer span counts the fields plus one when buttons are shown. For example,
                // 3 fields with buttons gives colspan=4. With a null or empty schema, the count
                // stays 0 even when buttons are shown, and the cell has no colspan.
                int fieldsCount = 0;
                if ((fieldSchema != null) && (fieldSchema.Length != 0))
                {
                    fieldsCount = fieldSchema.Length;
                    if (hasButtons)
                    {
                        fieldsCount++;
                    }
                }

                templateString.AppendLine("<tfoot>");
                templateString.AppendLine("<tr>");
                // The span value is concatenated without quotes, producing an attribute such as
                // colspan=4.
                templateString.AppendFormat(CultureInfo.InvariantCulture, "<td{0}>", fieldsCount > 0 ? " colspan=" + fieldsCount : string.Empty);

                // ControlPersister serializes the configured pager back into markup, so it becomes
                // part of the parsed layout template.
                templateString.Append(ControlPersister.PersistControl(this.DataPager, this.DesignerHost));

                templateString.AppendLine("</td>");
                templateString.AppendLine("</tr>");
                templateString.AppendLine("</tfoot>");
            }

            templateString.Append(Environment.NewLine);
            // The placeholder row is the only content of tbody, so the rendered items sit between
            // the header and any pager footer.
            templateString.AppendLine("<tbody>");
            //<tr>(first row) will be replaced by items
            templateString.AppendFormat(CultureInfo.InvariantCulture, "<tr runat=\"server\" ID=\"{0}\"></tr>", ListView.ItemPlaceholderID);
            templateString.AppendLine("</tbody>");

            templateString.AppendLine("</table>");

            // The calendar is appended after the table is closed but before the wrapper div ends.
            AddSharedCalendar(templateString);

            templateString.AppendLine("</div>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Returns the header row markup as a string for CreateLayoutTemplate to insert into thead.
        /// It starts with a blank th when hasButtons is set, so the header matches the button cell
        /// in item rows. Then it adds one th per field, in schema order, with the raw field name as
        /// text. A null or empty schema yields a row with at most the blank cell.
        /// </summary>
        private string AddHeader(bool hasButtons)
        {
            StringBuilder templateString = new StringBuilder();
            templateString.AppendLine("<tr class=\"rlvHeader\">");
            if (hasButtons)
            {
                templateString.AppendLine("<th>&nbsp;</th>");
            }
                
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    string columnHeaderText = fieldSchemaItem.Name;

                    templateString.AppendFormat(CultureInfo.InvariantCulture, "<th>{0}</th>", columnHeaderText);
                    templateString.Append(Environment.NewLine);
                }
            }

            templateString.AppendLine("</tr>");

            return templateString.ToString();
        }
    }
}
