using System;
using System.Collections.Generic;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadGrid
    {
        private static readonly object EventEditCommand = new object();
        private static readonly object EventUpdateCommand = new object();
        private static readonly object EventCancelCommand = new object();

        /// <summary>The master table's rows now in edit mode, in their order.</summary>
        public List<GridItem> EditItems
        {
            get
            {
                List<GridItem> items = new List<GridItem>();
                foreach (GridDataItem item in MasterTableView.Items)
                {
                    if (item.IsInEditMode)
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
        }

        /// <summary>A row's Edit command, raised after ItemCommand; unless canceled the row is then edited.</summary>
        public event GridCommandEventHandler EditCommand
        {
            add { Events.AddHandler(EventEditCommand, value); }
            remove { Events.RemoveHandler(EventEditCommand, value); }
        }

        /// <summary>An edited row's Update command; unless canceled the row then leaves edit mode.</summary>
        public event GridCommandEventHandler UpdateCommand
        {
            add { Events.AddHandler(EventUpdateCommand, value); }
            remove { Events.RemoveHandler(EventUpdateCommand, value); }
        }

        /// <summary>The Cancel command of an edited row or of the insert row; unless canceled the row then leaves edit (insert) mode.</summary>
        public event GridCommandEventHandler CancelCommand
        {
            add { Events.AddHandler(EventCancelCommand, value); }
            remove { Events.RemoveHandler(EventCancelCommand, value); }
        }

        /// <summary>Raises the Edit, Update or Cancel command, then puts the row in or out of edit mode and binds the view again.</summary>
        private void OnEditCommand(GridCommandEventArgs e, GridTableView view)
        {
            object key = e.CommandName == EditCommandName ? EventEditCommand : e.CommandName == UpdateCommandName ? EventUpdateCommand : EventCancelCommand;
            GridCommandEventHandler handler = (GridCommandEventHandler)Events[key];
            if (handler != null)
            {
                handler(this, e);
            }
            if (e.Canceled)
            {
                return;
            }
            if (e.Item is IGridInsertItem)
            {
                view.IsItemInserted = false;
            }
            else if (e.CommandName == EditCommandName)
            {
                EditIndexes.Add(e.Item.ItemIndexHierarchical);
            }
            else
            {
                EditIndexes.Remove(e.Item.ItemIndexHierarchical);
            }
            view.Rebind();
        }

        /// <summary>Makes the grid's table views its children, when they are not yet.</summary>
        internal void EnsureTableViews()
        {
            EnsureChildControls();
        }

        /// <summary>The rows in edit mode are kept across postbacks.</summary>
        protected override object SaveViewState()
        {
            ViewState["EditIndexes"] = EditIndexes.ToArray();
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            string[] indexes = ViewState["EditIndexes"] as string[];
            if (indexes != null)
            {
                EditIndexes.Clear();
                EditIndexes.AddRange(indexes);
            }
        }
    }
}
