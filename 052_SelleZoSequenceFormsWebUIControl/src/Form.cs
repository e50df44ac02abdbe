using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// A FormView whose item, edit and insert templates fall back to one ContentTemplate. It edits
    /// unless ReadOnly is set, and switches to insert when bound to an empty collection. It can
    /// collect values from FormPart children only, and can render the data row contents without the
    /// table.
    /// </summary>
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.FormDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ToolboxBitmap(typeof(Form), "Toolbox.FormView.png")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.FormDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class Form : FormView
    {
        private ITemplate contentTemplate;

        public Form()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Web.UI.ITemplate"></see> for the content of the control.
        /// </summary>
        /// <value></value>
        /// <returns>The <see cref="T:System.Web.UI.ITemplate"></see> that contains the custom content item of the <see cref="T:System.Web.UI.WebControls.FormView"></see> control. The default value is null.</returns>
        /// <exception cref="T:System.InvalidOperationException">The templated control does not support templates.</exception>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(FormView), BindingDirection.TwoWay)]
        public ITemplate ContentTemplate
        {
            get { return this.contentTemplate; }
            set
            {
                this.contentTemplate = value;
            }
        }

        /// <summary>
        /// Gets the mode of the <see cref="T:System.Web.UI.WebControls.FormView"></see> control when it is first initialized.
        /// </summary>
        /// <value></value>
        /// <returns>One of the <see cref="T:System.Web.UI.WebControls.FormViewMode"></see> values. The default is Edit.</returns>
        [DefaultValue(FormViewMode.Edit)]
        [Browsable(false)]
        public override FormViewMode DefaultMode
        {
            // The mode comes only from ReadOnly, and the setter discards its value, so setting
            // DefaultMode in markup has no effect.
            get
            {
                if (this.ReadOnly)
                {
                    return FormViewMode.ReadOnly;
                }
                return FormViewMode.Edit;
            }
            set
            {
                // Ignored
            }
        }

        /// <summary>
        /// Gets or sets a template that defines the read-only content of an item in the FormView control.
        /// </summary>
        /// <returns>An object that implements the <see cref="T:System.Web.UI.ITemplate"></see> interface that defines read-only content of an item.</returns>
        [TemplateContainer(typeof(Form), BindingDirection.TwoWay)]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ITemplate ItemTemplate
        {
            get { return base.ItemTemplate; }
            set { base.ItemTemplate = value; }
        }

        /// <summary>
        /// Gets or sets a template that defines the editable content of an item in the FormView control.
        /// </summary>
        /// <returns>An object that implements the <see cref="T:System.Web.UI.ITemplate"></see> interface that defines editable content of an item.</returns>
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ITemplate EditItemTemplate
        {
            get { return base.EditItemTemplate; }
            set { base.EditItemTemplate = value; }
        }

        /// <summary>
        /// Gets or sets a template that defines the insert content of an item in the FormView control.
        /// </summary>
        /// <returns>An object that implements the <see cref="T:System.Web.UI.ITemplate"></see> interface that defines insert content of an item.</returns>
        [TemplateContainer(typeof(Form), BindingDirection.TwoWay)]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ITemplate InsertItemTemplate
        {
            get { return base.InsertItemTemplate; }
            set { base.InsertItemTemplate = value; }
        }

        /// <summary>
        /// Gets or sets a template that defines the content to display when no data records are available in the FormView control.
        /// </summary>
        /// <returns>An object that implements the <see cref="T:System.Web.UI.ITemplate"></see> interface that defines the template that is displayed when no data is available for the FormView control.</returns>
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ITemplate EmptyDataTemplate
        {
            get { return base.EmptyDataTemplate; }
            set { base.EmptyDataTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the object that defines the contents of the pager row in the FormView control.
        /// </summary>
        /// <returns>The <see cref="T:System.Web.UI.ITemplate"></see> that defines the contents of the pager row.</returns>
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ITemplate PagerTemplate
        {
            get { return base.PagerTemplate; }
            set { base.PagerTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the object that defines the contents of the footer row in the FormView control.
        /// </summary>
        /// <returns>The <see cref="T:System.Web.UI.ITemplate"></see> that defines the content of the footer row in the FormView control.</returns>
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ITemplate FooterTemplate
        {
            get { return base.FooterTemplate; }
            set { base.FooterTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the object that defines the contents of the header row in the FormView control.
        /// </summary>
        /// <returns>The <see cref="T:System.Web.UI.ITemplate"></see> that defines the content of the header row in the FormView control.</returns>
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ITemplate HeaderTemplate
        {
            get { return base.HeaderTemplate; }
            set { base.HeaderTemplate = value; }
        }

        /// <summary>
        /// An unset width reads as 500px, not Unit.Empty, so PrepareControlHierarchy copies 500px
        /// onto the table unless a width is given.
        /// </summary>
        [UnitDefaultValue(500d, UnitType.Pixel)]
        public override Unit Width
        {
            get
            {
                Unit width = base.Width;
                if (width == Unit.Empty)
                {
                    width = Unit.Pixel(500);
                }
                return width;
            }
            set { base.Width = value; }
        }

        /// <summary>
        /// An unset height reads as 400px, so the rendered table gets 400px unless a height is
        /// given.
        /// </summary>
        [UnitDefaultValue(400d, UnitType.Pixel)]
        public override Unit Height
        {
            get
            {
                Unit height = base.Height;
                if (height == Unit.Empty)
                {
                    height = Unit.Pixel(400);
                }
                return height;
            }
            set { base.Height = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether inputs are disabled.
        /// </summary>
        /// <returns>true if inputs are disabled; otherwise false. The default is false</returns>
        /// <exception cref="T:System.ArgumentException">The control does not support read-only mode.</exception>
        [Themeable(false)]
        [DefaultValue(false)]
        [Bindable(true)]
        [RsCategory("CmCategoryBehavior")]
        public virtual bool ReadOnly
        {
            get
            {
                object value = this.ViewState["ReadOnly"];
                return (value != null) && ((bool)value);
            }
            set
            {
                // Assigning the current value leaves ViewState alone. After initialisation a
                // change asks for a rebind, because DefaultMode and the empty-data insert switch
                // both depend on this flag.
                if (ReadOnly != value)
                {
                    this.ViewState["ReadOnly"] = value;

                    if (this.Initialized)
                    {
                        this.RequiresDataBinding = true;
                    }
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        public virtual bool EnablePartialBinding
        {
            get
            {
                object value = this.ViewState["EnablePartialBinding"];
                return (value != null) && ((bool)value);
            }
            set
            {
                // A change after initialisation asks for a rebind. ExtractRowValues reads the flag
                // at extraction time.
                if (EnablePartialBinding != value)
                {
                    this.ViewState["EnablePartialBinding"] = value;

                    if (this.Initialized)
                    {
                        this.RequiresDataBinding = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Specifies how the form is rendered on a page.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [BasicUIBrowsable(true)]
        public virtual FormRenderMode RenderMode
        {
            // Without a stored value the form renders as a table.
            get
            {
                object value = ViewState["RenderMode"];

                if (value != null)
                {
                    return (FormRenderMode)value;
                }

                return FormRenderMode.Table;
            }
            set
            {
                ViewState["RenderMode"] = value;
            }
        }

        /// <summary>
        /// Builds a designer preview without binding data. It has the configured pager, header and
        /// footer rows plus one empty edit row whose cell is designer region "0".
        /// </summary>
        internal void RenderDesigntimeContent(HtmlTextWriter writer, string designerRegionName)
        {
            // Drop earlier children and the pending bind so the base class does not rebuild this
            // hierarchy during Render.
            this.Controls.Clear();
            this.RequiresDataBinding = false;
            int index = 1;
            PagerSettings pagerSettings = this.PagerSettings;
            bool allowPaging = this.AllowPaging;
            PagedDataSource dataSource = new PagedDataSource();
            dataSource.CurrentPageIndex = this.PageIndex;
            // One record per page with a virtual count of 2 gives two pages. The pager then draws
            // page buttons even though the data source is empty.
            dataSource.PageSize = 1;
            dataSource.AllowPaging = allowPaging;
            dataSource.AllowCustomPaging = false;
            dataSource.AllowServerPaging = true;
            dataSource.VirtualCount = 2;
            dataSource.DataSource = new object[0];
            Table renderingContainer = this.CreateTable();
            TableRowCollection rows = renderingContainer.Rows;
            this.Controls.Add(renderingContainer);
            // The top pager appears for Top or TopAndBottom, the bottom one for Bottom or
            // TopAndBottom.
            if (allowPaging && pagerSettings.Visible && (pagerSettings.Position == PagerPosition.Top || this.PagerSettings.Position == PagerPosition.TopAndBottom))
            {
                FormViewRow row = this.CreateRow(index, DataControlRowType.Pager, DataControlRowState.Normal);
                this.InitializePager(row, dataSource);
                rows.Add(row);
            }
            if (this.HeaderTemplate != null || this.HeaderText.Length != 0)
            {
                FormViewRow row = this.CreateRow(index, DataControlRowType.Header, DataControlRowState.Normal);
                this.InitializeRow(row);
                rows.Add(row);
            }

            FormViewRow dataRow = this.CreateRow(index, DataControlRowType.DataRow, DataControlRowState.Edit);
            TableCell cell;

            cell = new TableCell();
            cell.ColumnSpan = 2;
            // This attribute marks the cell as the editable designer region with index 0.
            cell.Attributes.Add(designerRegionName, "0");
            dataRow.Cells.Add(cell);
            
            rows.Add(dataRow);

            if (this.FooterTemplate != null || this.FooterText.Length != 0)
            {
                FormViewRow row = this.CreateRow(index, DataControlRowType.Footer, DataControlRowState.Normal);
                this.InitializeRow(row);
                rows.Add(row);
            }
            if (allowPaging && pagerSettings.Visible && (pagerSettings.Position == PagerPosition.Bottom || this.PagerSettings.Position == PagerPosition.TopAndBottom))
            {
                FormViewRow row = this.CreateRow(index, DataControlRowType.Pager, DataControlRowState.Normal);
                this.InitializePager(row, dataSource);
                rows.Add(row);
            }

            FormRenderMode renderMode = this.RenderMode;

            // PlaceHolder rendering writes only the controls inside data-row cells, and the
            // preview cell has none. The div carries the region attribute and a minimum height so
            // the region stays visible.
            if (renderMode == FormRenderMode.PlaceHolder)
            {
                // wrap controls or style div to get min-height on FormPart placeholders
                writer.Write("<div style=\"min-height: 40px;\" " + designerRegionName + "=\"0\">");
            }

            this.Render(writer);

            if (renderMode == FormRenderMode.PlaceHolder)
            {
                writer.Write("</div>");
            }
        }

        /// <summary>
        /// Any of the item, edit or insert templates left unset is filled from ContentTemplate, so
        /// one template serves all three modes. This runs before base.OnInit so the templates are
        /// in place when the base class initialises.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (this.ItemTemplate == null)
            {
                this.ItemTemplate = this.ContentTemplate;
            }
            if (this.EditItemTemplate == null)
            {
                this.EditItemTemplate = this.ContentTemplate;
            }
            if (this.InsertItemTemplate == null)
            {
                this.InsertItemTemplate = this.ContentTemplate;
            }
            base.OnInit(e);
        }
        
        /// <summary>
        /// Determines whether the event for the <see cref="T:System.Web.UI.WebControls.FormView"></see> control is passed up to the page.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        /// <returns>true if the event was cancelled; otherwise false.</returns>
        protected override bool OnBubbleEvent(object source, EventArgs e)
        {
            // An "Upsert" command, matched case-insensitively, is re-raised as "Insert" in insert
            // mode or "Update" in edit mode. It keeps the button and the command argument. In
            // read-only mode, or when the source is not a button control, it bubbles unchanged.
            FormViewCommandEventArgs commandEvent = e as FormViewCommandEventArgs;
            if (commandEvent != null)
            {
                IButtonControl buttonControl = commandEvent.CommandSource as IButtonControl;

                if (buttonControl != null)
                {
                    string commandName = commandEvent.CommandName;

                    if (String.Compare("Upsert", commandName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (String.Compare(this.CurrentMode.ToString(), "Insert", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return base.OnBubbleEvent(source, new FormViewCommandEventArgs(buttonControl, new CommandEventArgs("Insert", commandEvent.CommandArgument)));
                        }
                        if (String.Compare(CurrentMode.ToString(), "Edit", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return base.OnBubbleEvent(source, new FormViewCommandEventArgs(buttonControl, new CommandEventArgs("Update", commandEvent.CommandArgument)));
                        }
                    }
                }
            }

            return base.OnBubbleEvent(source, e);
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            // An empty collection switches an editable form to insert mode before binding, so the
            // insert template is used. An enumerable that is not an ICollection never triggers
            // this, even when it yields nothing.
            ICollection collection = data as ICollection;
            if ((collection != null) && (collection.Count == 0))
            {
                if (!ReadOnly)
                {
                    this.ChangeMode(FormViewMode.Insert);
                }
            }

            base.PerformDataBinding(data);
            // ChangeMode can mark the control for rebinding. Clearing the flag after binding makes
            // this bind the final one for the request.
            this.RequiresDataBinding = false;
        }
        
        /// <summary>
        /// Fills layout defaults only where nothing is set. The table gets Width and Height
        /// (500x400 when unset), header, footer and pager rows get 20px, and data rows are
        /// top-aligned. With children present, the first child is cast to Table.
        /// </summary>
        protected override void PrepareControlHierarchy()
        {
            base.PrepareControlHierarchy();

            if (this.Controls.Count == 0)
            {
                return;
            }

            Table table = (Table)this.Controls[0];
            if (table.Width == Unit.Empty)
            {
                table.Width = Width;
            }
            if (table.Height == Unit.Empty)
            {
                table.Height = Height;
            }

            foreach (FormViewRow row in table.Rows)
            {
                TableItemStyle style = row.ControlStyle as TableItemStyle;
                if (style != null)
                {
                    switch (row.RowType)
                    {
                        case DataControlRowType.Header:
                        case DataControlRowType.Footer:
                        case DataControlRowType.Pager:
                            if (style.Height == Unit.Empty)
                            {
                                style.Height = Unit.Pixel(20);
                            }
                            break;
                        case DataControlRowType.DataRow:
                            if (style.VerticalAlign == VerticalAlign.NotSet)
                            {
                                style.VerticalAlign = VerticalAlign.Top;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A data source change with a pending rebind returns the form to DefaultMode. A form put
        /// into insert mode by empty data thus goes back to edit or read-only. Design mode keeps
        /// its current mode.
        /// </summary>
        protected override void OnDataSourceViewChanged(object sender, EventArgs e)
        {
            base.OnDataSourceViewChanged(sender, e);

            if (this.RequiresDataBinding && (this.CurrentMode != this.DefaultMode))
            {
                if (!this.DesignMode)
                {
                    this.ChangeMode(this.DefaultMode);
                }
            }
        }

        /// <summary>
        /// With partial binding, values come only from FormPart children instead of the base
        /// extraction.
        /// </summary>
        protected override void ExtractRowValues(IOrderedDictionary fieldValues, bool includeKeys)
        {
            if (this.EnablePartialBinding)
            {
                this.PartialExtractRowValues(fieldValues, includeKeys);
            }
            else
            {
                base.ExtractRowValues(fieldValues, includeKeys);
            }
        }

        /// <summary>
        /// PlaceHolder rendering emits no table, header, footer or pager markup, and no table
        /// styles. Only the controls in the first cell of data and empty-data rows are written.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            FormRenderMode renderMode = this.RenderMode;
            if (renderMode == FormRenderMode.PlaceHolder)
            {
                if (this.Controls.Count >= 1)
                {
                    Table table = (Table)this.Controls[0];
                    
                    foreach (FormViewRow row in table.Rows)
                    {
                        if (row.RowType == DataControlRowType.DataRow || row.RowType == DataControlRowType.EmptyDataRow)
                        {
                            if (row.Cells.Count > 0)
                            {
                                foreach (Control ctrl in row.Cells[0].Controls)
                                {
                                    ctrl.RenderControl(writer);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                base.Render(writer);
            }
        }

        #region Private Methods

        /// <summary>
        /// With a null dictionary nothing is extracted.
        /// </summary>
        private void PartialExtractRowValues(IOrderedDictionary fieldValues, bool includeKeys)
        {
            if (fieldValues != null)
            {
                PartialExtractRowValuesRecursive(this, fieldValues, includeKeys, this.DataKeyNames);
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Each branch stops at the first FormPart it meets. Controls outside every FormPart
        /// contribute nothing, and templates of FormParts nested in another FormPart are not
        /// extracted.
        /// </summary>
        private static void PartialExtractRowValuesRecursive(Control container, IOrderedDictionary fieldValues, bool includeKeys, String[] dataKeyNames)
        {
            FormPart FormPart = container as FormPart;
            if (FormPart != null)
            {
                PartialExtractRowValues(FormPart, fieldValues, includeKeys, dataKeyNames);
            }
            else
            {
                foreach (Control currentControl in container.Controls)
                {
                    PartialExtractRowValuesRecursive(currentControl, fieldValues, includeKeys, dataKeyNames);
                }
            }
        }

        /// <summary>
        /// Values from IBindableControl descendants are added first. Two-way values from the part's
        /// template follow and overwrite equal keys. Key fields from the template are skipped
        /// unless includeKeys is true.
        /// </summary>
        private static void PartialExtractRowValues(FormPart FormPart, IOrderedDictionary fieldValues, bool includeKeys, String[] dataKeyNames)
        {
            ExtractValuesFromBindableControlsRecursive(FormPart, fieldValues);

            IBindableTemplate bindableTemplate = FormPart.ContentTemplate as IBindableTemplate;
            if (bindableTemplate != null)
            {
                foreach (DictionaryEntry item in bindableTemplate.ExtractValues(FormPart))
                {
                    if (includeKeys || Array.IndexOf(dataKeyNames, item.Key) == -1)
                    {
                        fieldValues[item.Key] = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The container itself is checked before its descendants, and the walk continues below
        /// bindable controls, so nested bindable controls also write their values.
        /// </summary>
        internal static void ExtractValuesFromBindableControlsRecursive(Control container, IOrderedDictionary fieldValues)
        {
            IBindableControl bindableControl = container as IBindableControl;
            if (bindableControl != null)
            {
                bindableControl.ExtractValues(fieldValues);
            }
            foreach (Control currentControl in container.Controls)
            {
                ExtractValuesFromBindableControlsRecursive(currentControl, fieldValues);
            }
        }

        #endregion
    }
}
