/*
 * Builds design-time markup for a RadListView laid out as an HTML unordered list, with one
 * template for each list state. Each Create*Template override walks FieldSchema and appends
 * ASP.NET markup to a StringBuilder, one field at a time. It then parses the finished string
 * through ControlParser.ParseTemplate against DesignerHost to get an ITemplate. Item and
 * alternating item share BuildItemTemplate and differ only in their CSS class. The layout template
 * supplies the surrounding div and ul, a server-side li placeholder for the items, the optional
 * pager and the shared calendar. Field control IDs are GetFieldDerivedID plus a fixed suffix, so
 * label and input IDs are derived from the same value.
 */
using System;
using System.ComponentModel.Design;
using System.Text;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.Design;
using System.Globalization;

namespace SelleZo.Rad.Web.Design
{
    internal class RadListViewDesignUnorderedListLayout : RadListViewDesignLayout
    {
        public RadListViewDesignUnorderedListLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        public override string ID
        {
            get
            {
                return "Unordered List";
            }
        }
        public override string LayoutName
        {
            get { return "Unordered List"; }
        }

        /// <summary>
        /// Builds one editing row per field inside a two-column table, with the label in the first
        /// cell and the input in the second. Key and identity fields are shown through Eval, while
        /// Boolean fields get a CheckBox bound two-way with Bind. Under Dynamic Data, a
        /// DynamicControl in Edit or ReadOnly mode takes the place of these choices. A null or
        /// empty schema yields a table holding only the optional button row.
        /// </summary>
        protected override ITemplate CreateEditItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] schema = FieldSchema;

            // items stays 0 for a null schema, which keeps the foreach below from running over
            // null.
            int items = 0;
            if (schema != null && schema.Length != 0)
            {
                items = schema.Length;
            }

            StringBuilder sb = new StringBuilder("<li class=\"rlvIEdit\">");
            sb.Append(Environment.NewLine);
            sb.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");
            if (items > 0)
            {
                foreach (IDataSourceFieldSchema field in schema)
                {
                    sb.AppendLine("<tr>");
                    string fieldName = field.Name;
                    // Format string with a {0} slot for the derived ID. The TextBox suffix has to
                    // match the ID that GetTextBox gives the input, or the label would name a
                    // control that does not exist.
                    string forAttribute = " AssociatedControlID=\"{0}TextBox\" ";

                    // Key and identity fields, and every field under Dynamic Data, get no TextBox
                    // or CheckBox, so their label is left without an AssociatedControlID.
                    if (isDynamic || field.Identity || field.PrimaryKey)
                    {
                        forAttribute = String.Empty;
                    }
                    else if (field.DataType == typeof(Boolean))
                    {
                        // Must match the id "{2}CheckBox" that is written for the CheckBox further
                        // down.
                        forAttribute = " AssociatedControlID=\"{0}CheckBox\" ";
                    }

                    // Skipped when empty, so the label then gets no attribute at all. Example: a
                    // Boolean field whose derived ID is Active yields '
                    // AssociatedControlID="ActiveCheckBox" '.
                    if (!String.IsNullOrEmpty(forAttribute))
                    {
                        forAttribute = String.Format(forAttribute, GetFieldDerivedID(fieldName));
                    }

                    // The label shows the raw field name as its text and takes the derived ID plus
                    // "Label2" as its ID; forAttribute is spliced in just before the closing '>'.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", fieldName, forAttribute, GetFieldDerivedID(fieldName));
                    sb.Append("<td>");
                    if (isDynamic)
                    {
                        // Under Dynamic Data, primary key and identity fields are rendered
                        // ReadOnly and every other field in Edit mode.
                        string mode = (field.PrimaryKey || field.Identity) ? "ReadOnly" : "Edit";
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, mode));
                    }
                    else if (field.PrimaryKey || field.Identity)
                    {
                        // Eval is a one-way expression, so key values are displayed but not
                        // written back on update.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, KeyEditItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (field.DataType == typeof(Boolean))
                    {
                        // Bind makes Checked two-way, so the edited value is passed back on
                        // update.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fieldName, CreateBindExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        sb.Append(GetTextBox(fieldName, field.DataType));
                    }

                    sb.Append("</td>");
                    sb.Append(Environment.NewLine);
                    sb.AppendLine("</tr>");
                }
            }

            // Update and Cancel are added only when hasButtons is set.
            if (hasButtons)
            {
                sb.AppendLine("<tr>");
                sb.AppendLine("<td colspan=\"2\">");
                sb.Append(GetButtonString("Update", "Update", UpdateButtonClassName, true));
                sb.Append(GetButtonString("Cancel", "Cancel", CancelButtonClassName, false));
                sb.Append(Environment.NewLine);
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
            }

            sb.AppendLine("</table>");
            sb.Append("</li>");

            // The markup is parsed only here, so malformed markup fails at this call rather than
            // at the line that appended it.
            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Like the edit template, but identity fields are left out entirely and the Insert and
        /// Cancel buttons are added whatever hasButtons holds. A primary key that is not an
        /// identity gets an ordinary TextBox here. Its label still carries no AssociatedControlID,
        /// because the key check at the top of the loop clears it.
        /// </summary>
        protected override ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] schema = FieldSchema;

            int items = 0;
            if (schema != null && schema.Length != 0)
            {
                items = schema.Length;
            }

            StringBuilder sb = new StringBuilder("<li class=\"rlvIEdit\">");
            sb.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");

            if (items > 0)
            {
                foreach (IDataSourceFieldSchema field in schema)
                {
                    // Identity fields produce no row at all. For a schema of Id (identity), Name
                    // and Active, only the Name and Active rows appear.
                    if (!field.Identity)
                    {

                        sb.AppendLine("<tr>");
                        string fieldName = field.Name;
                        string forAttribute = " AssociatedControlID=\"{0}TextBox\" ";

                        if (isDynamic || field.Identity || field.PrimaryKey)
                        {
                            forAttribute = string.Empty;
                        }
                        else if (field.DataType == typeof(Boolean))
                        {
                            forAttribute = " AssociatedControlID=\"{0}CheckBox\" ";
                        }

                        if (!String.IsNullOrEmpty(forAttribute))
                        {
                            forAttribute = String.Format(forAttribute, GetFieldDerivedID(fieldName));
                        }

                        sb.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", fieldName, forAttribute, GetFieldDerivedID(fieldName));
                        sb.Append("<td>");
                        if (isDynamic)
                        {
                            if (field.Identity)
                            {
                                sb.Append("&nbsp;");
                            }
                            else
                            {
                                // ValidationGroup="Insert" keeps the validation of inserted values
                                // apart from validators that belong to other groups.
                                sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"Insert\" ValidationGroup=\"Insert\" runat=\"server\" />", fieldName));
                            }
                        }
                        else if (field.Identity)
                        {
                            sb.Append("&nbsp;");
                        }
                        else if (field.PrimaryKey)
                        {
                            // Unlike in the edit template, a primary key that is not an identity
                            // can be entered through a TextBox.
                            sb.Append(GetTextBox(fieldName, field.DataType));
                        }
                        else if (field.DataType == typeof(Boolean))
                        {
                            sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fieldName, CreateBindExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                        }
                        else
                        {
                            sb.Append(GetTextBox(fieldName, field.DataType));
                        }

                        sb.Append("</td>");
                        sb.Append(Environment.NewLine);
                        sb.AppendLine("</tr>");
                    }
                }
            }

            // The button row is added unconditionally, unlike in the edit template.
            sb.AppendLine("<tr>");
            sb.AppendLine("<td colspan=\"2\">");
            sb.Append(GetButtonString("PerformInsert", "Insert", InsertButtonClassName, true));
            sb.Append(GetButtonString("Cancel", "Cancel", CancelButtonClassName, false));
            sb.Append(Environment.NewLine);
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");

            sb.AppendLine("</table>");
            sb.Append("</li>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Renders the selected item as a single li of class rlvISel. Each field is preceded by a
        /// non-breaking space and shown read-only: as a DynamicControl in ReadOnly mode, through
        /// the shared Boolean template, or as a Label bound with Eval. When hasButtons is set,
        /// Deselect always follows, styled with SelectButtonClassName, then Delete and Edit when
        /// their flags are set.
        /// </summary>
        protected override ITemplate CreateSelectedItemTemplate(string skinName, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            StringBuilder sb = new StringBuilder("<li class=\"rlvISel\">");
            sb.Append(Environment.NewLine);

            IDataSourceFieldSchema[] schema = FieldSchema;
            if (schema != null && schema.Length != 0)
            {
                foreach (IDataSourceFieldSchema field in schema)
                {
                    string fieldName = field.Name;
                    sb.Append("&nbsp;");

                    if (isDynamic)
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else if (field.PrimaryKey || field.Identity)
                    {
                        // Key fields and plain fields render the same Label markup; its ID ends in
                        // "Label", not the "Label2" used for captions in the editing templates.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (field.DataType == typeof(Boolean))
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }

                    sb.Append(Environment.NewLine);
                }
            }

            if (hasButtons)
            {
                sb.Append("&nbsp;");
                sb.Append(GetButtonString("Deselect", "Deselect", SelectButtonClassName));
                sb.Append(Environment.NewLine);

                if (enableDeleting)
                {
                    sb.Append(GetButtonString("Delete", "Delete", DeleteButtonClassName));
                    sb.Append(Environment.NewLine);
                }

                if (enableEditing)
                {
                    sb.Append(GetButtonString("Edit", "Edit", EditButtonClassName));
                    sb.Append(Environment.NewLine);
                }
            }

            sb.Append("</li>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Item and alternating item differ only in the last argument to BuildItemTemplate, which
        /// picks the CSS class.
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
        /// Builds a read-only li for one data item, with the same field rendering as the selected
        /// template. The buttons here are Select, Delete and Edit, and each one is added only when
        /// hasButtons and its own flag are both true.
        /// </summary>
        private ITemplate BuildItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic, bool isAlternatingItem)
        {
            StringBuilder sb = new StringBuilder();
            // isAlternatingItem true gives class rlvA, and false gives rlvI.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<li class=\"{0}\">", (isAlternatingItem ? "rlvA" : "rlvI"));

            IDataSourceFieldSchema[] schema = FieldSchema;
            if (schema != null && schema.Length != 0)
            {
                foreach (IDataSourceFieldSchema field in schema)
                {
                    string fieldName = field.Name;
                    sb.Append("&nbsp;");

                    if (isDynamic)
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else if (field.PrimaryKey || field.Identity)
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else if (field.DataType == typeof(Boolean))
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, CreateEvalExpression(fieldName, string.Empty), GetFieldDerivedID(fieldName)));
                    }

                    sb.Append(Environment.NewLine);
                }
            }

            if (hasButtons)
            {
                sb.Append("&nbsp;");

                if (enableSelection)
                {
                    sb.Append(GetButtonString("Select", "Select", SelectButtonClassName));
                    sb.Append(Environment.NewLine);
                }

                if (enableDeleting)
                {
                    sb.Append(GetButtonString("Delete", "Delete", DeleteButtonClassName));
                    sb.Append(Environment.NewLine);
                }

                if (enableEditing)
                {
                    sb.Append(GetButtonString("Edit", "Edit", EditButtonClassName));
                    sb.Append(Environment.NewLine);
                }
            }

            sb.Append("</li>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Wraps the items in a div and a ul. Example: skinName "Default" gives class="RadListView
        /// RadListView_Default", while a null or empty skin gives just "RadListView".
        /// </summary>
        protected override ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool hasButtons)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "<div class=\"RadListView{0}\">", (String.IsNullOrEmpty(skinName) ? string.Empty : " RadListView_" + skinName)));
            sb.AppendLine("<ul>");
            // Server-side li marking where the items go; its ID is read from
            // ListView.ItemPlaceholderID.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<li runat=\"server\" ID=\"{0}\"></li>", ListView.ItemPlaceholderID);
            sb.AppendLine("</ul>");
            if (DataPager != null)
            {
                // A configured pager is persisted back to markup and placed after the list, inside
                // the div.
                sb.Append(ControlPersister.PersistControl(DataPager, DesignerHost));
            }
            // Shared calendar markup is appended last, still inside the wrapper div.
            AddSharedCalendar(sb);
            sb.AppendLine("</div>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }
    }
}
