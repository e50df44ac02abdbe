/*
 * Backs a grid control's status bar, header, paging and menu settings with view state, and applies
 * the state that the browser posts back. The filter menu and header context menu are each built
 * once, on first access, and cached in a field. Their click handlers find the target table view
 * from a posted table ID, clear edit mode and then either fire a filter command or change the sort
 * and rebind. LoadClientState reads a dictionary of posted entries and applies them in a fixed
 * order: selection, expansion, visibility, sizes, scrolling and virtualization. It returns true
 * when a selection change, cell selection change or client delete has been flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Web.UI.Design.WebControls;
using SelleZo.Rad.Licensing;

namespace SelleZo.Rad.Web.UI
{
    #region RadGrid

    public partial class RadGrid : GridBaseDataList, INamingContainer, IPostBackDataHandler, IPostBackEventHandler, IRadFilterableContainer, ILocalizableControl, ICallbackEventHandler
    {
        #region Sub-Items

        /// <summary>
        /// Misc. StatusBar settings
        /// </summary>               
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        PersistenceMode(PersistenceMode.InnerProperty),
        Category("Misc"),
        Description("Misc. StatusBar settings"),
        NotifyParentProperty(true)
        ]
        public GridStatusBarItemSettings StatusBarSettings
        {
            // Created on first read over the grid's own ViewState, so its values are stored with
            // the grid's state; later reads return the same instance.
            get
            {
                if (_statusBarItemSettings == null)
                {
                    _statusBarItemSettings = new GridStatusBarItemSettings(ViewState, this);
                }

                return _statusBarItemSettings;
            }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(true)]
        [Description("RadGrid_ShowHeader")]
        public virtual bool ShowHeader
        {
            get
            {
                // A missing entry reads as true, matching DefaultValue(true), so only an
                // explicitly stored false hides the header.
                return ((ViewState["ShowHeader"] == null) || ((bool)ViewState["ShowHeader"]));
            }
            set
            {
                ViewState["ShowHeader"] = value;
            }
        }

        [Description("RadGrid_VisibleItemCount")]
        [Browsable(true)]
        [Bindable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [Category("Paging")]

        public virtual int VirtualItemCount
        {
            get
            {
                // An unset count reads as 0, the same as the declared default.
                object virtualItemCount = ViewState["VirtualItemCount"];
                if (virtualItemCount != null)
                {
                    return (int)virtualItemCount;
                }

                return 0;
            }

            set
            {
                // Negative counts are rejected before anything is stored; zero is accepted.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                ViewState["VirtualItemCount"] = value;
            }


        }

        [PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(typeof(GridFilterMenu)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridFilterMenu FilterMenu
        {
            get
            {
                // Built once per control instance; RenderMode and the embedded-resource flags are
                // copied at this moment, so later changes on the grid do not reach a menu that
                // already exists.
                if (_filterMenu == null)
                {
                    _filterMenu = new GridFilterMenu(this) { ID = String.Format("rfltMenu"), ClickToOpen = true, RenderMode = this.RenderMode };
                    // Each embedded-resource flag is copied only when it has been stored
                    // explicitly in the grid's ViewState; otherwise the menu keeps its own
                    // default. The header context menu, by contrast, copies the grid's property
                    // values unconditionally.
                    if (ViewState["EnableEmbeddedScripts"] != null)
                    {
                        _filterMenu.EnableEmbeddedScripts = (bool)ViewState["EnableEmbeddedScripts"];
                    }
                    if (ViewState["EnableEmbeddedSkins"] != null)
                    {
                        _filterMenu.EnableEmbeddedSkins = (bool)ViewState["EnableEmbeddedSkins"];
                    }
                    if (ViewState["EnableEmbeddedBaseStylesheet"] != null)
                    {
                        _filterMenu.EnableEmbeddedBaseStylesheet = (bool)ViewState["EnableEmbeddedBaseStylesheet"];
                    }
                    // The skin is assigned at the menu's PreRender rather than here, so it
                    // reflects RuntimeSkin as it stands late in the page cycle.
                    _filterMenu.PreRender += delegate(object sender, EventArgs e)
                    {
                        ((GridFilterMenu)sender).Skin = RuntimeSkin;
                    };
                    if (!DesignMode)
                    {
                        _filterMenu.EnableTheming = EnableTheming;
                    }
                    // Items reflect FilterType at creation time; because the menu is cached, a
                    // later change of FilterType does not rebuild them.
                    CreateFilterMenuItems(_filterMenu);

                    // At design time the menu is hidden and added to the grid's Controls. At run
                    // time it is not added here, and it is visible only when some column in the
                    // master table or any nested detail table shows a filter icon.
                    _filterMenu.Visible = !DesignMode;

                    if (!DesignMode)
                    {
                        _filterMenu.Visible = this.HasFilterIcon(MasterTableView);
                    }
                    else
                    {
                        this.Controls.Add(_filterMenu);
                    }
                }
               
                return _filterMenu;
            }
        }

        private void CreateFilterMenuItems(GridFilterMenu gridFilterMenu)
        {
            // Clearing first means a repeated call replaces the items instead of appending to
            // them.
            gridFilterMenu.Items.Clear();

            // FilterOptions yields a flat list of function items. Combined nests the same items
            // under one "Filter Options" parent and also adds the check-list item. CheckList
            // yields only the check-list item. Any other FilterType leaves the menu empty.
            if (FilterType == GridFilterType.FilterOptions || FilterType == GridFilterType.Combined)
            {
                RadMenuItem combinedFilterOptions = null;

                if (FilterType == GridFilterType.Combined)
                {
                    combinedFilterOptions = new RadMenuItem("Filter Options");
                    combinedFilterOptions.CssClass = "RadFilterMenu_Combined";
                    // Combined mode overrides the ClickToOpen = true that the FilterMenu getter
                    // sets at creation.
                    gridFilterMenu.ClickToOpen = false;
                    gridFilterMenu.Items.Add(combinedFilterOptions);
                }

                int itemCount = 0;
                // One item per name declared in GridKnownFunction, in declaration order. Each
                // item's text is localized through GetFilterMenuItemText, and its Value holds the
                // enum name, which _filterMenu_ItemClick passes on as the filter function.
                foreach (string key in Enum.GetNames(typeof(GridKnownFunction)))
                {
                    RadMenuItem item = new RadMenuItem(GetFilterMenuItemText(key));
                    item.Value = key;
                    // Both attributes start empty. With an empty tableID, _filterMenu_ItemClick
                    // resolves no view and does nothing, so these attributes must hold a table ID
                    // and a column name by the time a click is handled.
                    item.Attributes.Add("columnUniqueName", "");
                    item.Attributes.Add("tableID", "");
                    item.Value = key;
                    item.ID = String.Format("Item{0}", itemCount);
                    item.PostBack = false;
                    if (combinedFilterOptions != null)
                    {
                        combinedFilterOptions.Items.Add(item);
                    }
                    else
                    {
                        gridFilterMenu.Items.Add(item);
                    }
                }
            }

            if (FilterType == GridFilterType.CheckList || FilterType == GridFilterType.Combined)
            {
                // The check-list CSS class goes on the whole menu, so in Combined mode it applies
                // to the function items as well.
                gridFilterMenu.CssClass = "RadFilterMenu_CheckList";
                RadMenuItem item = new RadMenuItem();
                // A single item whose content is a ListBoxMenuTemplate bound to this grid; the
                // item carries no text or value of its own.
                item.Template = new ListBoxMenuTemplate(this, false) { };
                gridFilterMenu.Items.Add(item);
            }
        }

        internal string GetFilterMenuItemText(string gridKnownFunctionText)
        {
            // The resource key is the function name followed by "Text"; for example, a function
            // name N looks up the localized string stored under "NText".
            return Localization.GetStringFromViewState(String.Format("{0}Text", gridKnownFunctionText));
        }

        private bool HasFilterIcon(GridTableView view)
        {
            // Depth-first search: returns true at the first render column with ShowFilterIcon in
            // this view, otherwise recurses into each detail table. It returns false only when no
            // view in the whole hierarchy shows an icon.
            foreach (GridColumn column in view.RenderColumns)
            {
                if (column.ShowFilterIcon)
                    return true;
            }

            if (view.HasDetailTables)
            {
                foreach (GridTableView detailView in view.DetailTables)
                {
                    if (this.HasFilterIcon(detailView))
                        return true;
                }
            }

            return false;
        }

        private void _filterMenu_ItemClick(object sender, RadMenuEventArgs e)
        {
            // The item's Value is the filter function name, and its attributes name the target
            // column and table, as prepared in CreateFilterMenuItems.
            string filterFunctionString = e.Item.Value;
            string columnUniqueName = e.Item.Attributes["columnUniqueName"];
            string tableID = e.Item.Attributes["tableID"];

            GridTableView view = null;
            // A table ID equal to the grid's own UniqueID means the master table. Any other
            // non-empty ID is resolved through Page.FindControl, and an empty or unresolved ID
            // ends the handler with no action.
            if (tableID == this.UniqueID)
            {
                view = this.MasterTableView;
            }
            else if (!String.IsNullOrEmpty(tableID))
            {
                view = this.Page.FindControl(tableID) as GridTableView;
            }

            if (view == null)
                return;

            // Any rows in edit mode are taken out of it before the filter command runs.
            this.EditIndexes.Clear();

            // The command is raised from the view's first filtering item, with FilterCommandName
            // and a Pair of the function name and the column unique name as its argument.
            GridFilteringItem item = view.GetItems(GridItemType.FilteringItem)[0] as GridFilteringItem;
            item.FireCommandEvent(FilterCommandName, new Pair(filterFunctionString, columnUniqueName));
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(typeof(GridHeaderContextMenu))]
        public GridHeaderContextMenu HeaderContextMenu
        {
            get
            {
                if (_headerContextMenu == null)
                {
                    // Unlike the filter menu, the embedded-resource flags here come straight from
                    // the grid's properties, and the ID is fixed as "rghcMenu".
                    _headerContextMenu = new GridHeaderContextMenu(this) { RenderMode = this.RenderMode, ID = "rghcMenu", EnableAutoScroll = true, EnableEmbeddedScripts = EnableEmbeddedScripts, EnableEmbeddedSkins = EnableEmbeddedSkins, EnableEmbeddedBaseStylesheet = EnableEmbeddedBaseStylesheet };
                    // At PreRender the runtime skin is applied and the CSS class is built from it;
                    // for example, a skin named Blue gives "GridContextMenu GridContextMenu_Blue".
                    _headerContextMenu.PreRender += delegate(object sender, EventArgs e)
                    {
                        (sender as GridHeaderContextMenu).Skin = RuntimeSkin;
                        (sender as GridHeaderContextMenu).CssClass = string.Format("GridContextMenu GridContextMenu_{0}", RuntimeSkin);
                    };
                    // The click handler is attached once, when the menu is first created, because
                    // creation happens only once per instance.
                    _headerContextMenu.ItemClick += new RadMenuEventHandler(headerContextMenu_ItemClick);
                    // At run time the menu items are generated here. At design time the menu gets
                    // no items and is added to Controls but kept hidden.
                    if (!DesignMode)
                    {
                        _headerContextMenu.EnableTheming = EnableTheming;
                        _headerContextMenu.GenerateMenuItems();
                    }
                    else
                    {
                        this.Controls.Add(_headerContextMenu);
                        _headerContextMenu.Visible = false;
                    }
                }

                return _headerContextMenu;
            }
        }

        protected void headerContextMenu_ItemClick(object sender, RadMenuEventArgs e)
        {
            // This menu's items carry "ColumnName" and "TableID" attributes, capitalized
            // differently from the filter menu's "columnUniqueName" and "tableID".
            string columnName = e.Item.Attributes["ColumnName"];

            string tableID = e.Item.Attributes["TableID"];

            // A table ID matching the grid's UniqueID selects the master table, a non-null ID is
            // looked up on the page, and an unresolved view ends the handler.
            GridTableView view = null;
            if (tableID == this.UniqueID)
            {
                view = MasterTableView;
            }
            else if (tableID != null)
            {
                view = Page.FindControl(tableID) as GridTableView;
            }

            if (view == null)
                return;

            this.EditIndexes.Clear();

            GridSortExpression sortExpr = null;

            // An existing sort expression for the column is fetched so that its order can be
            // reported as the old order in the sort event.
            bool found = view.SortExpressions.TryGetExpression(columnName, out sortExpr);

            GridSortOrder oldSortOrder = GridSortOrder.None;

            GridSortOrder sortOrder = GridSortOrder.None;

            if (found)
            {
                oldSortOrder = sortExpr.SortOrder;
            }

            // Matching is by substring on the item's Value: "None" is checked first, then "Asc".
            // Any other value means Descending, so a value containing both "None" and "Asc" counts
            // as None.
            if (e.Item.Value.IndexOf("None") > -1)
            {
                // When removing, an existing expression is dropped. If there was none, a fresh
                // expression is built only so the event argument has a field name; it is never
                // added to the view. In both cases the new order stays None.
                if (found)
                {
                    view.SortExpressions.RemoveSortExpression(sortExpr);
                }
                else
                {
                    sortExpr = new GridSortExpression();
                    sortExpr.FieldName = columnName;
                }
            }
            else
            {
                // A new expression with the chosen order is added to the view, and its order
                // becomes the new order reported to the sort event.
                sortExpr = new GridSortExpression();
                sortExpr.FieldName = columnName;
                sortExpr.SortOrder = e.Item.Value.IndexOf("Asc") > -1 ? GridSortOrder.Ascending : GridSortOrder.Descending;

                view.SortExpressions.AddSortExpression(sortExpr);
                sortOrder = sortExpr.SortOrder;
            }

            // The item passed to the sort event is the first data item of the master table if
            // there is one, otherwise its first header item, or null if it has neither. This holds
            // even when the sorted view is a detail table.
            GridItem header = null;
            if (this.MasterTableView.Items.Count > 0)
            {
                header = this.MasterTableView.Items[0];
            }
            else
            {
                GridItem[] headerItems = this.MasterTableView.GetItems(GridItemType.Header);
                if (headerItems.Length > 0)
                {
                    header = headerItems[0];
                }
            }

            // The sort event receives the expression's string form and the old and new orders, and
            // the view is rebound afterwards so its data reflects the updated sort expressions.
            GridSortCommandEventArgs cellE = new GridSortCommandEventArgs(header, this, sortExpr.ToString(), oldSortOrder, sortOrder);
            CallOnSortCommand(cellE);
            view.Rebind();
        }

        #endregion

        #region Internal Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        internal string ViewStateString
        {
            get
            {
                // Exposes the stored asynchronous view state string as it is, without computing
                // it.
                return this._savedViewStateAsync;
            }
        }

        [DesignOnly(true)]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        internal bool DesignTimePopulateColumns
        {
            get
            {
                return this._designTimePopulatColumns;
            }
            set
            {
                this._designTimePopulatColumns = value;
            }
        }

        internal Hashtable GroupColsState
        {
            get
            {
                // Created on first access, so callers always receive a hashtable, never null.
                if (this.groupColState == null)
                    this.groupColState = new Hashtable();
                return this.groupColState;
            }
        }

        internal Hashtable HierarchyColsExpandedState
        {
            get
            {
                // Created lazily in the same way as GroupColsState, so readers never see null.
                if (this.hierarchyColsExpandedState == null)
                    this.hierarchyColsExpandedState = new Hashtable();
                return this.hierarchyColsExpandedState;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the collection of Columns of the Master table
        /// </summary>
        [Browsable(false),
        Category("Default"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Description("GridDataTable_Columns"),
        MergableProperty(false),
        DefaultValue(null)
        ]
        public virtual GridColumnCollection Columns
        {
            get
            {
                // Only the master table's columns are returned; columns of detail tables are not
                // included.
                return this.MasterTableView.Columns;
            }
        }

        #endregion

        internal void PrepareItems()
        {
            // Each hierarchical index in SelectedIndexes that resolves to an item marks that item
            // as selected; indexes with no matching item are skipped. Row visibility is then
            // prepared for the master table and recursively below it.
            foreach (string hierachyIndex in this.SelectedIndexes)
            {
                GridItem selItem = Items.FindByHierarchyIndex(hierachyIndex);
                if (selItem != null)
                {
                    selItem.SetSelected(true);
                }
            }
            if (this.MasterTableView != null)
            {
                PrepareRowsVisibility(this.MasterTableView);
                PrepareRowsVisibilityRecursive(this.MasterTableView);
            }
        }

        internal void FinishedDetailDataBind()
        {
            // Re-initializes the group panel for this grid after a detail table has been
            // data-bound.
            this.GroupPanel.InitializeIn(this, false);
        }

        private int lastSelectedItemIndex
        {
            get
            {
                // Reads as -1 until a value has been stored, for example from the posted
                // "lastSelectedItemIndex" entry.
                object lastIndex = ViewState["lastSelectedItemIndex"];

                if (lastIndex == null)
                {
                    return -1;
                }

                return (int)lastIndex;
            }
            set
            {
                ViewState["lastSelectedItemIndex"] = value;
            }
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        protected override bool LoadClientState(Dictionary<string, object> clientState)
        {
            // The base implementation runs first, and the grid-specific entries are applied after
            // it.
            base.LoadClientState(clientState);

            // TryParse leaves the field false when the posted text is not a valid boolean.
            if (clientState.ContainsKey("shouldFocusOnPage"))
            {
                bool.TryParse(clientState["shouldFocusOnPage"].ToString(), out shouldFocusOnPage);
            }

            // This entry, like several below, is read with the indexer and no ContainsKey check,
            // so the posted dictionary must contain the key, possibly with a null value.
            if (clientState["popUpLocations"] != null)
            {
                Dictionary<string, object> dictClientState = clientState["popUpLocations"] as Dictionary<string, object>;

                foreach (KeyValuePair<string, object> item in dictClientState)
                {
                    if (!String.IsNullOrEmpty(item.Key))
                    {
                        Pair locs = new Pair();
                        // Each value is a "first,second" string parsed with the invariant culture;
                        // for example, "120px,40px" becomes a Pair of 120px and 40px. An existing
                        // key is overwritten and entries with an empty key are skipped.
                        locs.First = Unit.Parse(item.Value.ToString().Split(',')[0].ToString(), CultureInfo.InvariantCulture);
                        locs.Second = Unit.Parse(item.Value.ToString().Split(',')[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                        if (!_popUpLocations.ContainsKey(item.Key))
                        {
                            _popUpLocations.Add(item.Key, locs);
                        }
                        else
                        {
                            _popUpLocations[item.Key] = locs;
                        }
                    }
                }
            }


            //restore selected items
            if (clientState["selectedIndexes"] != null)
            {
                // The selection is compared in both directions. A non-empty posted index missing
                // from SelectedIndexes, or a current index missing from the posted list, forces a
                // rebuild. For example, posted {"0","2"} against current {"0"} rebuilds; equal
                // sets leave the selection and the flag untouched.
                bool reSelect = false;
                foreach (string index in (object[])clientState["selectedIndexes"])
                {
                    if (!string.IsNullOrEmpty(index))
                    {
                        if (!this.SelectedIndexes.Contains(index))
                        {
                            reSelect = true;
                            break;
                        }
                    }
                }

                if (!reSelect)
                {
                    List<object> selInd = new List<object>((object[])clientState["selectedIndexes"]);
                    foreach (string index in this.SelectedIndexes)
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            if (!selInd.Contains(index))
                            {
                                reSelect = true;
                                break;
                            }
                        }
                    }


                }

                if (reSelect)
                {
                    // On rebuild the selection is replaced by the posted non-empty indexes and
                    // RowClickOnly is reset. The change flag is raised only if at least one index
                    // was posted, so a selection cleared on the client does not raise it.
                    SelectedIndexes.Clear();
                    RowClickOnly = false;
                    int selCount = 0;
                    foreach (string index in (object[])clientState["selectedIndexes"])
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            SelectedIndexes.Add(index);
                            selCount++;
                        }

                    }

                    if (selCount > 0)
                    {
                        ShouldCallOnSelectedIndexChanged = true;
                    }
                }
            }

            if (clientState.ContainsKey("lastSelectedItemIndex"))
            {
                // The cast requires the posted value to be a boxed int.
                this.lastSelectedItemIndex = (int)clientState["lastSelectedItemIndex"];
            }

            //restore selected cells
            if (clientState["selectedCellsIndexes"] != null)
            {
                // Cell selection uses the same two-way comparison as row selection, and raises
                // ShouldCallOnSelectedCellChanged when a rebuild adds at least one index.
                bool reSelect = false;
                foreach (string index in (object[])clientState["selectedCellsIndexes"])
                {
                    if (!string.IsNullOrEmpty(index))
                    {
                        if (!this.SelectedCellIndexes.Contains(index))
                        {
                            reSelect = true;
                            break;
                        }
                    }
                }

                if (!reSelect)
                {
                    List<object> selInd = new List<object>((object[])clientState["selectedCellsIndexes"]);
                    foreach (string index in this.SelectedCellIndexes)
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            if (!selInd.Contains(index))
                            {
                                reSelect = true;
                                break;
                            }
                        }
                    }
                }

                if (reSelect)
                {
                    SelectedCellIndexes.Clear();
                    int selCount = 0;
                    foreach (string index in (object[])clientState["selectedCellsIndexes"])
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            SelectedCellIndexes.Add(index);
                            selCount++;
                        }

                    }

                    if (selCount > 0)
                    {
                        ShouldCallOnSelectedCellChanged = true;
                    }

                }

            }

            //restore unselectable items indexes
            if (clientState["unselectableItemsIndexes"] != null)
            {
                // Client-unselectable indexes follow the same pattern; when a rebuild adds any
                // index, it raises ShouldCallOnSelectedIndexChanged.
                bool reSelect = false;
                foreach (string index in (object[])clientState["unselectableItemsIndexes"])
                {
                    if (!string.IsNullOrEmpty(index))
                    {
                        if (!this.ClientUnselectableIndexes.Contains(index))
                        {
                            reSelect = true;
                            break;
                        }
                    }
                }

                if (!reSelect)
                {
                    List<object> selInd = new List<object>((object[])clientState["unselectableItemsIndexes"]);
                    foreach (string index in this.ClientUnselectableIndexes)
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            if (!selInd.Contains(index))
                            {
                                reSelect = true;
                                break;
                            }
                        }
                    }
                }

                if (reSelect)
                {
                    ClientUnselectableIndexes.Clear();
                    RowClickOnly = false;
                    int selCount = 0;
                    foreach (string index in (object[])clientState["unselectableItemsIndexes"])
                    {
                        if (!string.IsNullOrEmpty(index))
                        {
                            ClientUnselectableIndexes.Add(index);
                            selCount++;
                        }

                    }

                    if (selCount > 0)
                    {
                        ShouldCallOnSelectedIndexChanged = true;
                    }
                }
            }

            if (clientState["deletedItems"] != null)
            {
                // The posted deleted items are kept as they arrive, and the delete flag is raised
                // whenever the entry is present, even for an empty array.
                this.deletedItems = (object[])clientState["deletedItems"];
                ShouldCallClientDeleteCommand = true;
            }

            if (clientState["draggedItemsIndexes"] != null)
            {
                draggedItemsIndexes = (object[])clientState["draggedItemsIndexes"];
            }

            if (clientState["expandedGroupItems"] != null)
            {
                foreach (string item in (object[])clientState["expandedGroupItems"])
                {
                    // Each entry is "tableID!rowIndex". The row at that index in the view's
                    // rendered table has its Expanded state toggled if it is a group header, so an
                    // entry posted twice toggles the row back.
                    string tableID = item.Split('!')[0];
                    string index = item.Split('!')[1];
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;

                    if (view != null)
                    {
                        TableRow row = view.GetGridTable().Rows[int.Parse(index)];

                        if (row is GridGroupHeaderItem)
                        {
                            (row as GridGroupHeaderItem).Expanded = !(row as GridGroupHeaderItem).Expanded;
                        }
                    }
                }
            }

            if (clientState["expandedFilterItems"] != null)
            {
                foreach (string item in (object[])clientState["expandedFilterItems"])
                {
                    // Only the table ID part is used. Each occurrence toggles both the view's
                    // IsFilterItemExpanded and the Expanded state of its first filtering item.
                    string tableID = item.Split('!')[0];
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;
                    if (view != null)
                    {
                        view.IsFilterItemExpanded = !view.IsFilterItemExpanded;
                        GridItem[] items = view.GetItems(GridItemType.FilteringItem);
                        if (items.Length > 0)
                        {
                            items[0].Expanded = !items[0].Expanded;
                        }

                    }
                }
            }

            if (clientState["expandedItems"] != null)
            {
                object[] itemIndexes = (object[])clientState["expandedItems"];
                // Repeated indexes cancel in pairs: the first occurrence stores true and each
                // repeat flips it. For example, "1_0" posted three times ends true and is toggled,
                // while posted twice it ends false and is left alone.
                Dictionary<string, bool> items = new Dictionary<string, bool>();
                foreach (string index in itemIndexes)
                {
                    if (!string.IsNullOrEmpty(index))
                    {
                        if (items.ContainsKey(index))
                        {
                            items[index] = !items[index];
                        }
                        else
                        {
                            items.Add(index, true);
                        }
                    }
                }

                foreach (KeyValuePair<string, bool> item in items)
                {
                    // Items are looked up by key only when the grid has items, and keys that
                    // resolve to no item are skipped. Each remaining item's Expanded state is
                    // flipped once.
                    if (item.Value == true && Items.Count > 0)
                    {
                        GridDataItem dataItem = Items[item.Key];
                        if (dataItem != null)
                        {
                            dataItem.Expanded = !dataItem.Expanded;
                        }
                    }
                }
            }

            if (clientState.ContainsKey("hierarchyState"))
            {
                // Maps a table ID to whether its hierarchy is expanded. Each expand column's
                // header button gets rgCollapse when expanded and rgExpand otherwise; the button
                // is looked up first among the multi-header cells by column unique name, then in
                // the header cell named by the column.
                Dictionary<string, object> hcs = clientState["hierarchyState"] as Dictionary<string, object>;
                if (hcs != null)
                {
                    foreach (KeyValuePair<string, object> kv in hcs)
                    {
                        bool isExpanded = (bool)kv.Value;
                        GridTableView view = this.Page.FindControl(kv.Key) as GridTableView;
                        GridHeaderItem header = view.GetItems(GridItemType.Header)[0] as GridHeaderItem;
                        IEnumerable<GridColumn> columns = from col in view.RenderColumns
                                                          where col is GridExpandColumn
                                                          select col;
                        WebControl el = null;
                        foreach (GridColumn column in columns)
                        {
                            if (header.MultiHeaderCells != null)
                            {
                                for (int i = 0; i < header.MultiHeaderCells.Count; i++)
                                {
                                    GridColumn headerColumn = header.MultiHeaderCells[i] as GridColumn;
                                    if (headerColumn != null && headerColumn.UniqueName == column.UniqueName)
                                    {
                                        el = header.Cells[i].Controls[0] as WebControl;
                                        break;
                                    }
                                }
                            }
                            if (el == null) el = header[column.UniqueName].Controls[0] as WebControl;

                            if (isExpanded)
                            {
                                el.CssClass = "rgCollapse";
                            }
                            else
                            {
                                el.CssClass = "rgExpand";
                            }
                        }
                    }
                }
            }

            if (clientState.ContainsKey("groupColsState"))
            {
                Dictionary<string, object> gcs = clientState["groupColsState"] as Dictionary<string, object>;
                if (gcs != null)
                {
                    foreach (KeyValuePair<string, object> kv in gcs)
                    {
                        // Maps a table ID to an array of per-cell states, where index i refers to
                        // header cell i. Cells are walked left to right, and a cell's first
                        // control is shown only if the previous control is rgCollapse, visible and
                        // not display:none; otherwise it is hidden.
                        object[] states = kv.Value as object[];
                        GridTableView view = this.Page.FindControl(kv.Key) as GridTableView;
                        GridHeaderItem header = view.GetItems(GridItemType.Header)[0] as GridHeaderItem;

                        WebControl previousColumn = null;
                        for (int i = 0; i < states.Count(); i++)
                        {
                            if (header.Cells[i].Controls.Count > 0)
                            {
                                WebControl currentColumn = header.Cells[i].Controls[0] as WebControl;
                                if (previousColumn != null)
                                {
                                    if (previousColumn.CssClass == "rgCollapse" && previousColumn.Visible && previousColumn.Style["display"] != "none")
                                    {
                                        currentColumn.Style.Add("display", "");
                                    }
                                    else
                                    {
                                        currentColumn.Style.Add("display", "none");
                                    }
                                }
                                // A true state sets rgCollapse, false sets rgExpand, and null
                                // keeps the current class. Because each class is set before the
                                // next cell is checked, states [true,false,true] show cell 1 but
                                // hide cell 2. Cells without controls are skipped and do not
                                // replace previousColumn.
                                if (states[i] != null)
                                {
                                    currentColumn.CssClass = (bool)states[i] ? "rgCollapse" : "rgExpand";
                                }


                                previousColumn = currentColumn;
                            }

                        }
                    }
                }
            }

            if (clientState["reorderedColumns"] != null)
            {
                // The posted order is kept for later processing, and the reorder flag records that
                // it needs applying.
                reorderedColumns = (object[])clientState["reorderedColumns"];
                this._shouldCallColumnsReorder = true;
            }

            if (clientState.ContainsKey("activeRowIndex"))
            {
                // The active row index is stored in ClientSettings as the posted string.
                ClientSettings.ActiveRowIndex = (string)clientState["activeRowIndex"];
            }

            if (clientState.ContainsKey("hidedItems"))
            {
                // The value is a list of "tableID,itemIndex;" entries, and its final character is
                // removed before splitting. For example, "T1,0;T1,2;" hides grid items 0 and 2,
                // which are looked up by index in Items.
                string hItems = (string)clientState["hidedItems"];
                string[] newHidden = hItems.Remove(hItems.Length - 1, 1).Split(';');
                foreach (string hitem in newHidden)
                {
                    string[] hitemAttributes = hitem.Split(',');
                    string tableID = hitemAttributes[0];
                    string itemIndex = hitemAttributes[1];
                    if (Items.Count > 0)
                    {
                        Items[itemIndex].Display = false;
                    }
                }
            }

            if (clientState.ContainsKey("showedItems"))
            {
                // Same format as the hidden list, but sets Display to true. Because it runs after
                // that list, an item named in both ends up displayed.
                string sItems = (string)clientState["showedItems"];
                string[] removeShow = sItems.Remove(sItems.Length - 1, 1).Split(';');
                foreach (string ritem in removeShow)
                {
                    string[] sitemAttributes = ritem.Split(',');
                    string tableID = sitemAttributes[0];
                    string itemIndex = sitemAttributes[1];
                    if (Items.Count > 0)
                    {
                        Items[itemIndex].Display = true;
                    }

                }
            }

            if (clientState.ContainsKey("hidedColumns"))
            {
                // Each entry is "tableID,columnUniqueName". The posted strings are copied into
                // hidedColumns and each matching column is hidden; views not found on the page are
                // skipped.
                object[] newHidded = (object[])clientState["hidedColumns"];
                hidedColumns = new string[newHidded.Length];
                int i = 0;
                foreach (string newHItem in newHidded)
                {
                    hidedColumns[i++] = newHItem;
                    string[] newHItemAttributes = newHItem.Split(',');
                    string tableID = newHItemAttributes[0];
                    string notHiddenCellName = newHItemAttributes[1];
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;
                    if (view != null)
                    {
                        GridColumn column = view.GetColumn(notHiddenCellName);
                        column.Display = false;
                    }
                }
            }

            if (clientState.ContainsKey("showedColumns"))
            {
                // Copied into showedColumns and applied after the hidden columns, so a column
                // listed in both ends up displayed.
                object[] removeShowedColumns = (object[])clientState["showedColumns"];
                showedColumns = new string[removeShowedColumns.Length];
                int i = 0;
                foreach (string removeItem in removeShowedColumns)
                {
                    showedColumns[i++] = removeItem;
                    string[] removeItemAttributes = removeItem.Split(',');
                    string tableID = removeItemAttributes[0];
                    string notHiddenCellName = removeItemAttributes[1];
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;
                    if (view != null)
                    {
                        GridColumn column = view.GetColumn(notHiddenCellName);
                        column.Display = true;
                    }
                }
            }

            if (clientState.ContainsKey("checkListFilterKeys") && clientState.ContainsKey("checkListFilterValues"))
            {
                // The keys and values are parallel arrays: the i-th "tableID,columnUniqueName" key
                // pairs with the i-th value array. i advances even when the view is not found, so
                // the pairing stays aligned.
                object[] keys = (object[])clientState["checkListFilterKeys"];
                int i = 0;
                foreach (object s in keys)
                {
                    string[] attributes = ((string)s).Split(',');
                    string tableID = attributes[0];
                    string columnUniqueName = attributes[1];
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;
                    if (view != null)
                    {
                        GridColumn column = view.GetColumn(columnUniqueName);
                        object[] values = (object[])((object[])clientState["checkListFilterValues"])[i];
                        if (values != null)
                        {
                            // The posted values become the column's filter list as strings; a null
                            // value array leaves the existing list in place.
                            column.ListOfFilterValues = Array.ConvertAll(values, item => item.ToString());
                        }

                    }
                    i++;
                }
            }

            if (clientState.ContainsKey("resizedItems"))
            {
                // Entries have the form "tableID,itemIndex,height;" with a trailing separator that
                // is removed first. For example, "T1,3,40px;" sets item 3's height to 40px.
                string resizedItems = (string)clientState["resizedItems"];
                string[] cellsWidth = resizedItems.Remove(resizedItems.Length - 1, 1).Split(';');
                foreach (string cellWidth in cellsWidth)
                {
                    string[] cellWidthAtb = cellWidth.Split(',');
                    string tableID = cellWidthAtb[0];
                    string itemIndex = cellWidthAtb[1];
                    Unit height = Unit.Parse(cellWidthAtb[2]);
                    if (Items.Count > 0)
                    {
                        Items[itemIndex].Height = height;
                    }
                }
            }

            if (clientState.ContainsKey("resizedColumns"))
            {
                // Same format as resizedItems, but the third part is a width applied to the named
                // column's header style in the resolved view.
                string resizedCells = (string)clientState["resizedColumns"];
                string[] cellsWidth = resizedCells.Remove(resizedCells.Length - 1, 1).Split(';');

                foreach (string cellWidth in cellsWidth)
                {
                    string[] cellWidthAtb = cellWidth.Split(',');
                    string tableID = cellWidthAtb[0];
                    string columnUniqueName = cellWidthAtb[1];
                    Unit width = Unit.Parse(cellWidthAtb[2]);
                    GridTableView view = this.Page.FindControl(tableID) as GridTableView;
                    if (view != null)
                    {
                        view.GetColumn(columnUniqueName).HeaderStyle.Width = width;
                    }
                }
            }

            ////detect the scros position
            if (clientState.ContainsKey("scrolledPosition"))
            {
                // The posted "top,left" string is split and both parts are stored as text, without
                // parsing.
                string[] scrolledPosition = ((string)clientState["scrolledPosition"]).Split(',');
                ClientSettings.Scrolling.ScrollTop = scrolledPosition[0];
                ClientSettings.Scrolling.ScrollLeft = scrolledPosition[1];
            }

            if (clientState.ContainsKey("currentPageIndex"))
            {
                // The cast requires the posted page index to be a boxed int.
                ClientSettings.Virtualization.CurrentPageIndex = (int)clientState["currentPageIndex"];
            }

            if (clientState.ContainsKey("itemAtTop"))
            {
                // itemAtTop is parsed as a decimal from its text, and startIndex is read alongside
                // it, so both must be posted together.
                ClientSettings.Virtualization.ItemAtTop = decimal.Parse(clientState["itemAtTop"].ToString());
                ClientSettings.Virtualization.StartIndex = (int)clientState["startIndex"];
            }

            if (clientState.ContainsKey("resizedControl"))
            {
                // Entries are "id,width" separated by ';', with no trailing character removed. The
                // master table's width has "px" stripped and is parsed as an int, so "800px" gives
                // 800; unparsable text leaves 0.
                string[] resizedControls = ((string)clientState["resizedControl"]).Split(';');
                int masterWidth = 0;
                foreach (string item in resizedControls)
                {

                    string[] itemAtb = item.Split(',');
                    if (itemAtb[0] == MasterTableView.UniqueID)
                    {
                        int.TryParse(itemAtb[1].Replace("px", ""), out masterWidth);
                    }
                    else
                    {
                        GridTableView view = this.Page.FindControl(itemAtb[0]) as GridTableView;
                        // For detail views found on the page, a non-empty width is parsed directly
                        // as a Unit.
                        if (view != null && !string.IsNullOrEmpty(itemAtb[1]))
                        {
                            view.Width = Unit.Parse(itemAtb[1]);
                        }
                    }
                }

                // A zero master width means no change. Otherwise the width, for example 800, goes
                // to the master table as 800px when scrolling is enabled, and to the grid itself
                // when it is not.
                if (masterWidth != 0)
                {
                    if (ClientSettings.Scrolling.AllowScroll)
                    {
                        MasterTableView.Width = Unit.Pixel(masterWidth);
                    }
                    else
                    {
                        this.Width = Unit.Pixel(masterWidth);
                    }

                }
            }

            // Returns true when any of the three event flags is set, whether by this call or
            // earlier.
            if (ShouldCallOnSelectedIndexChanged || ShouldCallClientDeleteCommand || ShouldCallOnSelectedCellChanged)
            {
                return true;
            }
            return false;
        }
    }

    #endregion
}
