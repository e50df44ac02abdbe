using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A column of a grid table view: its header, its cells and its filter state.
    /// </summary>
    public abstract partial class GridColumn : ICloneable
    {
        private string uniqueName;
        private TableItemStyle headerStyle;
        private TableItemStyle itemStyle;

        protected GridColumn()
        {
            Visible = true;
            Display = true;
            Resizable = true;
            Reorderable = true;
            Selectable = true;
            Groupable = true;
            ShowFilterIcon = true;
            FilterListOptions = "VaryByDataType";
            AllowFiltering = true;
        }

        public virtual string UniqueName
        {
            get { return string.IsNullOrEmpty(uniqueName) ? GetDefaultUniqueName() : uniqueName; }
            set { uniqueName = value; }
        }

        /// <summary>The header's text when no HeaderText is set: bound columns show their data field.</summary>
        protected virtual string GetDefaultHeaderText()
        {
            return string.Empty;
        }

        /// <summary>Name used when none is set: bound columns use their data field.</summary>
        protected virtual string GetDefaultUniqueName()
        {
            return GetType().Name + (Owner == null ? 0 : Owner.Columns.IndexOf(this));
        }

        public string HeaderText { get; set; }
        /// <summary>The tooltip of the column's header cell.</summary>
        public string HeaderTooltip { get; set; }
        /// <summary>Whether the column takes part in filtering by column; true unless set otherwise.</summary>
        public bool AllowFiltering { get; set; }
        public string FooterText { get; set; }
        public bool Visible { get; set; }
        public bool Display { get; set; }
        public bool Resizable { get; set; }
        public bool Reorderable { get; set; }
        public bool Selectable { get; set; }
        public virtual bool Groupable { get; set; }
        public bool ShowFilterIcon { get; set; }
        public string ColumnGroupName { get; set; }
        public string SortExpression { get; set; }
        public string DataTypeName { get; set; }
        public int SelectedCellsCount { get; set; }
        public string FilterListOptions { get; set; }
        public GridKnownFunction CurrentFilterFunction { get; set; }
        public string CurrentFilterValue { get; set; }
        public GridKnownFunction AndCurrentFilterFunction { get; set; }
        public string AndCurrentFilterValue { get; set; }
        public GridAutoPostReloadFunction AutoPostBackFilterFunction { get; set; }
        public string FilterCheckListWebServiceMethod { get; set; }
        public bool FilterCheckListEnableLoadOnDemand { get; set; }
        public string[] ListOfFilterValues { get; set; }
        public int? FilterDelay { get; set; }
        internal bool TriggeredFilterCommand { get; set; }

        /// <summary>The type name of the column, e.g. "GridBoundColumn".</summary>
        public string ColumnType
        {
            get { return GetType().Name; }
        }

        [Browsable(false)]
        public GridTableView Owner { get; internal set; }

        public TableItemStyle HeaderStyle
        {
            get { return headerStyle ?? (headerStyle = new TableItemStyle()); }
        }

        public TableItemStyle ItemStyle
        {
            get { return itemStyle ?? (itemStyle = new TableItemStyle()); }
        }

        public virtual string GetSortExpression()
        {
            return SortExpression;
        }

        /// <summary>The value the filter cell of this column holds.</summary>
        internal void SetCurrentFilterValueFromFilterCommand(string value)
        {
            CurrentFilterValue = value;
        }

        internal void SetCurrentFilterValueToControlInternal(TableCell filterCell)
        {
            if (filterCell == null)
            {
                return;
            }
            foreach (Control control in filterCell.Controls)
            {
                ITextControl text = control as ITextControl;
                if (text != null)
                {
                    text.Text = CurrentFilterValue;
                    return;
                }
            }
        }

        /// <summary>
        /// Fills a cell of this column for the given row: the header text in the header, the
        /// row's value in data rows.
        /// </summary>
        public virtual void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            if (inItem is GridHeaderItem)
            {
                // The header's text is its first control: a link that sorts by the column where the grid sorts, else a literal.
                string text = HttpUtility.HtmlEncode(HeaderText ?? GetDefaultHeaderText());
                string sortExpression = GetSortExpression();
                RadGrid grid = Owner == null ? null : Owner.OwnerGrid;
                cell.Controls.Add(grid != null && grid.AllowSorting && AllowSorting && !string.IsNullOrEmpty(sortExpression)
                    ? (Control)new LinkButton { Text = text, CommandName = RadGrid.SortCommandName, CommandArgument = sortExpression }
                    : new LiteralControl(text));
                cell.ToolTip = HeaderTooltip ?? string.Empty;
                cell.MergeStyle(HeaderStyle);
            }
            else if (inItem is GridDataItem)
            {
                cell.MergeStyle(ItemStyle);
            }
        }

        public virtual object Clone()
        {
            GridColumn clone = (GridColumn)MemberwiseClone();
            clone.Owner = null;
            clone.headerStyle = null;
            clone.itemStyle = null;
            clone.HeaderStyle.CopyFrom(HeaderStyle);
            clone.ItemStyle.CopyFrom(ItemStyle);
            return clone;
        }

        /// <summary>A copy of the column of the same runtime type, not yet in any table.</summary>
        public static GridColumn InheritanceSafeClone(GridColumn column)
        {
            return (GridColumn)column.Clone();
        }
    }
}
