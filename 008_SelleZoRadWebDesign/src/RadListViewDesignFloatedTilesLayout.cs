/*
 * Builds design-time ASP.NET markup for a list view layout that shows each record as a floated
 * tile. Each template method writes markup into a StringBuilder and passes it with DesignerHost to
 * ControlParser.ParseTemplate to get an ITemplate. Field rows come from FieldSchema, and each
 * field is rendered as a DynamicControl under Dynamic Data, as read-only markup for key or
 * identity fields, as a CheckBox for bool fields, and through GetTextBox otherwise. The shared
 * ItemStyle feeds GetItemStyle, which styles the item, alternating, edit and insert tiles, and
 * GetScrollingMode, which sets the CSS class of the layout's inner container.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Globalization;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Implements both the typed and the untyped stylable-layout interface, so callers holding
    /// either one read and write the same ItemStyle auto-property.
    /// </summary>
    class RadListViewDesignFloatedTilesLayout : RadListViewDesignLayout, IRadListViewStylableLayout<RadListViewFloatedTileItemStyle>, IRadListViewStylableLayout
    {
        public RadListViewDesignFloatedTilesLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        /// <summary>
        /// ID and LayoutName return the same literal, so both identify this layout with one value.
        /// </summary>
        public override string ID
        {
            get { return "FloatedTiles"; }
        }

        public override string LayoutName
        {
            get { return "FloatedTiles"; }
        }


        #region IRadListViewStylableLayout Members

        /// <summary>
        /// Null until assigned, and GetItemStyle and GetScrollingMode both test for null, so an
        /// unstyled layout still produces valid markup with no style attribute and no scrolling
        /// class.
        /// </summary>
        public RadListViewFloatedTileItemStyle ItemStyle
        {
            get;
            set;
        }

        IRadListViewLayoutStyle IRadListViewStylableLayout.ItemStyle
        {
            get
            {
                return ItemStyle;
            }
            set
            {
                // The cast throws InvalidCastException when the untyped setter receives a style of
                // another type, and a null value passes through and clears the style.
                ItemStyle = (RadListViewFloatedTileItemStyle)value;
            }
        }

        #endregion

        /// <summary>
        /// Returns either an empty string or an attribute that starts with a space, so callers can
        /// drop it straight after a class attribute. For example, ItemHeight 100px and ItemWidth
        /// 200px give ` style="height:100px; width:200px"`. Declarations appear in a fixed order:
        /// height, width, then margin top, left, right and bottom.
        /// </summary>
        protected virtual string GetItemStyle()
        {
            StringBuilder styleSB = new StringBuilder();
            // If IsEmpty is false while all six Unit values are empty, the result is an empty `
            // style=""` attribute.
            if (ItemStyle != null && !ItemStyle.IsEmpty)
            {
                styleSB.Append(" style=\"");
                List<string> styleItems = new List<string>();

                if (!ItemStyle.ItemHeight.IsEmpty)
                {
                    // Each Unit is turned into text by its own ToString() before string.Format
                    // runs, so the invariant culture only governs the surrounding format string.
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "height:{0}", ItemStyle.ItemHeight.ToString()));
                }
                if (!ItemStyle.ItemWidth.IsEmpty)
                {
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "width:{0}", ItemStyle.ItemWidth.ToString()));
                }

                if (!ItemStyle.MarginTop.IsEmpty)
                {
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "margin-top:{0}", ItemStyle.MarginTop.ToString()));
                }
                if (!ItemStyle.MarginLeft.IsEmpty)
                {
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "margin-left:{0}", ItemStyle.MarginLeft.ToString()));
                }
                if (!ItemStyle.MarginRight.IsEmpty)
                {
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "margin-right:{0}", ItemStyle.MarginRight.ToString()));
                }
                if (!ItemStyle.MarginBottom.IsEmpty)
                {
                    styleItems.Add(string.Format(CultureInfo.InvariantCulture, "margin-bottom:{0}", ItemStyle.MarginBottom.ToString()));
                }

                // Joining with "; " leaves no semicolon after the last declaration.
                styleSB.Append(string.Join("; ", styleItems.ToArray()));

                styleSB.Append("\"");
            }
            return styleSB.ToString();
        }

        /// <summary>
        /// Builds the edit tile as a two-column table, with a label on the left and an editor on
        /// the right for each field. A null or empty FieldSchema leaves fieldSchemaLength at zero,
        /// so only the table shell and the optional buttons are written.
        /// </summary>
        protected override ITemplate CreateEditItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fieldSchemaArray = FieldSchema;
            int fieldSchemaLength = 0;
            if (fieldSchemaArray != null && fieldSchemaArray.Length != 0)
            {
                fieldSchemaLength = fieldSchemaArray.Length;
            }

            StringBuilder sb = new StringBuilder();
            // GetItemStyle supplies its own leading space, so an unstyled tile renders as `<div
            // class="rlvIEdit">`.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"rlvIEdit\"{0}>", GetItemStyle());
            sb.Append(Environment.NewLine);
            sb.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");
            if (fieldSchemaLength > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchema in fieldSchemaArray)
                {
                    sb.AppendLine("<tr>");
                    string fieldName = fieldSchema.Name;
                    string associatedControlIDPattern = " AssociatedControlID=\"{0}TextBox\" ";
                    // Key and identity fields get read-only markup, and every field under Dynamic
                    // Data a DynamicControl, instead of a TextBox or CheckBox. Their label
                    // therefore gets no AssociatedControlID, which would otherwise point at a
                    // control ID the template never creates.
                    if (isDynamic || fieldSchema.Identity || fieldSchema.PrimaryKey)
                    {
                        associatedControlIDPattern = string.Empty;
                    }
                    else if (fieldSchema.DataType == typeof(bool))
                    {
                        associatedControlIDPattern = " AssociatedControlID=\"{0}CheckBox\" ";
                    }
                    if (!string.IsNullOrEmpty(associatedControlIDPattern))
                    {
                        // Each field name is passed through GetFieldDerivedID before it goes into
                        // control IDs, while the label Text keeps the raw field name.
                        associatedControlIDPattern = string.Format(associatedControlIDPattern, RadListViewDesignLayout.GetFieldDerivedID(fieldName));
                    }
                    // The label ID is the derived ID plus "Label2", and placeholder {1} is either
                    // empty or an already formatted AssociatedControlID attribute that begins and
                    // ends with a space.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", fieldName, associatedControlIDPattern, RadListViewDesignLayout.GetFieldDerivedID(fieldName));
                    sb.Append("<td>");
                    if (isDynamic)
                    {
                        // Under Dynamic Data, key and identity fields stay read-only and every
                        // other field is editable.
                        string mode = (fieldSchema.PrimaryKey || fieldSchema.Identity) ? "ReadOnly" : "Edit";
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, mode));
                    }
                    else if (fieldSchema.PrimaryKey || fieldSchema.Identity)
                    {
                        // Key fields use an Eval expression, which binds one way, so their value
                        // is shown but not written back on update.
                        sb.Append(string.Format(CultureInfo.InvariantCulture, KeyEditItemTemplateStringNoLabel, fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                    }
                    else if (fieldSchema.DataType == typeof(bool))
                    {
                        // Uses a Bind expression, unlike the Eval used for keys, so the checked
                        // state binds two ways and flows back on update. The ID suffix "CheckBox"
                        // matches the AssociatedControlID pattern chosen earlier for bool fields.
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fieldName, RadListViewDesignLayout.CreateBindExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                    }
                    else
                    {
                        sb.Append(GetTextBox(fieldName, fieldSchema.DataType));
                    }

                    sb.Append("</td>");
                    sb.Append(Environment.NewLine);
                    sb.AppendLine("</tr>");
                }
            }

            // The Update button is written before Cancel in a single cell that spans both table
            // columns.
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
            sb.Append("</div>");

            // The finished markup string is parsed into a template against the designer host.
            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Builds the insert tile with the same table structure as the edit tile, but it skips
        /// identity fields and uses insert-mode controls.
        /// </summary>
        protected override ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fieldSchemaArray = FieldSchema;
            int fieldSchemaLength = 0;
            if (fieldSchemaArray != null && fieldSchemaArray.Length != 0)
            {
                fieldSchemaLength = fieldSchemaArray.Length;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"rlvIEdit\"{0}>", GetItemStyle());
            sb.AppendLine("<table cellspacing=\"0\" class=\"rlvEditTable\">");
            if (fieldSchemaLength > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchema in fieldSchemaArray)
                {
                    // Identity fields produce no table row at all in the insert template.
                    if (fieldSchema.Identity)
                    {
                        continue;
                    }

                    sb.AppendLine("<tr>");
                    string fieldName = fieldSchema.Name;
                    string associatedControlIDPattern = " AssociatedControlID=\"{0}TextBox\" ";
                    if (isDynamic || fieldSchema.Identity || fieldSchema.PrimaryKey)
                    {
                        associatedControlIDPattern = string.Empty;
                    }
                    else if (fieldSchema.DataType == typeof(bool))
                    {
                        associatedControlIDPattern = " AssociatedControlID=\"{0}CheckBox\" ";
                    }
                    if (!string.IsNullOrEmpty(associatedControlIDPattern))
                    {
                        associatedControlIDPattern = string.Format(associatedControlIDPattern, RadListViewDesignLayout.GetFieldDerivedID(fieldName));
                    }
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<td><asp:Label runat=\"server\" ID=\"{2}Label2\" Text=\"{0}\"{1}></asp:Label></td>", fieldName, associatedControlIDPattern, RadListViewDesignLayout.GetFieldDerivedID(fieldName));
                    sb.Append("<td>");
                    if (isDynamic)
                    {
                        if (fieldSchema.Identity)
                        {
                            // identity fields are not supported neither in dynamic nor in Insert render mode
                            sb.Append("&nbsp;");
                        }
                        else
                        {
                            // Dynamic controls in insert mode share the "Insert" validation group,
                            // so validation on insert checks only these controls.
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"Insert\" ValidationGroup=\"Insert\" runat=\"server\" />", fieldName));
                        }
                    }
                    else
                    {

                        if (fieldSchema.Identity)
                        {
                            sb.Append("&nbsp;");
                        }
                        else if (fieldSchema.PrimaryKey)
                        {
                            // Unlike the edit template, a non-identity primary key gets an
                            // ordinary text box here, so its value can be entered on insert.
                            sb.Append(GetTextBox(fieldName, fieldSchema.DataType));
                        }
                        else if (fieldSchema.DataType == typeof(bool))
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fieldName, RadListViewDesignLayout.CreateBindExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                        else
                        {
                            sb.Append(GetTextBox(fieldName, fieldSchema.DataType));
                        }
                    }
                    sb.Append("</td>");
                    sb.Append(Environment.NewLine);
                    sb.AppendLine("</tr>");
                }
            }
            // The PerformInsert and Cancel buttons are written after the field rows in their own
            // row, whose cell spans both columns.
            sb.AppendLine("<tr>");
            sb.AppendLine("<td colspan=\"2\">");
            sb.Append(GetButtonString("PerformInsert", "Insert", InsertButtonClassName, true));
            sb.Append(GetButtonString("Cancel", "Cancel", CancelButtonClassName, false));
            sb.Append(Environment.NewLine);
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.Append("</div>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Builds the selected tile, with the rlvISel class and without the inline ItemStyle. Its
        /// buttons come first, then each field as read-only markup.
        /// </summary>
        protected override ITemplate CreateSelectedItemTemplate(string skinName, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            StringBuilder sb = new StringBuilder(@"<div class=""rlvISel"">");
            sb.Append(Environment.NewLine);

            if (hasButtons)
            {
                // The Deselect button reuses SelectButtonClassName. Delete and Edit buttons follow
                // only when those operations are enabled.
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

            IDataSourceFieldSchema[] fieldSchemaArray = FieldSchema;
            int fieldSchemaLength = 0;
            if (fieldSchemaArray != null && fieldSchemaArray.Length != 0)
            {
                fieldSchemaLength = fieldSchemaArray.Length;
            }

            if (fieldSchemaLength > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchema in fieldSchemaArray)
                {
                    string fieldName = fieldSchema.Name;
                    // BreakString is appended before every field, the first one included, so it
                    // also separates the buttons from the first field.
                    sb.Append(BreakString);

                    if (isDynamic)
                    {
                        // Every field is read-only in this tile, whether or not it is a key.
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else
                    {
                        if (fieldSchema.PrimaryKey || fieldSchema.Identity)
                        {
                            // Key, identity and ordinary non-bool fields all render the same
                            // Eval-bound Label with ID suffix "Label". Only bool fields use
                            // BoolItemTemplateStringNoLabel.
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                        else if (fieldSchema.DataType == typeof(bool))
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                        else
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            // Closes the rlvISel div; the markup is parsed into a template as in the other
            // methods.
            sb.Append("</div>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// The item and alternating item templates share BuildItemTemplate and differ only in the
        /// final flag.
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
        /// Builds a display tile in which buttons come before fields, and each field is read-only
        /// and preceded by BreakString. The isAlternatingItem flag chooses the CSS class, and the
        /// rest of the markup is the same for both.
        /// </summary>
        private ITemplate BuildItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic, bool isAlternatingItem)
        {
            StringBuilder sb = new StringBuilder();
            // isAlternatingItem selects class "rlvA" and otherwise "rlvI". GetItemStyle appends
            // the optional inline style to either one.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\"{1}>", isAlternatingItem ? "rlvA" : "rlvI", GetItemStyle());

            // With hasButtons false, no buttons are written even when selection, deleting or
            // editing is enabled. When present, they appear in the order Select, Delete, Edit.
            if (hasButtons)
            {
                // Buttons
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

            IDataSourceFieldSchema[] fieldSchemaArray = FieldSchema;
            int fieldSchemaLength = 0;
            if (fieldSchemaArray != null && fieldSchemaArray.Length != 0)
            {
                fieldSchemaLength = fieldSchemaArray.Length;
            }

            if (fieldSchemaLength > 0)
            {
                foreach (IDataSourceFieldSchema fieldSchema in fieldSchemaArray)
                {
                    string fieldName = fieldSchema.Name;

                    // Field output here matches the selected-item template field for field, so
                    // both tiles show the same data.
                    sb.Append(BreakString);

                    if (isDynamic)
                    {
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fieldName, "ReadOnly"));
                    }
                    else
                    {

                        if (fieldSchema.PrimaryKey || fieldSchema.Identity)
                        {
                            // Eval gives one-way display binding, which is all a read-only tile
                            // needs.
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                        else if (fieldSchema.DataType == typeof(bool))
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                        else
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "<asp:Label Text='<%# {1} %>' runat=\"server\" id=\"{2}Label\" />", fieldName, RadListViewDesignLayout.CreateEvalExpression(fieldName, string.Empty), RadListViewDesignLayout.GetFieldDerivedID(fieldName)));
                        }
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            sb.Append("</div>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }

        /// <summary>
        /// Maps ItemStyle.ContentOverflowBehavior to a CSS class that begins with a space:
        /// AutoScroll gives " rlvAutoScroll" and Clip gives " rlvNoScroll". A null style or any
        /// other value gives an empty string, so the container keeps only "rlvFloated".
        /// </summary>
        private string GetScrollingMode()
        {
            string fadeMode = string.Empty;
            if (ItemStyle != null && ItemStyle.ContentOverflowBehavior == ContentOverflowBehaviorType.AutoScroll)
            {
                fadeMode = " rlvAutoScroll";
            }
            else if (ItemStyle != null && ItemStyle.ContentOverflowBehavior == ContentOverflowBehaviorType.Clip)
            {
                fadeMode = " rlvNoScroll";
            }
            return fadeMode;
        }

        /// <summary>
        /// Builds the outer layout: a skin-classed wrapper, an inner floated container that holds
        /// the server-side item placeholder, then the data pager and the shared calendar markup.
        /// </summary>
        protected override ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool hasButtons)
        {
            StringBuilder sb = new StringBuilder();
            // A skinName of "Default" gives class "RadListView RadListViewFloated
            // RadListView_Default". A null or empty skin adds no skin class.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "<div class=\"RadListView RadListViewFloated{0}\">", string.IsNullOrEmpty(skinName) ? string.Empty : " RadListView_" + skinName));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "<div class=\"rlvFloated{0}\">", GetScrollingMode()));
            // The placeholder ID is taken from ListView.ItemPlaceholderID, and runat="server"
            // makes it a server control for the list view to locate. Append without a newline puts
            // the closing tag of the inner div on the same line.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div runat=\"server\" ID=\"{0}\"></div>", this.ListView.ItemPlaceholderID);
            sb.AppendLine("</div>");

            // The pager is persisted after the inner container closes, so it sits below the tiles
            // inside the outer wrapper. It is written only when a DataPager is set.
            if (this.DataPager != null)
            {
                sb.Append(ControlPersister.PersistControl(this.DataPager, DesignerHost));
            }

            // AddSharedCalendar writes into the same builder before the outer div is closed.
            AddSharedCalendar(sb);

            sb.AppendLine("</div>");

            return ControlParser.ParseTemplate(DesignerHost, sb.ToString());
        }
    }
}
