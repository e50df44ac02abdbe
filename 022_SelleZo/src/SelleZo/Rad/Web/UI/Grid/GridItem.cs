using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A row of a grid table view; its cells follow the view's render columns.
    /// </summary>
    public class GridItem : TableRow, INamingContainer
    {
        private readonly Dictionary<string, TableCell> cellsByColumn = new Dictionary<string, TableCell>();

        public GridItem(GridTableView ownerTableView, int itemIndex, GridItemType itemType)
        {
            OwnerTableView = ownerTableView;
            ItemIndex = itemIndex;
            ItemType = itemType;
            Display = true;
        }

        public GridTableView OwnerTableView { get; private set; }
        public int ItemIndex { get; private set; }
        public GridItemType ItemType { get; private set; }
        public object DataItem { get; set; }
        public virtual bool Expanded { get; set; }

        /// <summary>Whether the row shows its editors: a data row set to Edit, and the insert row.</summary>
        public virtual bool IsInEditMode
        {
            get { return false; }
        }

        public bool Display { get; set; }
        public virtual bool Selected { get; set; }

        /// <summary>Whether the row is being edited.</summary>
        public bool Edit { get; set; }

        /// <summary>Index through the hierarchy: "2" in the master table, "2:0_1" below it.</summary>
        public string ItemIndexHierarchical
        {
            get
            {
                return string.IsNullOrEmpty(OwnerTableView.ParentItemIndexHierarchical)
                    ? ItemIndex.ToString()
                    : OwnerTableView.ParentItemIndexHierarchical + ":" + OwnerTableView.HierarchyIndex + "_" + ItemIndex;
            }
        }

        /// <summary>The cell of the column with the given unique name, or null.</summary>
        public TableCell this[string columnUniqueName]
        {
            get
            {
                TableCell cell;
                return cellsByColumn.TryGetValue(columnUniqueName, out cell) ? cell : null;
            }
        }

        internal void SetSelected(bool value)
        {
            Selected = value;
        }

        /// <summary>Builds one cell per render column, filled by the column.</summary>
        internal virtual void Initialize(GridColumn[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                TableCell cell = ItemType == GridItemType.Header ? new GridTableHeaderCell() : new TableCell();
                columns[i].InitializeCell(cell, i, this);
                if (!columns[i].Display)
                {
                    cell.Style[HtmlTextWriterStyle.Display] = "none";
                }
                cell.Visible = columns[i].Visible;
                cellsByColumn[columns[i].UniqueName] = cell;
                Cells.Add(cell);
            }
        }

        /// <summary>Raises the command through the owner table view to the grid.</summary>
        public virtual void FireCommandEvent(string commandName, object commandArgument)
        {
            GridCommandEventArgs args = new GridCommandEventArgs(this, this, new CommandEventArgs(commandName, commandArgument));
            RaiseBubbleEvent(this, args);
        }

        /// <summary>
        /// A command of a control in the item (a button's or a link's) goes on to the grid as the item's command.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs command = args as CommandEventArgs;
            if (command == null || args is GridCommandEventArgs)
            {
                return false;
            }
            RaiseBubbleEvent(this, new GridCommandEventArgs(this, source, command));
            return true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Display)
            {
                Style[HtmlTextWriterStyle.Display] = "none";
            }
            if (Selected)
            {
                CssClass = SkinnedControlHelper.FormatCssClass("rgSelectedRow", CssClass);
            }
            base.Render(writer);
        }
    }

    /// <summary>A row whose values can be edited.</summary>
    public class GridEditableItem : GridItem
    {
        public GridEditableItem(GridTableView ownerTableView, int itemIndex, GridItemType itemType)
            : base(ownerTableView, itemIndex, itemType)
        {
        }

        /// <summary>
        /// The value of the data key field <paramref name="keyName"/> (one of the table view's
        /// DataKeyNames) of the record the item is bound to; null when the item holds no record.
        /// </summary>
        public object GetDataKeyValue(string keyName)
        {
            if (DataItem != null)
            {
                return DataBinder.Eval(DataItem, keyName);
            }
            GridDataItem item = this as GridDataItem;
            return item != null && OwnerTableView != null ? OwnerTableView.GetSavedDataKeyValue(item, keyName) : null;
        }

        /// <summary>The editors of the row's editable columns.</summary>
        public GridEditManager EditManager
        {
            get { return new GridEditManager(this); }
        }

        /// <summary>
        /// Puts the values the row's editable columns hold into <paramref name="newValues"/>, by
        /// data field: the text of the cell's text box or the state of its check box.
        /// </summary>
        public void ExtractValues(System.Collections.IDictionary newValues)
        {
            foreach (GridColumn column in OwnerTableView.RenderColumns)
            {
                GridBoundColumn bound = column as GridBoundColumn;
                if (bound == null || bound.ReadOnly || string.IsNullOrEmpty(bound.DataField) || this[bound.UniqueName] == null)
                {
                    continue;
                }
                newValues[bound.DataField] = EditManager.GetCellValue(this[bound.UniqueName]);
            }
        }
    }

    /// <summary>The row a view inserts its new record from.</summary>
    public interface IGridInsertItem
    {
    }

    /// <summary>A row bound to one record of the data source.</summary>
    public class GridDataItem : GridEditableItem
    {
        public GridDataItem(GridTableView ownerTableView, int itemIndex, GridItemType itemType)
            : base(ownerTableView, itemIndex, itemType)
        {
        }

        /// <summary>The edit form row of this item; the item itself when editing in place.</summary>
        public GridEditableItem EditFormItem { get; internal set; }

        public override bool IsInEditMode
        {
            get { return Edit; }
        }
    }

    public class GridHeaderItem : GridItem
    {
        public GridHeaderItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.Header)
        {
        }

        /// <summary>Columns and column groups of a multi-row header, by cell; null when single-row.</summary>
        public List<object> MultiHeaderCells { get; internal set; }
    }

    public class GridCommandItem : GridItem
    {
        public GridCommandItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.CommandItem)
        {
        }
    }

    public class GridPagerItem : GridItem
    {
        public GridPagerItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.Pager)
        {
        }
    }

    public class GridFilteringItem : GridItem
    {
        public GridFilteringItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.FilteringItem)
        {
        }
    }

    public class GridGroupHeaderItem : GridItem
    {
        public GridGroupHeaderItem(GridTableView ownerTableView, int itemIndex)
            : base(ownerTableView, itemIndex, GridItemType.GroupHeader)
        {
            Expanded = true;
        }
    }

    /// <summary>
    /// The data items of a table view, found by position or by hierarchical index.
    /// </summary>
    public class GridDataItemCollection : IEnumerable<GridDataItem>
    {
        private readonly List<GridDataItem> items = new List<GridDataItem>();

        public int Count
        {
            get { return items.Count; }
        }

        public GridDataItem this[int index]
        {
            get { return items[index]; }
        }

        public GridDataItem this[string hierarchicalIndex]
        {
            get { return FindByHierarchyIndex(hierarchicalIndex) as GridDataItem; }
        }

        public GridItem FindByHierarchyIndex(string hierarchicalIndex)
        {
            foreach (GridDataItem item in items)
            {
                if (item.ItemIndexHierarchical == hierarchicalIndex)
                {
                    return item;
                }
            }
            return null;
        }

        internal void Add(GridDataItem item)
        {
            items.Add(item);
        }

        internal void AddRange(IEnumerable<GridDataItem> range)
        {
            items.AddRange(range);
        }

        internal void Clear()
        {
            items.Clear();
        }

        public IEnumerator<GridDataItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
