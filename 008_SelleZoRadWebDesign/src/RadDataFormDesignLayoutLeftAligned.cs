/*
 * Builds ASP.NET markup strings for a RadDataForm's edit, insert, view and layout templates from a
 * data source field schema, and turns each string into an ITemplate with
 * ControlParser.ParseTemplate against the designer host. The constructor derives the wrapper,
 * pager and label CSS classes from the layout name, and every template builder and CustomCssClass
 * then read those fields. Each item template walks FieldSchema in order. For each field it emits
 * one rdfRow div holding a caption Label and a value control, chosen by the Dynamic Data flag, key
 * or identity status and boolean type. A command-button strip from GetButtonString follows the
 * rows, and the layout template wraps the item placeholder with a four-button pager.
 */
using System;
using System.Text;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Globalization;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// One class serves several layout names; the name given to the constructor decides only the
    /// CSS classes, while the generated field rows are the same for every name.
    /// </summary>
    internal class RadDataFormDesignLayoutLeftAligned : RadDataFormDesignLayout
    {

        /// <summary>
        /// Always overwritten by the constructor with its name argument.
        /// </summary>
        private string _layoutName = "LeftAligned";
        /// <summary>
        /// Always reassigned in the constructor, so this initial value is never what CustomCssClass
        /// or the layout template reads.
        /// </summary>
        private string WrapperClass = "rdfRightAligned rdfNoFieldHint";
        /// <summary>
        /// Kept unless the layout name is exactly "RightAligned".
        /// </summary>
        private string PagerClass = "rdfPager";
        /// <summary>
        /// Kept unless the layout name is exactly "InlineBlock"; it is spliced into every caption
        /// Label's CssClass.
        /// </summary>
        private string LabelClass = "rdfLabel";

        /// <summary>
        /// The name defaults to "LeftAligned", giving WrapperClass "rdfLeftAligned rdfNoFieldHint"
        /// with the default pager and label classes.
        /// </summary>
        public RadDataFormDesignLayoutLeftAligned(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema, string name = "LeftAligned")
            : base(designerHost, fieldSchema)
        {
            _layoutName = name;
            WrapperClass = "rdf" + _layoutName + " rdfNoFieldHint";

            // The == comparisons are ordinal and case-sensitive. "RightAligned" gives wrapper
            // "rdfRightAligned rdfNoFieldHint" and pager "rdfPager rdfPagerRight". "InlineBlock"
            // drops rdfNoFieldHint, giving wrapper "rdfInlineBlock" and label "rdfLabel rdfBlock".
            if (_layoutName == "RightAligned")
            {
                PagerClass = "rdfPager rdfPagerRight";
            }
            else if(_layoutName == "InlineBlock")
            {
                WrapperClass = "rdf" + _layoutName;
                LabelClass = "rdfLabel rdfBlock";
            }
        }

        /// <summary>
        /// Mirrors LayoutName, so instances built with different names report different IDs.
        /// </summary>
        public override string ID
        {
            get { return LayoutName; }
        }
        public override string LayoutName
        {
            get { return _layoutName; }
        }

        /// <summary>
        /// Produces an "Edit" fieldset in which key and identity fields show read-only values and
        /// every other field gets an input bound two-way. An Update and a Cancel button close the
        /// fieldset.
        /// </summary>
        protected override ITemplate CreateEditItemTemplate(string skinName, bool isDynamic)
        {
            IDataSourceFieldSchema[] fldSchema = FieldSchema;
            int fieldCnt = 0;
            // A null or empty schema leaves fieldCnt at 0, so only the legend and the buttons are
            // emitted.
            if (fldSchema != null && fldSchema.Length != 0)
            {
                fieldCnt = fldSchema.Length;
            }

            StringBuilder sb = new StringBuilder();
            string template;

            sb.Append("<fieldset class=\"rdfFieldset rdfBorders\">");

            sb.AppendLine("<legend class=\"rdfLegend\">Edit</legend>");

            if (fieldCnt > 0)
            {
                foreach (IDataSourceFieldSchema field in fldSchema)
                {

                    sb.AppendLine("<div class=\"rdfRow\">");

                    string fldName = field.Name;

                    string extraAttributes;

                    // Key and identity fields get a read-only label rather than an input, and every
                    // field under Dynamic Data a DynamicControl, so there is no control to
                    // associate the caption with.
                    if (isDynamic || field.Identity || field.PrimaryKey)
                    {
                        extraAttributes = string.Empty;
                    }
                    else
                    {
                        // The association target must match the ID suffix of the control emitted
                        // below: "CheckBox" for booleans, "TextBox" for the GetTextBox output.
                        if (field.DataType == typeof(System.Boolean))
                        {
                            extraAttributes = " AssociatedControlID=\"{0}CheckBox\" ";
                        }
                        else
                        {
                            extraAttributes = " AssociatedControlID=\"{0}TextBox\" ";
                        }

                    }

                    if (!string.IsNullOrEmpty(extraAttributes))
                    {
                        // The {0} placeholder takes the derived ID; if GetFieldDerivedID("Price")
                        // returned "Price", the result would be '
                        // AssociatedControlID="PriceTextBox" '.
                        extraAttributes = String.Format(extraAttributes, GetFieldDerivedID(fldName));
                    }

                    // The caption text is the raw field name, while the control ID uses the
                    // derived ID plus "Label2", which keeps it apart from the "Label1" value
                    // label.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<asp:Label runat=\"server\" ID=\"{2}Label2\" CssClass=\"" + LabelClass + "\" Text=\"{0}\"{1}></asp:Label>", fldName, extraAttributes, GetFieldDerivedID(fldName));

                    if (isDynamic)
                    {
                        // Under Dynamic Data, key and identity fields render in ReadOnly mode and
                        // all other fields in Edit mode.
                        string mode = (field.PrimaryKey || field.Identity) ? "ReadOnly" : "Edit";
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fldName, mode));
                    }
                    else if (field.PrimaryKey || field.Identity)
                    {
                        // Key and identity values are shown through an Eval expression, which is
                        // one-way, so they are displayed but not written back on update.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label CssClass=\"rdfFieldValue\" Text='<%# {1} %>' runat=\"server\" id=\"{2}Label1\" />", fldName, CreateEvalExpression(fldName, string.Empty), GetFieldDerivedID(fldName)));
                    }
                    else if (field.DataType == typeof(System.Boolean))
                    {
                        // The checkbox uses a Bind expression so its Checked state flows back to
                        // the data source on update.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fldName, CreateBindExpression(fldName, string.Empty), GetFieldDerivedID(fldName)));
                    }
                    else
                    {
                        // Every non-key, non-boolean field is delegated to GetTextBox, which
                        // receives the data type along with the name.
                        sb.Append(GetTextBox(fldName, field.DataType));
                    }
                    sb.AppendLine("</div>");
                }
            }

            sb.AppendLine("<div class=\"rdfCommandButtons\"> <hr class=\"rdfHr\" />");

            // The Update button comes first, then Cancel; the two calls differ only in their names
            // and in the boolean passed as the third argument.
            sb.Append(GetButtonString("Update", "Update", true));

            sb.Append(GetButtonString("Cancel", "Cancel", false));

            sb.Append(Environment.NewLine);
            sb.AppendLine("</div>");
            sb.Append("</fieldset>");

            template = sb.ToString();
            // Parsing against DesignerHost lets the asp: and telerik: tags in the string become
            // controls inside the returned template.
            return ControlParser.ParseTemplate(DesignerHost, template);
        }

        /// <summary>
        /// Produces an "Insert" fieldset. A non-identity primary key gets an editable text box
        /// here, unlike in the edit template, because its value must be entered for a new record.
        /// </summary>
        protected override ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons)
        {
            IDataSourceFieldSchema[] fldSchema = FieldSchema;
            int fieldCnt = 0;
            // As in the edit template, a null or empty schema yields a fieldset containing only
            // the legend and buttons.
            if (fldSchema != null && fldSchema.Length != 0)
            {
                fieldCnt = fldSchema.Length;
            }

            StringBuilder sb = new StringBuilder();
            string template;

            sb.Append("<fieldset class=\"rdfFieldset rdfBorders\">");

            sb.AppendLine("<legend class=\"rdfLegend\">Insert</legend>");

            if (fieldCnt > 0)
            {
                foreach (IDataSourceFieldSchema field in fldSchema)
                {

                    // Identity fields get no row at all, so the identity checks further down see
                    // only non-identity fields.
                    if (field.Identity) continue;

                    sb.AppendLine("<div class=\"rdfRow\">");

                    string fldName = field.Name;

                    string extraAttributes;

                    if (isDynamic || field.Identity || field.PrimaryKey)
                    {
                        extraAttributes = string.Empty;
                    }
                    else
                    {
                        if (field.DataType == typeof(System.Boolean))
                        {
                            extraAttributes = " AssociatedControlID=\"{0}CheckBox\" ";
                        }
                        else
                        {
                            extraAttributes = " AssociatedControlID=\"{0}TextBox\" ";
                        }

                    }

                    if (!string.IsNullOrEmpty(extraAttributes))
                    {
                        extraAttributes = String.Format(extraAttributes, GetFieldDerivedID(fldName));
                    }

                    // Same caption label as in the edit template, with the association computed
                    // the same way.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<asp:Label runat=\"server\" ID=\"{2}Label2\" CssClass=\"" + LabelClass + "\" Text=\"{0}\"{1}></asp:Label>", fldName, extraAttributes, GetFieldDerivedID(fldName));

                    if (isDynamic)
                    {
                        if (field.Identity)
                        {
                            sb.Append("&nbsp;");
                        }
                        else
                        {
                            // The Insert validation group limits validation to the insert controls
                            // when this form posts.
                            sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"Insert\" ValidationGroup=\"Insert\" runat=\"server\" />", fldName));
                        }
                    }
                    else
                    {
                        if (field.Identity)
                        {
                            sb.Append("&nbsp;");
                        }
                        else if (field.PrimaryKey)
                        {
                            // A non-identity primary key is entered like any other text field on
                            // insert.
                            sb.Append(GetTextBox(fldName, field.DataType));
                        }
                        else if (field.DataType == typeof(System.Boolean))
                        {
                            // Booleans use a Bind expression here too, so the checkbox value is
                            // collected on insert.
                            sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:CheckBox Checked='<%# {1} %>' runat=\"server\" id=\"{2}CheckBox\" />", fldName, CreateBindExpression(fldName, string.Empty), GetFieldDerivedID(fldName)));
                        }
                        else
                        {
                            sb.Append(GetTextBox(fldName, field.DataType));
                        }
                    }
                    sb.AppendLine("</div>");
                }
            }

            sb.AppendLine("<div class=\"rdfCommandButtons\"><hr class=\"rdfHr\" />");

            // The command name is PerformInsert and the label is Insert; the second button
            // cancels.
            sb.Append(GetButtonString("PerformInsert", "Insert", true));

            sb.Append(GetButtonString("Cancel", "Cancel", false));

            sb.Append(Environment.NewLine);
            sb.AppendLine("</div>");
            sb.Append("</fieldset>");

            template = sb.ToString();
            return ControlParser.ParseTemplate(DesignerHost, template);
        }

        /// <summary>
        /// Produces a read-only "View" fieldset covering every field, identity and key fields
        /// included, followed by Insert, Edit and Delete buttons.
        /// </summary>
        protected override ITemplate CreateItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic)
        {
            StringBuilder sb = new StringBuilder();
            string template;
            sb.Append("<fieldset class=\"rdfFieldset rdfBorders\">");
            sb.AppendLine("<legend class=\"rdfLegend\">View</legend>");

            IDataSourceFieldSchema[] fldSchema = FieldSchema;
            // With no schema, the fieldset holds only the legend and the command buttons.
            if (fldSchema != null && fldSchema.Length != 0)
            {
                foreach (IDataSourceFieldSchema field in fldSchema)
                {
                    string fldName = field.Name;

                    // The row div is opened with Append rather than AppendLine, which changes only
                    // the whitespace in the markup.
                    sb.Append("<div class=\"rdfRow\">");

                    string extraAttributes = string.Empty;

                    // In the view template only boolean fields get an association, since a
                    // checkbox is the only control here a label can target; under Dynamic Data
                    // there is none.
                    if (!isDynamic && field.DataType == typeof(System.Boolean))
                    {
                        extraAttributes = " AssociatedControlID=\"{0}CheckBox\" ";
                    }

                    if (!string.IsNullOrEmpty(extraAttributes))
                    {
                        extraAttributes = String.Format(extraAttributes, GetFieldDerivedID(fldName));
                    }

                    sb.AppendFormat(CultureInfo.InvariantCulture, "<asp:Label runat=\"server\" ID=\"{2}Label2\" CssClass=\"" + LabelClass + "\" Text=\"{0}\"{1}></asp:Label>", fldName, extraAttributes, GetFieldDerivedID(fldName));

                    if (isDynamic)
                    {
                        // Every field renders in ReadOnly mode under Dynamic Data, whatever its
                        // key status.
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:DynamicControl DataField=\"{0}\" Mode=\"{1}\" runat=\"server\" />", fldName, "ReadOnly"));
                    }
                    else
                    {
                        if (field.DataType == typeof(System.Boolean))
                        {
                            // BoolItemTemplateStringNoLabel is an inherited format string filled
                            // with the same three arguments as the other value controls: name,
                            // Eval expression and derived ID.
                            sb.Append(String.Format(CultureInfo.InvariantCulture, BoolItemTemplateStringNoLabel, fldName, CreateEvalExpression(fldName, string.Empty), GetFieldDerivedID(fldName)));
                        }
                        else
                        {
                            // Non-boolean values are displayed through Eval in a label whose ID
                            // ends in "Label1".
                            sb.Append(String.Format(CultureInfo.InvariantCulture, "<asp:Label CssClass=\"rdfFieldValue\" Text='<%# {1} %>' runat=\"server\" id=\"{2}Label1\" />", fldName, CreateEvalExpression(fldName, string.Empty), GetFieldDerivedID(fldName)));
                        }
                    }
                    sb.AppendLine("</div>");
                }
            }

            sb.Append("<div class=\"rdfCommandButtons\"> <hr class=\"rdfHr\" />");

            // These buttons use the two-argument GetButtonString form, unlike the edit and insert
            // templates.
            sb.Append(GetButtonString("InitInsert", "Insert"));

            sb.Append(GetButtonString("Edit", "Edit"));

            sb.Append(GetButtonString("Delete", "Delete"));

            sb.Append("</div>");
            sb.Append("</fieldset>");

            template = sb.ToString();
            return ControlParser.ParseTemplate(DesignerHost, template);
        }
        /// <summary>
        /// Returns the wrapper class set by the constructor for the chosen layout name.
        /// </summary>
        protected override string CustomCssClass()
        {
            return WrapperClass;
        }
        /// <summary>
        /// When RenderWrapper is false, this template writes its own outer div carrying the
        /// RadDataForm, skin and layout classes and closes it at the end; when true, only the inner
        /// content is produced.
        /// </summary>
        protected override ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool RenderWrapper)
        {
            StringBuilder sb = new StringBuilder();
            string template;

            if (!RenderWrapper)
            {
                // The skin class is added only for a non-empty skin name. For skin "Foo" on the
                // default layout the result is class="RadDataForm RadDataForm_Foo rdfLeftAligned
                // rdfNoFieldHint".
                sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "<div class=\"RadDataForm{0} " + WrapperClass + "\">", string.IsNullOrEmpty(skinName) ? string.Empty : " RadDataForm_" + skinName));
            }
            // The placeholder ID comes from DataForm.ItemPlaceholderID, not from the
            // itemPlaceholderID parameter.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div runat=\"server\" ID=\"{0}\"></div>", DataForm.ItemPlaceholderID);
            // PagerClass carries rdfPagerRight only for the RightAligned layout.
            sb.AppendLine("<div class=\"" + PagerClass + "\"> <span>");
            // Lightweight mode emits RadButtons with icon classes. Classic mode emits plain
            // asp:Buttons with a single-space text and CSS classes. In both modes the IDs are
            // btnFirst, btnPrev, btnNext and btnLast, each with CommandName Page and arguments
            // First, Prev, Next and Last.
            if (IsLightweight)
            {
                // The Skin attribute is left out when CurrentSkinName is empty or "Default"; for
                // "Foo" the text inserted is Skin = "Foo".
                sb.AppendLine(String.Format("<telerik:RadButton runat=\"server\" ID=\"btnFirst\" {0} RenderMode=\"Lightweight\" CommandName=\"Page\" CommandArgument=\"First\" ToolTip=\"First\" CssClass=\"rdfActionButton rdfPageFirst\"><Icon PrimaryIconCssClass=\"rdfIcon rdfPageFirstIcon\" /></telerik:RadButton>", string.IsNullOrEmpty(CurrentSkinName) || CurrentSkinName == "Default" ? string.Empty : string.Format("Skin = \"{0}\"", CurrentSkinName)));
                sb.AppendLine(String.Format("<telerik:RadButton runat=\"server\" ID=\"btnPrev\" {0} RenderMode=\"Lightweight\" CommandName=\"Page\" CommandArgument=\"Prev\" ToolTip=\"Previous\" CssClass=\"rdfActionButton rdfPagePrev\"><Icon PrimaryIconCssClass=\"rdfIcon rdfPagePrevIcon\" /></telerik:RadButton>", string.IsNullOrEmpty(CurrentSkinName) || CurrentSkinName == "Default" ? string.Empty : string.Format("Skin = \"{0}\"", CurrentSkinName)));
            }
            else
            {
                sb.AppendLine("<asp:Button runat=\"server\" ID=\"btnFirst\" CssClass=\"rdfFirst\" CommandName=\"Page\" CommandArgument=\"First\" ToolTip=\"First\" Text=\" \" />");
                sb.AppendLine("<asp:Button runat=\"server\" ID=\"btnPrev\" CssClass=\"rdfPrev\" CommandName=\"Page\" CommandArgument=\"Prev\" ToolTip=\"Previous\" Text=\" \" />");
            }
            sb.AppendLine("</span> <span>");
            // The same lightweight test is repeated for the second span holding the Next and Last
            // buttons.
            if (IsLightweight)
            {
                sb.AppendLine(String.Format("<telerik:RadButton runat=\"server\" ID=\"btnNext\" {0} RenderMode=\"Lightweight\" CommandName=\"Page\" CommandArgument=\"Next\" ToolTip=\"Next\" CssClass=\"rdfActionButton rdfPageNext\"><Icon PrimaryIconCssClass=\"rdfIcon rdfPageNextIcon\" /></telerik:RadButton>", string.IsNullOrEmpty(CurrentSkinName) || CurrentSkinName == "Default" ? string.Empty : string.Format("Skin = \"{0}\"", CurrentSkinName)));
                sb.AppendLine(String.Format("<telerik:RadButton runat=\"server\" ID=\"btnLast\" {0} RenderMode=\"Lightweight\" CommandName=\"Page\" CommandArgument=\"Last\" ToolTip=\"Last\" CssClass=\"rdfActionButton rdfPageLast\"><Icon PrimaryIconCssClass=\"rdfIcon rdfPageLastIcon\" /></telerik:RadButton>", string.IsNullOrEmpty(CurrentSkinName) || CurrentSkinName == "Default" ? string.Empty : string.Format("Skin = \"{0}\"", CurrentSkinName)));
            }
            else
            {

                sb.AppendLine("<asp:Button runat=\"server\" ID=\"btnNext\" CssClass=\"rdfNext\" CommandName=\"Page\" CommandArgument=\"Next\" ToolTip=\"Next\" Text=\" \" />");
                sb.AppendLine("<asp:Button runat=\"server\" ID=\"btnLast\" CssClass=\"rdfLast\" CommandName=\"Page\" CommandArgument=\"Last\" ToolTip=\"Last\" Text=\" \" />");
            }
            sb.AppendLine("</span> </div>");

            // When a DataPager is configured, its persisted markup is appended after the built-in
            // pager div.
            if (DataPager != null)
            {
                sb.Append(ControlPersister.PersistControl(DataPager, DesignerHost));
            }

            // The shared calendar markup goes inside the wrapper, before the closing div.
            AddSharedCalendar(sb);

            // This check must stay in step with the opening check, or the generated div tags would
            // not balance.
            if (!RenderWrapper)
            {
                sb.AppendLine("</div>");
            }
            template = sb.ToString();
            return ControlParser.ParseTemplate(DesignerHost, template);
        }

    }
}
