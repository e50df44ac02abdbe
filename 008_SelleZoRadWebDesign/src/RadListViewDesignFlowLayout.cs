/*
 * Generates design-time markup for a ListView in a flowing, div-based layout and turns each piece
 * into an ITemplate. Every template method reads the FieldSchema given at construction, builds an
 * ASP.NET markup string in a StringBuilder, and passes it with the DesignerHost to
 * ControlParser.ParseTemplate. Item-style templates place one inline control per field, separated
 * by non-breaking spaces. The edit and insert templates instead use a two-column table with a
 * label cell and an editor cell per field. Control IDs come from GetFieldDerivedID(field name)
 * plus a type suffix, and labels link to editors through that same derived ID.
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
    /// Flow variant of the designer layout. It supplies only markup shapes; schema access, ID
    /// derivation, button and expression helpers, and the pager come from the base class.
    /// </summary>
    internal class RadListViewDesignFlowLayout : RadListViewDesignLayout
    {
        /// <summary>
        /// Keeps no state of its own. The host and field schema go to the base class and are read
        /// back through DesignerHost and FieldSchema.
        /// </summary>
        public RadListViewDesignFlowLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        /// <summary>
        /// Returns the same text as LayoutName. The grid layout, by contrast, uses different
        /// strings for the two.
        /// </summary>
        public override string ID
        {
            get { return "Flow"; } 
        }

        public override string LayoutName
        {
            get { return "Flow"; } 
        }

        /// <summary>
        /// Produces a form inside a div. Each field gets a table row with a label cell and an
        /// editor cell, and an Update/Cancel row is added only when hasButtons is set. The editor
        /// depends on the field: a DynamicControl under Dynamic Data, a read-only key template for
        /// key or identity fields, a bound CheckBox for Boolean, and a text box for everything
        /// else.
        /// </summary>
        protected override ITemplate CreateEditItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            // A null schema and an empty schema both leave fieldsCount at 0. The per-field loop is
            // then skipped, so the table holds at most the button row.
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            int fieldsCount = 0;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                fieldsCount = fieldSchema.Length;
            }

            StringBuilder templateString = new StringBuilder("<div class=\"rlvIEdit\">");
            templateString.Append(Environment.NewLine);

            templateString.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");

            if (fieldsCount > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    templateString.AppendLine("<tr>");

                    string columnHeaderText = fieldSchemaItem.Name;
                    // "{0}" is later replaced with the field's derived ID. A text field's label
                    // therefore points at "<derived id>TextBox", the ID the text box editor is
                    // expected to carry.
                    string forClause = " AssociatedControlID=\"{0}TextBox\" ";
                    // Key and identity fields, and every field under Dynamic Data, have no input
                    // control to point at, so their label gets no association. The checkbox test
                    // comes second, so a Boolean key still gets no association.
                    if (isDynamic || fieldSchemaItem.Identity || fieldSchemaItem.PrimaryKey)
                        forClause = string.Empty;
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                        forClause = " AssociatedControlID=\"{0}CheckBox\" ";

                    // Only a non-empty clause is formatted. An empty clause leaves the label with
                    // no AssociatedControlID attribute.
                    if (!string.IsNullOrEmpty(forClause))
                    {
                        forClause = string.Format(forClause, GetFieldDerivedID(columnHeaderText));
                    }

                    // Format slots: {0} is the visible text (the raw field name), {1} is the
                    // optional association clause with its own surrounding spaces, and {2} is the
                    // derived ID. The "Label2" suffix keeps this label's ID separate from the
                    // "Label" IDs used by the read-only templates.
                    templateString.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", columnHeaderText, forClause, GetFieldDerivedID(columnHeaderText));

                    templateString.Append("<td>");
                    if (isDynamic)
                    {
                        // Key and identity columns stay ReadOnly under Dynamic Data, so only
                        // non-key fields become editable.
                        string mode = (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity) ? "ReadOnly" : "Edit";
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", columnHeaderText, mode));
                    }
                    else if (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity)
                    {
                        // The key value is inserted through an Eval expression, a one-way binding,
                        // so the template displays the key without sending an edited value back.
                        templateString.Append(string.Format(CultureInfo.InvariantCulture, KeyEditItemTemplateStringNoLabel, columnHeaderText, CreateEvalExpression(columnHeaderText, string.Empty), GetFieldDerivedID(columnHeaderText)));
                    }
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                    {
                        // Checked uses a Bind expression, so the value flows back on update. The
                        // "CheckBox" ID suffix matches the association clause chosen for Boolean
                        // fields above.
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", columnHeaderText, CreateBindExpression(columnHeaderText, string.Empty), GetFieldDerivedID(columnHeaderText)));
                    }
                    else
                    {
                        // Any non-key, non-Boolean type goes to GetTextBox, which receives the
                        // field's DataType.
                        templateString.Append(GetTextBox(columnHeaderText, fieldSchemaItem.DataType));
                    }
                    templateString.Append("</td>");
                    templateString.Append(Environment.NewLine);
                    templateString.AppendLine("</tr>");
                }
            }

            // colspan="2" makes the button cell span both the label column and the editor column.
            if (hasButtons)
            {
                templateString.AppendLine("<tr>");

                templateString.AppendLine("<td colspan=\"2\">");
                templateString.Append(GetButtonString("Update", "Update", RadListViewDesignLayout.UpdateButtonClassName, true));
                templateString.Append(GetButtonString("Cancel", "Cancel", RadListViewDesignLayout.CancelButtonClassName, false));
                templateString.Append(Environment.NewLine);
                templateString.AppendLine("</td>");

                templateString.AppendLine("</tr>");
            }

            templateString.AppendLine("</table>");

            templateString.Append("</div>");

            // The finished string is parsed in the context of the designer host, which turns it
            // into the returned template.
            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Builds the same kind of form as the edit template, with two differences. Identity fields
        /// get no row at all. The Insert/Cancel row is always appended, and its command name is
        /// "PerformInsert".
        /// </summary>
        protected override ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            int fieldsCount = 0;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                fieldsCount = fieldSchema.Length;
            }

            StringBuilder templateString = new StringBuilder("<div class=\"rlvIEdit\">");

            templateString.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");

            if (fieldsCount > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    // Skipping identity fields here removes both their label and their editor from
                    // the insert form.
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
                                // ValidationGroup="Insert" puts the Dynamic Data validators for
                                // insertion into their own group.
                                templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"Insert\" ValidationGroup=\"Insert\" runat=\"server\" />", columnHeaderText));
                            }
                        }
                        else if (fieldSchemaItem.Identity)
                        {
                            templateString.Append("&nbsp;");
                        }
                        else if (fieldSchemaItem.PrimaryKey)
                        {
                            // Unlike the edit template, a non-identity primary key gets an
                            // editable text box, so its value is entered when a row is inserted.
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

            templateString.Append("</div>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Shows the selected row as inline read-only controls inside a div with class "rlvISel".
        /// When hasButtons is set, it adds Deselect, plus Delete and Edit if those are enabled.
        /// </summary>
        protected override ITemplate CreateSelectedItemTemplate(string skinName, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            StringBuilder templateString = new StringBuilder("<div class=\"rlvISel\">");
            templateString.Append(Environment.NewLine);

            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    string fieldName = fieldSchemaItem.Name;

                    // A leading &nbsp; goes before every field control, which keeps adjacent
                    // inline controls apart.
                    templateString.Append("&nbsp;");
                    if (isDynamic)
                    {
                        // Under Dynamic Data every field is ReadOnly here, key or not.
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else if (fieldSchemaItem.PrimaryKey || fieldSchemaItem.Identity)
                    {
                        // Key/identity fields and ordinary fields produce identical Label markup:
                        // an Eval-bound Text and an ID ending in "Label".
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (fieldSchemaItem.DataType == typeof(Boolean))
                    {
                        // Boolean fields use the shared BoolItemTemplateStringNoLabel, filled with
                        // the same three arguments as the labels.
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        templateString.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    templateString.Append(Environment.NewLine);
                }
            }

            if (hasButtons)
            {
                templateString.Append("&nbsp;");

                // Deselect reuses the select button's CSS class, so the toggle keeps the same look
                // in both states.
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
            }

            templateString.Append("</div>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }
        /// <summary>
        /// Item and alternating item differ only in the wrapper class that BuildItemTemplate
        /// chooses.
        /// </summary>
        protected override ITemplate CreateItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            return BuildItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic, false);
        }

        protected override ITemplate CreateAlternatingItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            return BuildItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic, true);
        }

        /// <summary>
        /// Wraps a row's read-only field controls in a div with class "rlvA" for alternating items
        /// or "rlvI" otherwise. When hasButtons is set, Select, Delete and Edit buttons follow,
        /// each only if its flag is on. With hasButtons set and all three flags off, only a
        /// trailing &amp;nbsp; is added.
        /// </summary>
        private ITemplate BuildItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic, bool isAlternatingItem)
        {
            var templateString = new StringBuilder();
            templateString.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\">", isAlternatingItem ? "rlvA" : "rlvI");
            IDataSourceFieldSchema[] fieldSchema = this.FieldSchema;
            if ((fieldSchema != null) && (fieldSchema.Length != 0))
            {
                foreach (IDataSourceFieldSchema fieldSchemaItem in fieldSchema)
                {
                    string fieldName = fieldSchemaItem.Name;

                    templateString.Append("&nbsp;");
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
                    templateString.Append(Environment.NewLine);
                }
            }

            if (hasButtons)
            {
                templateString.Append("&nbsp;");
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
            }

            templateString.Append("</div>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }

        /// <summary>
        /// Builds the outer container. For example, skinName "Default" gives class "RadListView
        /// RadListView_Default", while a null or empty skin gives just "RadListView". The
        /// placeholder div takes its ID from ListView.ItemPlaceholderID, and the ListView replaces
        /// it with the rendered items.
        /// </summary>
        protected override ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool hasButtons)
        {
            var templateString = new StringBuilder();
            templateString.AppendLine(string.Format(CultureInfo.InvariantCulture, "<div class=\"RadListView{0}\">", string.IsNullOrEmpty(skinName) ? string.Empty : " RadListView_" + skinName));
            templateString.AppendFormat(CultureInfo.InvariantCulture, "<div runat=\"server\" ID=\"{0}\"></div>", ListView.ItemPlaceholderID);
            // When a pager is set, it is serialized back into markup through ControlPersister and
            // placed after the placeholder, so it appears below the items.
            if (this.DataPager != null)
            {
                templateString.Append(ControlPersister.PersistControl(this.DataPager, this.DesignerHost));
            }
            // The shared calendar is appended before the closing div, so it stays inside the
            // skinned wrapper.
            AddSharedCalendar(templateString);

            templateString.AppendLine("</div>");

            return ControlParser.ParseTemplate(this.DesignerHost, templateString.ToString());
        }
    }
}
