/*
 * Binds a hierarchical grid table view into the bound-control adapter model. It exposes the view's
 * data key names and data source settings, and it works out from any child control whether that
 * control sits in a read-only, edit or insert row. It also pushes pending inserts and edits back
 * through the table view. When built from a GridTableView, it creates and initializes an adapter
 * for each detail table with this adapter's bound control, so nested tables use the same base
 * machinery. After an insert or update it rebinds the view during PreRender.
 */
using SelleZo.Rad.Web.UI;

using System.Diagnostics.CodeAnalysis;

using System.Web.UI;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class GridTableViewAdapter : BoundControlAdapter
    {
        public GridTableViewAdapter(Control control) : base(control) { }

        /// <summary>
        /// Recurses down the hierarchy, since each detail table's adapter in turn builds adapters
        /// for its own detail tables.
        /// </summary>
        public GridTableViewAdapter(GridTableView control) : base(control)
        {
            foreach (GridTableView detailTable in control.DetailTables)
            {
                new GridTableViewAdapter(detailTable).Init(base.BoundControl);
            }
        }

        /// <summary>
        /// Virtual so a subclass can aim the data properties and update handling at a different
        /// table view than the wrapped control.
        /// </summary>
        protected virtual GridTableView TableView
        {
            get { return (GridTableView)base.ControlInternal; }
        }

        public override string[] DataKeyNames
        {
            get { return TableView.DataKeyNames; }
        }

        public override string DataSourceId
        {
            get { return TableView.DataSourceID; }
        }

        public override object DataSource
        {
            get { return TableView.DataSource; }
        }

        public override object DataSourceObject
        {
            get { return TableView.DataSourceObject; }
        }

        /// <summary>
        /// Looks for the editable row in three places in turn: the control itself, then its naming
        /// container, then each parent up the tree until one is an editable item or the root is
        /// reached. A null control, or one outside any editable row, yields ReadOnly. So does an
        /// editable row that is not in edit mode. An insert row in edit mode yields Insert, and any
        /// other edited row yields Edit.
        /// </summary>
        protected internal override BoundControlMode GetMode(Control control)
        {
            var gridDataItem = control as GridEditableItem;

            // find first the naming container for this control.
            if (gridDataItem == null && control != null && control.NamingContainer != null)
            {
                gridDataItem = control.NamingContainer as GridEditableItem;
            }


            while (gridDataItem == null && control != null && control.Parent != null)
            {
                control = control.Parent;
                gridDataItem = control as GridEditableItem;
            }

            if (gridDataItem == null)
            {
                return BoundControlMode.ReadOnly;
            }

            if (!gridDataItem.IsInEditMode)
            {
                return BoundControlMode.ReadOnly;
            }

            return gridDataItem is IGridInsertItem
                       ? BoundControlMode.Insert
                       : BoundControlMode.Edit;
        }

        /// <summary>
        /// Performs the pending insert first, then an update for each data item flagged as being
        /// edited, so several rows in edit mode are all saved in one call. The update flag records
        /// whether anything was written, and it decides whether the rebind is scheduled.
        /// </summary>
        protected internal override void HandleUpdate(bool causesValidation)
        {
            var update = false;

            if (TableView.IsItemInserted)
            {
                var insertItem = TableView.GetInsertItem();
                insertItem.OwnerTableView.PerformInsert(insertItem, true);
                update = true;
            }

            foreach (GridDataItem item in TableView.Items)
            {
                if (item.Edit)
                {
                    GridEditableItem editableItem = null;
                    // Picks the item that holds the editors: the separate edit form for EditForms
                    // and PopUp, or the row itself for InPlace.
                    switch (item.OwnerTableView.EditMode)
                    {
                        case GridEditMode.EditForms:
                            editableItem = item.EditFormItem;
                            break;
                        case GridEditMode.InPlace:
                            editableItem = item;
                            break;
                        // HACK: PopUp is not technically correct, but needed for Telerik to perform update.
                        case GridEditMode.PopUp:
                            editableItem = item.EditFormItem;
                            break;
                    }

                    item.OwnerTableView.PerformUpdate(editableItem, true);
                    update = true;
                }
            }

            if (update)
            {
                // force the control to be rebinded, needed bcs control won't rebind on update operations.
                base.ControlInternal.PreRender += OnTargetControlPreRender;
            }
        }

        /// <summary>
        /// Rebinds the table view so the grid shows the data as stored after the insert or update.
        /// </summary>
        void OnTargetControlPreRender(object sender, System.EventArgs e)
        {
            TableView.PreRender -= OnTargetControlPreRender;
            TableView.Rebind();
        }
    }
}
