/*
 * Sets up the grid when the page initializes and turns client postback strings into server-side
 * grid commands. OnInit builds self-referencing hierarchies by cloning a table view into a chain
 * of nested detail tables, each linked to its parent by a key relation. RaisePostBackEvent
 * inspects the event argument by substring and runs group-panel changes, column reordering, global
 * batch edits and a large FireCommand switch. Most commands are raised through an existing
 * command, header, pager or filtering item of the source table view, and fall back to calling the
 * table view directly when no such item exists. Recursive helpers walk the detail-table tree and
 * the control parent chain.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelleZo.Rad.Web.UI
{
 public partial class RadGrid : GridBaseDataList, INamingContainer, IPostBackDataHandler, IPostBackEventHandler, IRadFilterableContainer, ILocalizableControl, ICallbackEventHandler
 {
    /// <summary>
    /// Assigns hierarchy indexes depth-first. Each detail table gets its position among its
    /// siblings, prefixed by its parent's index and "_" when the parent has one. For example, with
    /// an empty master index, two detail tables get "0" and "1", and the first child of "1" gets
    /// "1_0". The counter restarts at zero for every parent.
    /// </summary>
    private void SetHierarchyIndexes(GridTableView tableView)
        {
            int index = 0;
            foreach (GridTableView gridTableView in tableView.DetailTables)
            {
                string hierarchyIndex = string.Empty;
                // A null or empty parent index marks the top level, so no prefix or separator is
                // added there.
                if (!string.IsNullOrEmpty(tableView.HierarchyIndex))
                {
                    hierarchyIndex = tableView.HierarchyIndex + "_" + index;
                }
                else
                {
                    hierarchyIndex = index.ToString();
                }
                gridTableView.SetHierarchyIndex(hierarchyIndex);
                index++;

                // The recursion runs after SetHierarchyIndex so that the children read this
                // table's new index as their prefix.
                SetHierarchyIndexes(gridTableView);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // A self-hierarchy on the master builds the cloned chain under it. It also hooks
            // DetailTableDataBind so that detail levels bound through DataSourceID reuse the
            // master's data. Nothing is built in design mode.
            if (MasterTableView.SelfHierarchySettings.IsSet() && !DesignMode)
            {
                CreateSelfReference(MasterTableView, MasterTableView.SelfHierarchySettings, 0);
                DetailTableDataBind += new GridDetailTableDataBindEventHandler(RadGrid_DetailTableDataBind);
            }
            // Only the master's direct detail tables are checked here. Any clone that was just
            // added to the master above is part of this collection and is visited too. Each
            // CreateSelfReference call adds to the visited table's own DetailTables, not to the
            // collection being iterated.
            foreach (GridTableView detailTableView in MasterTableView.DetailTables)
            {
                if (detailTableView.SelfHierarchySettings.IsSet() && !DesignMode)
                {
                    CreateSelfReference(detailTableView, detailTableView.SelfHierarchySettings, 0);
                }
            }
            // When the request's browser capabilities report a crawler, SEO paging is switched on
            // in the pager style.
            if (!DesignMode && this.BrowserIsCrawler())
            {
                this.PagerStyle.EnableSEOPaging = true;
            }
            // With AlwaysAutoBindOnPostBack set, every postback marks the grid as needing a data
            // bind.
            if (this.AlwaysAutoBindOnPostBack && this.Page.IsPostBack)
            {
                this.RequiresDataBinding = true;
            }
        }
        internal bool ShouldBindInvisibleColumns { get; set; }
        /// <summary>
        /// Returns false when there is no page or no request; otherwise it returns the browser
        /// capability's crawler flag. Being virtual, it can be overridden to force or suppress the
        /// SEO paging set in OnInit.
        /// </summary>
        internal protected virtual bool BrowserIsCrawler()
        {
            return Page != null && Page.Request != null && Page.Request.Browser.Crawler;
        }
        /// <summary>
        /// Attached only for a self-referencing master. A detail table configured with a
        /// DataSourceID has that ID cleared and is handed the master's _currentDataSource, so every
        /// level binds against the same data object the master received.
        /// </summary>
        private void RadGrid_DetailTableDataBind(object source, GridDetailTableDataBindEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.DetailTableView.DataSourceID))
            {
                e.DetailTableView.DataSourceID = "";
                e.DetailTableView.DataSource = this.MasterTableView._currentDataSource;
            }
        }
        /// <summary>
        /// Returns true if this table or any descendant detail table allows filtering by column,
        /// stopping at the first match. Mobile render mode always yields false, whatever the tables
        /// allow.
        /// </summary>
        internal bool AddFilterMenus(GridTableView tableView)
        {
            if (this.ResolvedRenderMode == RenderMode.Mobile)
            {
                return false;
            }
            if (tableView.AllowFilteringByColumn)
            {
                return true;
            }
            foreach (GridTableView tv in tableView.DetailTables)
            {
                if (AddFilterMenus(tv))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same search as AddFilterMenus, but for EnableHeaderContextMenu. It returns true on the
        /// first table in the subtree that enables the menu, and false in mobile render mode.
        /// </summary>
        internal bool AddHeaderContextMenus(GridTableView tableView)
        {
            if (this.ResolvedRenderMode == RenderMode.Mobile)
            {
                return false;
            }
            if (tableView.EnableHeaderContextMenu)
            {
                return true;
            }
            foreach (GridTableView tv in tableView.DetailTables)
            {
                if (AddHeaderContextMenus(tv))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Forwards to the base implementation unchanged.
        /// </summary>
        protected internal override string GetSkinSuffix()
        {
            return base.GetSkinSuffix();
        }
        /// <summary>
        /// Builds a linear chain of cloned table views, one per level, each added as the single
        /// detail table of the previous one. Recursion stops once currentLevel exceeds
        /// MaximumDepth, and OnInit starts at 0. So MaximumDepth 2 creates clones at levels 0, 1
        /// and 2 (three nested tables) and returns at level 3. A negative MaximumDepth creates
        /// none.
        /// </summary>
        private void CreateSelfReference(GridTableView parentTableView, GridSelfHierarchySettings settings, int currentLevel)
        {
            if (currentLevel > settings.MaximumDepth)
            {
                return;
            }

            // Each clone copies the parent's attributes and properties, and each column is cloned
            // one by one into the new table's Columns. Deeper levels copy from the previous clone,
            // not from the original table.
            GridTableView clone = this.CreateTableView();
            clone.CopyBaseAttributes(parentTableView);
            clone.CopyProperties(parentTableView);
            foreach (GridColumn originalColumn in parentTableView.Columns)
            {
                GridColumn clonedColumn = GridColumn.InheritanceSafeClone(originalColumn);
                clone.Columns.Add(clonedColumn);
            }
            clone.DataKeyNames = parentTableView.DataKeyNames;

            // Links each level to its parent. A parent row's KeyName value is matched against the
            // ParentKeyName field of the detail rows.
            GridRelationFields relation = new GridRelationFields();
            relation.MasterKeyField = settings.KeyName;
            relation.DetailKeyField = settings.ParentKeyName;
            clone.ParentTableRelation.Add(relation);

            parentTableView.DetailTables.Add(clone);
            this.CreateSelfReference(clone, settings, currentLevel + 1);
        }

        /// <summary>
        /// Tries the item types in the order given and returns the first item of the first type
        /// that has any; it returns null when none exist. Callers pass CommandItem, Header, Item,
        /// so the command item is preferred, then the header, then the first data item.
        /// </summary>
        private GridItem GetItemForCommandFire(GridTableView tableView, params GridItemType[] itemTypes)
        {
            foreach (GridItemType itemType in itemTypes)
            {
                GridItem[] result = tableView.GetItems(itemType);
                if (result.Length > 0)
                    return result[0];
            }
            return null;
        }

        /// <summary>
        /// The argument holds segments separated by ":::", each in the form
        /// "tableViewID;commandArgument". For example, "T1;a:::T2;b;c" yields table T1 with "a" and
        /// table T2 with "b;c". Each segment's batch command runs at once with isGlobalBatchEdit
        /// true. Rebinds are collected and run only after all segments are executed.
        /// </summary>
        private void HandleGlobalBatchUpdate(string eventArgument)
        {
            string[] argumentPairs = eventArgument.Split(new string[] { ":::" }, StringSplitOptions.RemoveEmptyEntries);
            List<GridTableView> tablesToRebind = new List<GridTableView>();

            foreach (string pair in argumentPairs)
            {
                // Splits at the first ';' only, so the command argument may itself contain
                // semicolons.
                string[] nameArgumentPair = pair.Split(new char[] { ';' }, 2);
                GridTableView tableView = (GridTableView)this.Page.FindControl(nameArgumentPair[0]);
                GridItem gridItemForCommandFire = this.GetItemForCommandFire(tableView, new GridItemType[] { GridItemType.CommandItem, GridItemType.Header, GridItemType.Item });
                this.CreateGridBatchEditingEventArgs(gridItemForCommandFire, nameArgumentPair[1], true).ExecuteCommand(gridItemForCommandFire);

                // Tables with SuppressRebindOnUpdate set are never queued for rebind, though their
                // batch command still executed above.
                if (tableView.SuppressRebindOnUpdate == false)
                {
                    bool shouldAdd = true;
                    // Skips this table when a queued table contains it or is the same table.
                    // IsTableAChild also returns true for identical controls, so duplicates are
                    // queued only once.
                    foreach (GridTableView tableToRebind in tablesToRebind)
                    {
                        if (IsTableAChild(tableToRebind, tableView))
                        {
                            shouldAdd = false;
                            break;
                        }
                    }

                    if (shouldAdd)
                    {
                        // Before adding, drops queued tables that lie inside this one, so only the
                        // outermost affected tables remain. The loop runs backwards so that
                        // RemoveAt does not shift entries not yet checked.
                        for (int i = tablesToRebind.Count - 1; i >= 0; i--)
                        {
                            if (IsTableAChild(tableView, tablesToRebind[i]))
                            {
                                tablesToRebind.RemoveAt(i);
                            }
                        }

                        tablesToRebind.Add(tableView);
                    }
                }
            }

            // The expand/collapse state is saved before the rebind and restored after it. Without
            // this order, the expanded rows of each rebound table would not be carried across the
            // rebind.
            foreach (GridTableView tableView in tablesToRebind)
            {
                tableView.SaveExpandCollapseState(true);
                tableView.Rebind();
                tableView.LoadExpandCollapseState();
            }
        }

        /// <summary>
        /// Walks the Parent chain upward from child. It returns true when parent is reached,
        /// including when both are the same control, and false when the chain ends at null. It
        /// accepts any control, not only table views.
        /// </summary>
        private bool IsTableAChild(Control parent, Control child)
        {
            while (child != null)
            {
                if (child == parent)
                {
                    return true;
                }
                else
                {
                    child = child.Parent;
                }
            }

            return false;
        }

        #region IPostBackEventHandler Members
        /// <summary>
        /// The argument is tested by a series of independent if blocks, not else-if, so later
        /// checks still run after an earlier one matches. Most checks use IndexOf anywhere in the
        /// string, but GlobalBatchEdit must be a prefix. A return inside a branch, such as a
        /// cancelled column reorder, skips every later block.
        /// </summary>
        public virtual void RaisePostBackEvent(string eventArgument)
        {
            // Format is "RowClick;hierarchyIndex". Unless RowClickOnly is set, selection is
            // tracked with the item's current Selected state. The command fired is the text before
            // the first ';'. The Items.Count guard avoids a lookup on an empty grid, and an
            // unknown index is ignored.
            if (eventArgument.IndexOf("RowClick;") != -1 && Items.Count > 0)
            {
                string hierarchyIndex = eventArgument.Split(';')[1];
                GridItem item = Items.FindByHierarchyIndex(hierarchyIndex);
                if (item != null)
                {
                    if (!this.RowClickOnly)
                    {
                        item.OwnerTableView.TrackSelection(item, item.Selected);
                    }
                    item.FireCommandEvent(eventArgument.Split(';')[0], string.Empty);
                }
            }

            // Format is "UnGroupByExpression,expression". Arguments that also contain FireCommand
            // are left to the switch below, which has its own UnGroupByExpression case.
            if (eventArgument.IndexOf("UnGroupByExpression") != -1 && eventArgument.IndexOf("FireCommand") == -1)
            {
                this.GroupPanel.Ungroup(eventArgument.Split(',')[1]);
            }
            if (eventArgument.IndexOf("ReorderGroupByExpression") != -1)
            {
                // In mobile mode the two expressions to swap are the comma-separated parts of the
                // third ';' segment; otherwise they are the second and third comma fields.
                if (this.ResolvedRenderMode == RenderMode.Mobile)
                {
                    String[] orderOption = eventArgument.Split(';')[2].Split(',');
                    this.GroupPanel.Swap(orderOption[0], orderOption[1], this);
                }
                else
                {
                    this.GroupPanel.Swap(eventArgument.Split(',')[1], eventArgument.Split(',')[2], this);
                }
            }
            // Format is "ReorderColumns,tableViewID,destinationColumn,sourceColumn"; note that
            // field 3 is the source and field 2 the destination. The ColumnsReorder event is
            // raised first. Cancelling it returns from the whole method, so no later block runs.
            if (eventArgument.IndexOf("ReorderColumns") != -1)
            {
                GridTableView srcTableView = (GridTableView)this.Page.FindControl(eventArgument.Split(',')[1]);

                if (srcTableView != null)
                {
                    GridColumn srcColumn = srcTableView.GetColumn(eventArgument.Split(',')[3]);
                    GridColumn destColumn = srcTableView.GetColumn(eventArgument.Split(',')[2]);

                    GridColumnsReorderEventArgs e = new GridColumnsReorderEventArgs(srcColumn, destColumn);
                    GridColumnsReorderEventHandler handler = (GridColumnsReorderEventHandler)this.Events[EventColumnsReorder];
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                    if (e.Canceled)
                    {
                        return;
                    }

                    // Reorder mode moves the source column one neighbour at a time, using a
                    // snapshot of the original render order. Dragging A onto C in A B C D swaps
                    // (B, A) and then (C, A), giving B C A D. Dragging D onto B swaps (C, D) and
                    // then (B, D), giving A D B C. Swap mode exchanges just the two columns.
                    if (this.ClientSettings.ColumnsReorderMethod == GridClientSettings.GridColumnsReorderMethod.Reorder)
                    {
                        List<GridColumn> columnsList = new List<GridColumn>();
                        foreach (GridColumn column in srcTableView.RenderColumns)
                        {
                            columnsList.Add(column);
                        }

                        int srcIndex = columnsList.IndexOf(srcColumn);
                        int destIndex = columnsList.IndexOf(destColumn);
                        if (destIndex > srcIndex)
                        {
                            for (; srcIndex < destIndex; srcIndex++)
                            {
                                GridColumn c1 = columnsList[srcIndex + 1];
                                GridColumn c2 = srcColumn;
                                srcTableView.SwapColumns(c1, c2);
                            }
                        }
                        else
                        {
                            while (destIndex < srcIndex)
                            {
                                GridColumn c1 = columnsList[srcIndex - 1];
                                GridColumn c2 = srcColumn;
                                srcTableView.SwapColumns(c1, c2);
                                srcIndex--;
                            }
                        }
                    }
                    else
                    {
                        srcTableView.SwapColumns(srcColumn, destColumn);
                    }
                }
            }

            // Only a leading "GlobalBatchEdit:" qualifies. Everything after its first ':' is
            // passed on, so later colons survive.
            if (eventArgument.IndexOf("GlobalBatchEdit:") == 0)
            {
                this.HandleGlobalBatchUpdate(eventArgument.Split(new char[] { ':' }, 2)[1]);
            }

            // Format is "FireCommand:tableViewID;commandName;argument...". The table ID is the
            // text after the first ':' of the first segment. The argument rejoins all remaining
            // ';' segments: "FireCommand:T;Page;Next" gives table T, command Page and argument
            // "Next". "FireCommand:T;X;a;b" gives argument "a;b", and with only two segments the
            // argument is empty.
            if (eventArgument.IndexOf("FireCommand") != -1)
            {
                string[] args = eventArgument.Split(';');
                string srcTableViewID = args[0].Split(':')[1];

                GridTableView srcTableView = (GridTableView)this.Page.FindControl(srcTableViewID);
                string commandName = args[1];
                string commandArgument = string.Join(";", args, 2, args.Length - 2);

                // The active row index is cleared before every command. The keyboard-navigation
                // branches below may then set a new one.
                ClearActiveRowIndex(true);
                switch (commandName)
                {
                    // Same item choice as global batch edits (command item, header, data item),
                    // but with isGlobalBatchEdit false.
                    case BatchEditCommandName:
                        GridItem itemForBatchCommand = this.GetItemForCommandFire(srcTableView, new GridItemType[] { GridItemType.CommandItem, GridItemType.Header, GridItemType.Item });
                        this.CreateGridBatchEditingEventArgs(itemForBatchCommand, commandArgument, false).ExecuteCommand(itemForBatchCommand);
                        break;
                    // Prefers the command item, then the header item. With neither present, the
                    // table is marked as inserting and rebound directly. Only the command-item
                    // path requests page focus under keyboard navigation, and the early returns
                    // end the method.
                    case InitInsertCommandName:
                        GridItem[] count = srcTableView.GetItems(GridItemType.CommandItem);
                        if (count.Length > 0)
                        {
                            count[0].FireCommandEvent(InitInsertCommandName, string.Empty);
                            if (ClientSettings.AllowKeyboardNavigation)
                            {
                                this.shouldFocusOnPage = true;
                            }
                            return;
                        }
                        GridItem[] h = srcTableView.GetItems(GridItemType.Header);
                        if (h.Length > 0)
                        {
                            h[0].FireCommandEvent(InitInsertCommandName, string.Empty);
                            return;
                        }
                        else
                        {
                            srcTableView.IsItemInserted = true;
                            srcTableView.Rebind();
                        }

                        break;
                    // Fires Cancel through the insert item when one exists. Otherwise it clears
                    // the inserting flag and rebinds, so the insert form disappears either way.
                    case "CancelInsert":
                        GridEditableItem insertItem = srcTableView.GetInsertItem();
                        if (insertItem != null)
                        {
                            insertItem.FireCommandEvent(CancelCommandName, string.Empty);
                        }
                        else
                        {
                            srcTableView.IsItemInserted = false;
                            srcTableView.Rebind();
                        }
                        if (ClientSettings.AllowKeyboardNavigation)
                        {
                            this.shouldFocusOnPage = true;
                        }
                        break;
                    // Here the argument is the item's hierarchical index, used as the key into the
                    // grid's Items.
                    case SelectCommandName:
                        Items[commandArgument].FireCommandEvent(SelectCommandName, string.Empty);
                        break;
                    // With keyboard navigation, the active row is set to the owner table's client
                    // ID, "__" and the hierarchical index (owner "X" and index "3" give "X__3")
                    // before Edit fires, and page focus is requested.
                    case EditCommandName:
                        if (this.ClientSettings.AllowKeyboardNavigation)
                        {
                            if (Items[commandArgument].OwnerTableView != null)
                            {
                                string clientIndex = (Items[commandArgument].OwnerTableView.ClientID + "__" + Items[commandArgument].ItemIndexHierarchical);
                                this.ClientSettings.ActiveRowIndex = clientIndex;
                                this.shouldFocusOnPage = true;
                            }
                        }
                        Items[commandArgument].FireCommandEvent(EditCommandName, "");
                        break;
                    // In-place editing fires Update on the row itself. Every other edit mode fires
                    // it on the row's EditFormItem, which holds the edit controls.
                    case UpdateCommandName:
                        if (this.ClientSettings.AllowKeyboardNavigation)
                        {
                            if (Items[commandArgument].OwnerTableView != null)
                            {
                                string clientIndex = (Items[commandArgument].OwnerTableView.ClientID + "__" + Items[commandArgument].ItemIndexHierarchical);
                                this.ClientSettings.ActiveRowIndex = clientIndex;
                                this.shouldFocusOnPage = true;
                            }
                        }
                        if (Items[commandArgument].OwnerTableView.EditMode == GridEditMode.InPlace)
                            Items[commandArgument].FireCommandEvent(UpdateCommandName, string.Empty);
                        else
                            Items[commandArgument].EditFormItem.FireCommandEvent(UpdateCommandName, string.Empty);
                        break;
                    case DeleteCommandName:
                        Items[commandArgument].FireCommandEvent(DeleteCommandName, "");
                        break;
                    // Fires PerformInsert on the table's insert item; there is no null check, so
                    // an insert item is expected to exist.
                    case PerformInsertCommandName:
                        srcTableView.GetInsertItem().FireCommandEvent(PerformInsertCommandName, "");
                        break;
                    // Routed through the header item when present; otherwise the table is rebound
                    // directly.
                    case RebindGridCommandName:
                        GridItem[] headerItem = srcTableView.GetItems(GridItemType.Header);
                        if (headerItem.Length > 0)
                            ((GridHeaderItem)headerItem[0]).FireCommandEvent(RebindGridCommandName, commandArgument);
                        else
                            srcTableView.Rebind();
                        break;
                    // Sort is dropped silently when the table has no header item. HeaderSort,
                    // below, indexes the first header without such a check.
                    case SortCommandName:
                        GridItem[] items = srcTableView.GetItems(GridItemType.Header);
                        if (items.Length > 0)
                        {
                            ((GridHeaderItem)items[0]).FireCommandEvent(SortCommandName, commandArgument);
                        }
                        break;
                    case HeaderSortCommandName:
                        ((GridHeaderItem)srcTableView.GetItems(GridItemType.Header)[0]).FireCommandEvent(HeaderSortCommandName, commandArgument);
                        break;
                    case ClearSortCommandName:
                        GridItem[] gItems = srcTableView.GetItems(GridItemType.Header);
                        if (gItems.Length > 0)
                        {
                            gItems[0].FireCommandEvent(ClearSortCommandName, commandArgument);
                        }
                        break;
                    case PageCommandName:
                        GridItem[] pagerItems = srcTableView.GetItems(GridItemType.Pager);
                        if (pagerItems.Length > 0)
                        {
                            ((GridPagerItem)pagerItems[0]).FireCommandEvent(PageCommandName, commandArgument);
                        }
                        break;
                    // Each export command is tried through the command item, then the header, then
                    // the table view's own export method. The Word, CSV and PDF cases repeat this
                    // pattern.
                    case ExportToExcelCommandName:
                        GridItem[] eItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (eItems.Length > 0)
                        {
                            ((GridCommandItem)eItems[0]).FireCommandEvent(ExportToExcelCommandName, string.Empty);
                        }
                        else
                        {
                            GridItem[] eHeaderItems = srcTableView.GetItems(GridItemType.Header);
                            if (eHeaderItems.Length > 0)
                                eHeaderItems[0].FireCommandEvent(ExportToExcelCommandName, string.Empty);
                            else
                                srcTableView.ExportToExcel();
                        }
                        break;
                    case ExportToWordCommandName:
                        GridItem[] wItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (wItems.Length > 0)
                        {
                            ((GridCommandItem)wItems[0]).FireCommandEvent(ExportToWordCommandName, string.Empty);
                        }
                        else
                        {
                            GridItem[] wHeaderItems = srcTableView.GetItems(GridItemType.Header);
                            if (wHeaderItems.Length > 0)
                                wHeaderItems[0].FireCommandEvent(ExportToWordCommandName, string.Empty);
                            else
                                srcTableView.ExportToWord();
                        }
                        break;
                    case ExportToCsvCommandName:
                        GridItem[] csvItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (csvItems.Length > 0)
                        {
                            ((GridCommandItem)csvItems[0]).FireCommandEvent(ExportToCsvCommandName, string.Empty);
                        }
                        else
                        {
                            GridItem[] csvHeaderItems = srcTableView.GetItems(GridItemType.Header);
                            if (csvHeaderItems.Length > 0)
                                csvHeaderItems[0].FireCommandEvent(ExportToCsvCommandName, string.Empty);
                            else
                                srcTableView.ExportToCSV();
                        }
                        break;
                    case ExportToPdfCommandName:
                        GridItem[] pdfItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (pdfItems.Length > 0)
                        {
                            ((GridCommandItem)pdfItems[0]).FireCommandEvent(ExportToPdfCommandName, string.Empty);
                        }
                        else
                        {
                            GridItem[] pdfHeaderItems = srcTableView.GetItems(GridItemType.Header);
                            if (pdfHeaderItems.Length > 0)
                                pdfHeaderItems[0].FireCommandEvent(ExportToPdfCommandName, string.Empty);
                            else
                                srcTableView.ExportToPdf();
                        }
                        break;
                    // The fallback uses the first item of the grid's Items, not of the source
                    // table view. When neither exists, nothing happens. The next three multi-row
                    // commands follow the same pattern.
                    case EditSelectedCommandName:
                        GridItem[] editItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (editItems.Length > 0)
                        {
                            ((GridCommandItem)editItems[0]).FireCommandEvent(EditSelectedCommandName, string.Empty);
                        }
                        else if (Items.Count > 0)
                        {
                            Items[0].FireCommandEvent(EditSelectedCommandName, string.Empty);
                        }
                        break;
                    case DeleteSelectedCommandName:
                        GridItem[] deleteItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (deleteItems.Length > 0)
                        {
                            ((GridCommandItem)deleteItems[0]).FireCommandEvent(DeleteSelectedCommandName, string.Empty);
                        }
                        else if (Items.Count > 0)
                        {
                            Items[0].FireCommandEvent(DeleteSelectedCommandName, string.Empty);
                        }
                        break;
                    case UpdateEditedCommandName:
                        GridItem[] updateEditedItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (updateEditedItems.Length > 0)
                        {
                            ((GridCommandItem)updateEditedItems[0]).FireCommandEvent(UpdateEditedCommandName, string.Empty);
                        }
                        else if (Items.Count > 0)
                        {
                            Items[0].FireCommandEvent(UpdateEditedCommandName, string.Empty);
                        }
                        break;
                    case EditAllCommandName:
                        GridItem[] editAllItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (editAllItems.Length > 0)
                        {
                            ((GridCommandItem)editAllItems[0]).FireCommandEvent(EditAllCommandName, string.Empty);
                        }
                        else if (Items.Count > 0)
                        {
                            Items[0].FireCommandEvent(EditAllCommandName, string.Empty);
                        }
                        break;
                    case CancelAllCommandName:
                        GridItem[] cancelAllItems = srcTableView.GetItems(GridItemType.CommandItem);
                        if (cancelAllItems.Length > 0)
                        {
                            ((GridCommandItem)cancelAllItems[0]).FireCommandEvent(CancelAllCommandName, string.Empty);
                        }
                        else if (Items.Count > 0)
                        {
                            Items[0].FireCommandEvent(CancelAllCommandName, string.Empty);
                        }
                        break;
                    // The client name "CancelUpdate" is fired as the standard Cancel command on
                    // the row. The keyboard-focus handling is the same as for Edit.
                    case "CancelUpdate":
                        if (this.ClientSettings.AllowKeyboardNavigation)
                        {
                            if (Items[commandArgument].OwnerTableView != null)
                            {
                                string clientIndex = (Items[commandArgument].OwnerTableView.ClientID + "__" + Items[commandArgument].ItemIndexHierarchical);
                                this.ClientSettings.ActiveRowIndex = clientIndex;
                                this.shouldFocusOnPage = true;
                            }
                        }

                        Items[commandArgument].FireCommandEvent(CancelCommandName, "");
                        break;
                    // If the named column is not groupable, a groupable column is looked up under
                    // the same name instead. GroupsChanging may cancel the change or replace the
                    // expression. Cloned tables add DetailTableBinding to the rebind reason. The
                    // data source is obtained before the expression is added, then the render
                    // columns are reset and the hierarchy level is bound.
                    case "GroupByColumn":
                        GridColumn column = srcTableView.GetColumnSafe(commandArgument);
                        if (!column.Groupable)
                        {
                            column = srcTableView.GetGroupableColumnSafe(commandArgument);
                        }
                        GridGroupByExpression expr = new GridGroupByExpression(column);

                        GridGroupsChangingEventArgs e = new GridGroupsChangingEventArgs(srcTableView, expr, GridGroupsChangingAction.Group);
                        CallOnGroupsChanging(e);
                        if (e.Canceled)
                        {
                            return;
                        }

                        expr = e.Expression;
                        GridRebindReason reason = GridRebindReason.PostBackEvent;
                        if (srcTableView.IsClone)
                        {
                            reason |= GridRebindReason.DetailTableBinding;
                        }

                        srcTableView.ObtainDataSource(reason);
                        srcTableView.GroupByExpressions.Add(expr);
                        srcTableView.ResetRenderColumns();
                        srcTableView.BindAllInHierarchyLevel();
                        break;
                    // Finds the existing expression to remove. It matches an expression whose text
                    // contains the new expression's text, or one with a group-by field whose name
                    // equals the new expression's first field name. A field match breaks only the
                    // inner loop, so later expressions are still examined and can replace it.
                    case "UnGroupByColumn":
                        GridColumn ungroupColumn = srcTableView.GetColumnSafe(commandArgument);
                        if (!ungroupColumn.Groupable)
                        {
                            ungroupColumn = srcTableView.GetGroupableColumnSafe(commandArgument);
                        }
                        GridGroupByExpression expr1 = new GridGroupByExpression(ungroupColumn);
                        GridGroupByExpression oldExpr = null;
                        foreach (GridGroupByExpression expression in srcTableView.GroupByExpressions)
                        {
                            if (expression.Expression.Contains(expr1.Expression))
                            {
                                oldExpr = expression;
                                break;
                            }
                            else
                            {
                                foreach (GridGroupByField groupByField in expression.GroupByFields)
                                {
                                    if (expr1.GroupByFields[0].FieldName == groupByField.FieldName)
                                    {
                                        oldExpr = expression;
                                        break;
                                    }
                                }
                            }
                        }
                        // With no matching expression, nothing changes and GroupsChanging is never
                        // raised.
                        if (oldExpr == null)
                        {
                            return;
                        }

                        GridGroupsChangingEventArgs eUG = new GridGroupsChangingEventArgs(srcTableView, expr1, GridGroupsChangingAction.Ungroup);
                        CallOnGroupsChanging(eUG);
                        if (eUG.Canceled)
                        {
                            return;
                        }
                        expr1 = eUG.Expression;
                        GridRebindReason reason1 = GridRebindReason.PostBackEvent;
                        if (srcTableView.IsClone)
                        {
                            reason1 |= GridRebindReason.DetailTableBinding;
                        }

                        srcTableView.ObtainDataSource(reason1);

                        srcTableView.GroupByExpressions.Remove(oldExpr);
                        srcTableView.ResetRenderColumns();
                        srcTableView.BindAllInHierarchyLevel();
                        break;
                    case "UnGroupByExpression":
                        this.GroupPanel.Ungroup(commandArgument);
                        break;
                    // Format is "dataField|?value|?function", and "^#" in the value is turned back
                    // into ';'. For example, "Name|?a^#b|?Contains" gives field Name, value "a;b"
                    // and function Contains. An unknown column stops processing. Between and
                    // NotBetween, compared case-insensitively, mark the column as a range filter.
                    case FilterCommandName:
                        string[] ss = commandArgument.Split(new string[] { "|?" }, StringSplitOptions.None);
                        string dataField = ss[0];
                        string value = ss[1];
                        string filterFunction = ss[2];

                        if (value.Contains("^#"))
                        {
                            value = value.Replace("^#", ";");
                        }

                        GridColumn filteredColumn = srcTableView.GetColumnSafe(dataField);
                        if (filteredColumn == null)
                        {
                            return;
                        }
                        filteredColumn.SetCurrentFilterValueFromFilterCommand(value);
                        if (string.Compare(filterFunction, "Between", true) == 0 ||
                                        string.Compare(filterFunction, "NotBetween", true) == 0)
                            this.SetIsBetweenFilter(filteredColumn);

                        // Only when a filtering item exists is the page reset to 0, the value
                        // pushed into that column's filter control, and Filter fired with
                        // (function, field). Without one, only the column's current filter value
                        // changes.
                        GridItem[] gfItems = srcTableView.GetItems(GridItemType.FilteringItem);
                        if (gfItems.Length > 0)
                        {
                            gfItems[0].OwnerTableView.CurrentPageIndex = 0;
                            filteredColumn.SetCurrentFilterValueToControlInternal(((GridFilteringItem)gfItems[0])[dataField]);
                            ((GridFilteringItem)gfItems[0]).FireCommandEvent(FilterCommandName, new Pair(filterFunction, dataField));
                        }
                        break;
                    // Uses the filtering item, or the header when there is none. An empty argument
                    // fires ClearFilter for the whole table. A column name instead fires Filter
                    // with "NoFilter" for that column alone. Unknown names are ignored.
                    case ClearFilterCommandName:
                        GridItem[] fItems = srcTableView.GetItems(GridItemType.FilteringItem);
                        if (fItems.Length < 1)
                        {
                            fItems = srcTableView.GetItems(GridItemType.Header);
                        }
                        if (fItems.Length > 0)
                        {
                            if (string.IsNullOrEmpty(commandArgument))
                            {
                                fItems[0].FireCommandEvent(ClearFilterCommandName, commandArgument);
                            }
                            else if (srcTableView.GetColumnSafe(commandArgument) != null)
                            {
                                fItems[0].FireCommandEvent(FilterCommandName, new Pair("NoFilter", commandArgument));
                            }
                        }
                        break;
                    case HeaderContextMenuFilterCommandName:
                        // The capturing group makes Regex.Split keep each "|?" separator in the
                        // result, so the data lands at indexes 0, 2 and 4. "F|?n|v|?f|c" gives
                        // field F, the pair (n, v) and the pair (f, c).
                        Regex rgx = new Regex("(\\|\\?)");
                        string[] filterParts = rgx.Split(commandArgument);

                        string dataFieldHC = filterParts[0];
                        string nameHC = filterParts[2].Split('|')[0];
                        string valueHC = filterParts[2].Split('|')[1];
                        string filterFunctionHC = filterParts[4].Split('|')[0];
                        string filterCommand = filterParts[4].Split('|')[1];

                        Triplet filterArgs = new Triplet(dataFieldHC, new Pair(nameHC, valueHC), new Pair(filterFunctionHC, filterCommand));

                        GridColumn filteredColumnHC = srcTableView.GetColumnSafe(dataFieldHC);
                        if (filteredColumnHC == null)
                        {
                            return;
                        }
                        GridItem[] headerItems = srcTableView.GetItems(GridItemType.Header);
                        // The filter control is synchronised only when filtering by column is on
                        // and a filtering item exists. The command itself needs a header item, and
                        // the page index is reset before it fires.
                        if (srcTableView.AllowFilteringByColumn)
                        {
                            GridItem[] gfHCItems = srcTableView.GetItems(GridItemType.FilteringItem);
                            if (gfHCItems.Length > 0)
                            {
                                filteredColumnHC.SetCurrentFilterValueToControlInternal(((GridFilteringItem)gfHCItems[0])[dataFieldHC]);
                            }
                        }
                        if (headerItems.Length > 0)
                        {
                            headerItems[0].OwnerTableView.CurrentPageIndex = 0;
                            filteredColumnHC.TriggeredFilterCommand = true;
                            ((GridHeaderItem)headerItems[0]).FireCommandEvent(HeaderContextMenuFilterCommandName, filterArgs);
                        }

                        break;
                    case "SetColumnAggregate":
                        this.HandleSetColumnAggregateClientCommand(commandArgument);
                        break;
                    // The page index is reset to 0 before the new size is applied, and Int32.Parse
                    // throws on a non-numeric argument. The grid-level PageSize follows only for a
                    // master table with no detail tables. Under custom paging without view state,
                    // the DataSource is cleared unless it comes from DataSourceID. Edit items are
                    // adjusted for the new size before the rebind.
                    case "PageSize":
                        srcTableView.CurrentPageIndex = 0;
                        srcTableView.PageSize = Int32.Parse(commandArgument);

                        if ((object)srcTableView == (object)srcTableView.OwnerGrid.MasterTableView)
                        {
                            if (srcTableView.DetailTables.Count == 0)
                                srcTableView.OwnerGrid.PageSize = Int32.Parse(commandArgument);
                        }

                        if (((srcTableView.AllowCustomPaging && !srcTableView.EnableViewState) || (srcTableView.OwnerGrid.AllowCustomPaging && !srcTableView.OwnerGrid.EnableViewState)))
                        {
                            if (!srcTableView.BoundUsingDataSourceID)
                                srcTableView.DataSource = null;
                        }

                        srcTableView.ClearEditItemsAfterPageSizeChanged(srcTableView.PageSize);
                        srcTableView.Rebind();
                        break;
                    // Format is "itemIndex,sourceGridID,position[,tableViewID]". A position equal
                    // to "below" in any letter case means Below; anything else means Above. The
                    // source grid, item and table view are looked up only when a source grid ID is
                    // given. The dragged rows are this grid's items listed in draggedItemsIndexes.
                    case "RowDropped":
                        string[] dropData = commandArgument.Split(',');
                        string dragSourceItemIndex = dropData[0];
                        string dragSourceID = dropData[1];
                        string dropPosition = dropData[2].Trim();
                        string dragSourceTableViewID = dropData.Length > 3 ? dropData[3].Trim() : string.Empty;
                        GridItemDropPosition position = dropPosition.ToUpper().Equals("BELOW") ? GridItemDropPosition.Below : GridItemDropPosition.Above;

                        GridDataItem dragSourceItem = null;
                        RadGrid dragSourceGrid = null;
                        GridTableView dragSourceTableView = null;
                        if (!string.IsNullOrEmpty(dragSourceID))
                        {
                            dragSourceGrid = this.Page.FindControl(dragSourceID) as RadGrid;
                            if (dragSourceGrid != null && !string.IsNullOrEmpty(dragSourceItemIndex))
                            {
                                dragSourceItem = dragSourceGrid.Items[dragSourceItemIndex];
                            }

                            if (!string.IsNullOrEmpty(dragSourceTableViewID))
                            {
                                dragSourceTableView = this.Page.FindControl(dragSourceTableViewID) as GridTableView;
                            }
                        }

                        List<GridDataItem> dragSourceItems = new List<GridDataItem>();

                        foreach (string index in this.draggedItemsIndexes)
                        {
                            dragSourceItems.Add(this.Items[index]);
                        }
                        this.OnRowDropEvent(dragSourceItems, dragSourceItem, dragSourceGrid as RadGrid, position, dragSourceTableView);
                        break;
                    // Only the first comma field, the drop position text, is used. It is passed
                    // with this grid's dragged rows to the other OnRowDropEvent overload.
                    case "RowDroppedHtml":
                        string dropPosHtml = commandArgument.Split(',')[0];
                        List<GridDataItem> dragSourceItems2 = new List<GridDataItem>();
                        foreach (string index in this.draggedItemsIndexes)
                        {
                            dragSourceItems2.Add(this.Items[index]);
                        }

                        this.OnRowDropEvent(dragSourceItems2, dropPosHtml);
                        break;
                    case ExpandCollapseCommandName:
                        // With "##" present, the markers are removed, the text is split on "__",
                        // and the second non-empty part becomes the item index. "X__1_0##" gives
                        // "1_0". That row then becomes the active, focused row before it toggles.
                        if (commandArgument != null && commandArgument.Contains("##"))
                        {
                            string normalizedIndex = commandArgument.Replace("##", "").Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[1];
                            this.ClientSettings.ActiveRowIndex = normalizedIndex;
                            this.shouldFocusOnPage = true;
                            Items[normalizedIndex].FireCommandEvent(ExpandCollapseCommandName, normalizedIndex);
                        }
                        else
                            Items[commandArgument].FireCommandEvent(ExpandCollapseCommandName, commandArgument); break;
                    // Both expand/collapse-all commands go through the first header item of the
                    // source table.
                    case ExpandCollapseAllCommandName:
                        GridItem eAllItem = srcTableView.GetItems(GridItemType.Header)[0];
                        if (eAllItem != null)
                        {
                            eAllItem.FireCommandEvent(ExpandCollapseAllCommandName, commandArgument);
                        }

                        break;
                    case GroupsCustomExpandCollapseCommandName:
                        GridItem gceGroup = srcTableView.GetItems(GridItemType.Header)[0];
                        if (gceGroup != null)
                        {
                            gceGroup.FireCommandEvent(GroupsCustomExpandCollapseCommandName, commandArgument);
                        }

                        break;
                    // Any other command name is fired through the source table's first data item.
                    // It is ignored when the table has no items.
                    default:
                        if (srcTableView.Items.Count > 0)
                            srcTableView.Items[0].FireCommandEvent(commandName, commandArgument);
                        break;
                }
            }
        }

        /// <summary>
        /// Factory for the batch-edit event arguments: true comes from HandleGlobalBatchUpdate and
        /// false from the FireCommand switch. Being virtual, it can be overridden to supply derived
        /// arguments.
        /// </summary>
        protected virtual GridBatchEditingEventArgs CreateGridBatchEditingEventArgs(GridItem item, string commandArgument, bool isGlobalBatchEdit)
        {
            return new GridBatchEditingEventArgs(item, commandArgument, isGlobalBatchEdit);
        }
        #endregion

        /// <summary>
        /// Chooses the case by the ColumnType string and sets IsBetweenFilter on date-time, numeric
        /// and rating columns. Any other column type is left unchanged.
        /// </summary>
        protected virtual void SetIsBetweenFilter(GridColumn column)
        {
            switch (column.ColumnType)
            {
                case "GridDateTimeColumn":
                    (column as GridDateTimeColumn).IsBetweenFilter = true;
                    break;
                case "GridNumericColumn":
                    (column as GridNumericColumn).IsBetweenFilter = true;
                    break;
                case "GridRatingColumn":
                    (column as GridRatingColumn).IsBetweenFilter = true;
                    break;
                default:
                    break;
            }
        }
    }
}
