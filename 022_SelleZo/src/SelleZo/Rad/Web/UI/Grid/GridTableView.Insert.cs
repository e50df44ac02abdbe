using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Insert mode and the parent row of a detail table. Used by 039's role and recipient
    /// grids and the directory connection wizard's nested grid.
    /// </summary>
    public partial class GridTableView
    {
        /// <summary>Whether the items being made are bound to their records (not so when rebuilt on a postback).</summary>
        private bool bindItems = true;

        /// <summary>The row of the parent table this detail table belongs to; null for the master table.</summary>
        public GridDataItem ParentItem { get; internal set; }

        /// <summary>Shows the table's insert row: sets it in insert mode and binds it again.</summary>
        public void InsertItem()
        {
            IsItemInserted = true;
            Rebind();
        }

        /// <summary>Shows the table's insert row for the given new record.</summary>
        public void InsertItem(object dataItem)
        {
            InsertDataItem = dataItem;
            InsertItem();
        }

        /// <summary>The record the insert row was opened for; null when none was given.</summary>
        internal object InsertDataItem { get; private set; }

        /// <summary>
        /// Adds the insert row below the items, made (and bound to the new record) as a data item is; where the view edits
        /// in a form template, the insert form.
        /// </summary>
        private void AddInsertItem(GridColumn[] columnsToRender)
        {
            if (HasFormTemplate)
            {
                GridEditFormInsertItem form = CreateGridEditFormInsertItem(this);
                form.DataItem = InsertDataItem;
                AddFormItem(form, columnsToRender, gridTable.Controls);
                return;
            }
            GridDataInsertItem item = new GridDataInsertItem(this);
            item.DataItem = InsertDataItem;
            item.EditFormItem = item;
            item.TableSection = TableRowSection.TableBody;
            item.Initialize(columnsToRender);
            gridTable.Rows.Add(item);
            allItems.Add(item);
            if (OwnerGrid != null)
            {
                OwnerGrid.OnItemCreated(new GridItemEventArgs(item));
            }
            if (bindItems)
            {
                item.DataBind();
                if (OwnerGrid != null)
                {
                    OwnerGrid.OnItemDataBound(new GridItemEventArgs(item));
                }
            }
        }

        /// <summary>
        /// On a postback the view makes again the items (and the insert row) of its last binding,
        /// unbound, so that their controls take their state and raise their events.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            object count = ViewState["ItemCount"];
            if (count != null && allItems.Count == 0)
            {
                EnsureChildControls();
                CreateChildControls(new object[(int)count], false);
                bindItems = true;
            }
        }
    }

    /// <summary>The insert row of a view that edits in place: a data item in edit mode with no record index.</summary>
    public class GridDataInsertItem : GridDataItem, IGridInsertItem
    {
        public GridDataInsertItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.EditItem)
        {
        }

        public override bool IsInEditMode
        {
            get { return true; }
        }
    }
}
