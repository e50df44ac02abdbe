/*
 * Holds the grid's shared state and ties the ASP.NET control lifecycle to its master table view.
 * Settings objects are created on first read, flags are kept in ViewState, and several properties
 * simply forward to MasterTableView. Events are stored in the control's Events list under static
 * key objects and raised by small helper methods. Row commands bubble up to OnBubbleEvent, which
 * first raises ItemCommand and then, unless a handler canceled it, changes selection, page, sort,
 * delete, insert or edit state on the row's owning table view and rebinds that view. On postback
 * the JSON client state is read; on a callback, RaiseCallbackEvent stores the argument so
 * GetCallbackResult can run it and return the master table's markup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The grid's state, events, data binding and rendering, which the other RadGrid files use.
    /// </summary>
    public partial class RadGrid
    {
        /// <summary>
        /// Command names that rows and buttons send as CommandName. OnBubbleEvent matches Select,
        /// Page, Sort, RebindGrid, Delete, PerformInsert, Edit, Update, Cancel and BatchEdit
        /// against these. Any other name only raises ItemCommand.
        /// </summary>
        public const string BatchEditCommandName = "BatchEdit";
        public const string InitInsertCommandName = "InitInsert";
        public const string CancelCommandName = "Cancel";
        public const string SelectCommandName = "Select";
        public const string EditCommandName = "Edit";
        public const string UpdateCommandName = "Update";
        public const string DeleteCommandName = "Delete";
        public const string PerformInsertCommandName = "PerformInsert";
        public const string RebindGridCommandName = "RebindGrid";
        public const string SortCommandName = "Sort";
        public const string HeaderSortCommandName = "HeaderSort";
        public const string ClearSortCommandName = "ClearSort";
        public const string PageCommandName = "Page";
        public const string ExportToExcelCommandName = "ExportToExcel";
        public const string ExportToWordCommandName = "ExportToWord";
        public const string ExportToCsvCommandName = "ExportToCsv";
        public const string ExportToPdfCommandName = "ExportToPdf";
        public const string EditSelectedCommandName = "EditSelected";
        public const string DeleteSelectedCommandName = "DeleteSelected";
        public const string UpdateEditedCommandName = "UpdateEdited";
        public const string EditAllCommandName = "EditAll";
        public const string CancelAllCommandName = "CancelAll";
        public const string FilterCommandName = "Filter";
        public const string ClearFilterCommandName = "ClearFilter";
        public const string HeaderContextMenuFilterCommandName = "HeaderContextMenuFilter";
        public const string ExpandCollapseCommandName = "ExpandCollapse";
        public const string ExpandCollapseAllCommandName = "ExpandCollapseAll";
        public const string GroupsCustomExpandCollapseCommandName = "GroupsCustomExpandCollapse";

        /// <summary>
        /// Keys into the control's Events list. Each key is a distinct object, so the handler lists
        /// of different events never mix, and because they are static they add nothing per grid
        /// instance.
        /// </summary>
        private static readonly object EventColumnsReorder = new object();
        private static readonly object EventDetailTableDataBind = new object();
        private static readonly object EventGroupsChanging = new object();
        private static readonly object EventSortCommand = new object();
        private static readonly object EventItemCommand = new object();
        private static readonly object EventDeleteCommand = new object();
        private static readonly object EventInsertCommand = new object();
        private static readonly object EventRowDrop = new object();
        private static readonly object EventSelectedIndexChanged = new object();

        private GridTableView masterTableView;
        private GridClientSettings clientSettings;
        private GridPagerStyle pagerStyle;
        private GridGroupPanel groupPanel;
        private GridLocalization localization;
        private TableItemStyle activeItemStyle;
        private TableItemStyle selectedItemStyle;
        /// <summary>
        /// These collections are created once and never replaced, so a caller holding EditIndexes
        /// or SelectedIndexes always sees the live collection. The Select command adds hierarchical
        /// item indexes to the selected collection.
        /// </summary>
        private readonly GridIndexCollection editIndexes = new GridIndexCollection();
        private readonly GridIndexCollection selectedIndexes = new GridIndexCollection();
        private readonly List<string> selectedCellIndexes = new List<string>();
        /// <summary>
        /// Holds hierarchical item indexes. PrepareRowsVisibility compares them with each row's
        /// ItemIndexHierarchical and marks the rows that match.
        /// </summary>
        private readonly List<string> clientUnselectableIndexes = new List<string>();
        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult, which ASP.NET calls later in
        /// the same callback request. It is not cleared after use.
        /// </summary>
        private string callbackArgument;

        /// <summary>
        /// Reset to false by ClearActiveRowIndex only when clearFocus is true.
        /// </summary>
        private bool shouldFocusOnPage;
        private object[] deletedItems;
        /// <summary>
        /// Starts as an empty array rather than null, so code can enumerate it without a null
        /// check.
        /// </summary>
        private object[] draggedItemsIndexes = new object[0];
        private object[] reorderedColumns;
        private bool _shouldCallColumnsReorder;
        private string[] hidedColumns;
        private string[] showedColumns;
        private readonly Dictionary<string, Pair> _popUpLocations = new Dictionary<string, Pair>();
        private GridStatusBarItemSettings _statusBarItemSettings;
        private GridFilterMenu _filterMenu;
        private GridHeaderContextMenu _headerContextMenu;
        private string _savedViewStateAsync;
        private bool _designTimePopulatColumns;
        private Hashtable groupColState;
        private Hashtable hierarchyColsExpandedState;
        private HashSet<string> batchEditingOpenForEditEvents;
        private readonly List<Dictionary<string, object>> _gridTableViewsData = new List<Dictionary<string, object>>();

        /// <summary>
        /// RaisePostDataChangedEvent raises SelectedIndexChanged only when this flag is true.
        /// </summary>
        internal bool ShouldCallOnSelectedIndexChanged { get; set; }
        internal bool ShouldCallOnSelectedCellChanged { get; set; }
        internal bool ShouldCallClientDeleteCommand { get; set; }

        /// <summary>Reads the data again and binds the grid's views to it.</summary>
        public void Rebind()
        {
            // The master table reloads and binds first, so DataBound handlers run after its rows
            // have been rebuilt.
            MasterTableView.Rebind();
            OnDataBound(EventArgs.Empty);
        }

        public GridTableView MasterTableView
        {
            get
            {
                // Created on first access through the overridable CreateTableView, so a derived
                // grid can supply its own view type. The fixed ID ctl00 gives the master table the
                // same id on every request.
                if (masterTableView == null)
                {
                    masterTableView = CreateTableView();
                    masterTableView.ID = "ctl00";
                }
                return masterTableView;
            }
        }

        /// <summary>The data items of the master table.</summary>
        [Browsable(false)]
        public GridDataItemCollection Items
        {
            get
            {
                // EnsureChildControls runs CreateChildControls if it has not run yet, which puts
                // the master table into Controls before its rows are read.
                EnsureChildControls();
                return MasterTableView.Items;
            }
        }

        public GridClientSettings ClientSettings
        {
            // Created on first read, so this getter never returns null. PagerStyle and the two
            // item styles below follow the same pattern.
            get { return clientSettings ?? (clientSettings = new GridClientSettings()); }
        }

        public GridPagerStyle PagerStyle
        {
            get { return pagerStyle ?? (pagerStyle = new GridPagerStyle()); }
        }

        [Browsable(false)]
        public GridGroupPanel GroupPanel
        {
            get
            {
                if (groupPanel == null)
                {
                    // InitializeIn runs only once, when the panel is first created, and gives it
                    // the grid and the design-mode flag.
                    groupPanel = new GridGroupPanel { ID = "GroupPanel" };
                    groupPanel.InitializeIn(this, DesignMode);
                }
                return groupPanel;
            }
        }

        public GridLocalization Localization
        {
            // Unlike the other settings objects, this one is given the grid's ViewState.
            get { return localization ?? (localization = new GridLocalization(ViewState)); }
        }

        public TableItemStyle ActiveItemStyle
        {
            get { return activeItemStyle ?? (activeItemStyle = new TableItemStyle()); }
        }

        public TableItemStyle SelectedItemStyle
        {
            get { return selectedItemStyle ?? (selectedItemStyle = new TableItemStyle()); }
        }

        public bool AlwaysAutoBindOnPostBack
        {
            // A missing entry reads as false, so the default is off without anything being written
            // to view state.
            get { return ViewState["AlwaysAutoBindOnPostBack"] != null && (bool)ViewState["AlwaysAutoBindOnPostBack"]; }
            set { ViewState["AlwaysAutoBindOnPostBack"] = value; }
        }

        internal bool RowClickOnly
        {
            get { return ViewState["RowClickOnly"] != null && (bool)ViewState["RowClickOnly"]; }
            set { ViewState["RowClickOnly"] = value; }
        }

        /// <summary>Rows per page; also the master table's page size.</summary>
        public int PageSize
        {
            // Has no storage of its own; both the getter and the setter go straight to the master
            // table.
            get { return MasterTableView.PageSize; }
            set { MasterTableView.PageSize = value; }
        }

        /// <summary>Whether the master table pages; kept in view state so derived grids can read it there.</summary>
        public virtual bool AllowPaging
        {
            get { return ViewState["AllowPaging"] != null && (bool)ViewState["AllowPaging"]; }
            set
            {
                // The setter writes both places, but the getter reads only view state. Setting
                // MasterTableView.AllowPaging directly therefore does not change this property's
                // value.
                ViewState["AllowPaging"] = value;
                MasterTableView.AllowPaging = value;
            }
        }

        public bool AllowCustomPaging
        {
            get { return MasterTableView.AllowCustomPaging; }
            set { MasterTableView.AllowCustomPaging = value; }
        }

        public bool AutoGenerateColumns
        {
            get { return MasterTableView.AutoGenerateColumns; }
            set { MasterTableView.AutoGenerateColumns = value; }
        }

        /// <summary>
        /// Plain auto-properties, not kept in view state, so their values last only for the current
        /// request unless they are set again.
        /// </summary>
        public bool AllowSorting { get; set; }
        public GridFilterType FilterType { get; set; }
        public string ClientDataSourceID { get; set; }

        /// <summary>True when a pager is rendered above the rows as well as below them.</summary>
        internal bool IsClientCommandAssigned { get; set; }

        public virtual CultureInfo Culture
        {
            // Falls back to the thread's current culture when nothing is stored, so setting null
            // restores that fallback.
            get { return (CultureInfo)ViewState["Culture"] ?? CultureInfo.CurrentCulture; }
            set { ViewState["Culture"] = value; }
        }

        public GridIndexCollection EditIndexes
        {
            get { return editIndexes; }
        }

        public GridIndexCollection SelectedIndexes
        {
            get { return selectedIndexes; }
        }

        public List<string> SelectedCellIndexes
        {
            get { return selectedCellIndexes; }
        }

        internal List<string> ClientUnselectableIndexes
        {
            get { return clientUnselectableIndexes; }
        }

        public event GridColumnsReorderEventHandler ColumnsReorder
        {
            // Handlers are stored in the control's Events list under the static key rather than in
            // a delegate field.
            add { Events.AddHandler(EventColumnsReorder, value); }
            remove { Events.RemoveHandler(EventColumnsReorder, value); }
        }

        public event GridDetailTableDataBindEventHandler DetailTableDataBind
        {
            add { Events.AddHandler(EventDetailTableDataBind, value); }
            remove { Events.RemoveHandler(EventDetailTableDataBind, value); }
        }

        public event GridGroupsChangingEventHandler GroupsChanging
        {
            add { Events.AddHandler(EventGroupsChanging, value); }
            remove { Events.RemoveHandler(EventGroupsChanging, value); }
        }

        public event GridSortCommandEventHandler SortCommand
        {
            add { Events.AddHandler(EventSortCommand, value); }
            remove { Events.RemoveHandler(EventSortCommand, value); }
        }

        public event GridCommandEventHandler ItemCommand
        {
            add { Events.AddHandler(EventItemCommand, value); }
            remove { Events.RemoveHandler(EventItemCommand, value); }
        }

        /// <summary>A row's Delete command, raised after ItemCommand unless that canceled it.</summary>
        public event GridCommandEventHandler DeleteCommand
        {
            add { Events.AddHandler(EventDeleteCommand, value); }
            remove { Events.RemoveHandler(EventDeleteCommand, value); }
        }

        /// <summary>The insert row's PerformInsert command, raised after ItemCommand unless that canceled it.</summary>
        public event GridCommandEventHandler InsertCommand
        {
            add { Events.AddHandler(EventInsertCommand, value); }
            remove { Events.RemoveHandler(EventInsertCommand, value); }
        }

        /// <summary>The selected rows of the master table, in order.</summary>
        [Browsable(false)]
        public System.Collections.ObjectModel.ReadOnlyCollection<GridItem> SelectedItems
        {
            // A new read-only wrapper is built on every read, so callers cannot add or remove
            // items through it.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<GridItem>(MasterTableView.GetSelectedItems()); }
        }

        /// <summary>The first data key value of the first selected row of the master table; null when none is selected.</summary>
        [Browsable(false)]
        public object SelectedValue
        {
            get
            {
                GridItem[] selected = MasterTableView.GetSelectedItems();
                string[] keys = MasterTableView.DataKeyNames;
                // Example: with DataKeyNames {"Id","Name"} and two rows selected, this returns the
                // Id of the first item GetSelectedItems gives. The cast requires that first
                // selected item to be a GridDataItem.
                if (selected.Length == 0 || keys == null || keys.Length == 0)
                {
                    return null;
                }
                return ((GridDataItem)selected[0]).GetDataKeyValue(keys[0]);
            }
        }

        public event GridDragDropEventHandler RowDrop
        {
            add { Events.AddHandler(EventRowDrop, value); }
            remove { Events.RemoveHandler(EventRowDrop, value); }
        }

        public event EventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }

        /// <summary>
        /// MasterTableView's getter calls this once per grid. An override can return a subclass of
        /// GridTableView.
        /// </summary>
        public virtual GridTableView CreateTableView()
        {
            return new GridTableView(this);
        }

        internal void OnDetailTableDataBind(GridDetailTableDataBindEventArgs e)
        {
            // The handler list is looked up by key when the event is raised, so handlers added or
            // removed before this call are honored. With no handler attached, nothing runs.
            GridDetailTableDataBindEventHandler handler = (GridDetailTableDataBindEventHandler)Events[EventDetailTableDataBind];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void CallOnGroupsChanging(GridGroupsChangingEventArgs e)
        {
            GridGroupsChangingEventHandler handler = (GridGroupsChangingEventHandler)Events[EventGroupsChanging];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void CallOnSortCommand(GridSortCommandEventArgs e)
        {
            GridSortCommandEventHandler handler = (GridSortCommandEventHandler)Events[EventSortCommand];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRowDropEvent(List<GridDataItem> draggedItems, GridDataItem destItem, RadGrid destGrid, GridItemDropPosition position, GridTableView destTableView)
        {
            // Handles a drop onto a grid row by filling in the destination fields. The overload
            // below handles a drop onto an HTML element and sets only that element.
            RaiseRowDrop(new GridDragDropEventArgs { DraggedItems = draggedItems, DestDataItem = destItem, DestinationGrid = destGrid, DropPosition = position, DestinationTableView = destTableView });
        }

        protected virtual void OnRowDropEvent(List<GridDataItem> draggedItems, string htmlElement)
        {
            RaiseRowDrop(new GridDragDropEventArgs { DraggedItems = draggedItems, HtmlElement = htmlElement });
        }

        private void RaiseRowDrop(GridDragDropEventArgs e)
        {
            GridDragDropEventHandler handler = (GridDragDropEventHandler)Events[EventRowDrop];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Forgets the active (keyboard-focused) row; optionally the page focus too.</summary>
        internal void ClearActiveRowIndex(bool clearFocus)
        {
            ClientSettings.ActiveRowIndex = string.Empty;
            // Without clearFocus the page-focus flag keeps its value, and only the row index is
            // reset.
            if (clearFocus)
            {
                shouldFocusOnPage = false;
            }
        }

        /// <summary>Argument "tableUniqueID,columnUniqueName,AggregateName" sets a column's footer aggregate.</summary>
        private void HandleSetColumnAggregateClientCommand(string commandArgument)
        {
            // Example: for a grid whose UniqueID is Grid1, "Grid1,Price,Sum" targets the master
            // table. Any other first part is looked up as a control on the page. The argument
            // needs at least three comma-separated parts, and the aggregate name is parsed
            // ignoring case; a name that is not a GridAggregateFunction member makes Enum.Parse
            // throw.
            string[] parts = commandArgument.Split(',');
            GridTableView view = parts[0] == UniqueID ? MasterTableView : Page.FindControl(parts[0]) as GridTableView;
            if (view == null)
            {
                return;
            }
            // Only bound columns take an aggregate. Any other column type leaves the table
            // unchanged, and no rebind happens.
            GridBoundColumn column = view.GetColumnSafe(parts[1]) as GridBoundColumn;
            if (column != null)
            {
                column.Aggregate = (GridAggregateFunction)Enum.Parse(typeof(GridAggregateFunction), parts[2], true);
                // Rebinds only the view whose column changed.
                view.Rebind();
            }
        }

        /// <summary>Rows hidden on the client stay hidden after the postback.</summary>
        private void PrepareRowsVisibility(GridTableView tableView)
        {
            // Only this table's own rows are checked. Rows are marked with an attribute, not
            // removed; PrepareRowsVisibilityRecursive covers the detail tables.
            foreach (GridDataItem item in tableView.Items)
            {
                if (ClientUnselectableIndexes.Contains(item.ItemIndexHierarchical))
                {
                    item.Attributes["data-unselectable"] = "true";
                }
            }
        }

        private void PrepareRowsVisibilityRecursive(GridTableView tableView)
        {
            // Visits detail tables depth first. The table passed in is not processed itself, so a
            // caller starting at the master table must also call PrepareRowsVisibility on it.
            foreach (GridTableView detail in tableView.DetailTables)
            {
                PrepareRowsVisibility(detail);
                PrepareRowsVisibilityRecursive(detail);
            }
        }

        /// <summary>Writes a style's CSS text under the key, for the client.</summary>
        private void SerializeStyle(string key, Style style, Dictionary<string, object> data)
        {
            // Dictionary.Add throws if the key is already present, so each key can be written only
            // once per dictionary. A style with no attributes is written as an empty string rather
            // than null.
            data.Add(key, style.GetStyleAttributes(this).Value ?? string.Empty);
        }

        /// <summary>URL of a grid image of the current skin, served from the skin's resources.</summary>
        internal string ResolveGridImageUrl(string imageName, bool forceRelative)
        {
            // Example: with skin Blue and image Sort.png the resource name is
            // SelleZo.Rad.Web.UI.Skins.Blue.Grid.Sort.png. With no page, or with forceRelative,
            // that name itself is returned; otherwise ASP.NET turns it into a WebResource URL for
            // the RadGrid assembly.
            string resource = "SelleZo.Rad.Web.UI.Skins." + RuntimeSkin + ".Grid." + imageName;
            if (Page == null || forceRelative)
            {
                return resource;
            }
            return Page.ClientScript.GetWebResourceUrl(typeof(RadGrid), resource);
        }

        protected virtual bool InitializeRatingColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            // The return value tells the caller whether the column was of this type. Only rating
            // columns add data here, namely their DataField.
            GridRatingColumn rating = column as GridRatingColumn;
            if (rating != null)
            {
                _columnData.Add("DataField", rating.DataField);
            }
            return rating != null;
        }

        protected virtual bool InitializeExpandColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            // Expand columns and group-splitter columns add no data; their methods only report
            // whether the column type matches.
            return column is GridExpandColumn;
        }

        protected virtual bool InitializeGroupSplitterColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            return column is GridGroupSplitterColumn;
        }

        private void SerializeColumnDataForContextFilterMenu(GridColumn column, GridTableView tableView, Dictionary<string, object> _columnData)
        {
            // Context-menu filter values are written only when both the header context menu and
            // its filter part are enabled. The filter function is written by its enum name.
            if (tableView.EnableHeaderContextMenu && tableView.EnableHeaderContextFilterMenu)
            {
                _columnData.Add("CurrentFilterFunctionContextMenu", column.CurrentFilterFunction.ToString());
                _columnData.Add("CurrentFilterValueContextMenu", column.CurrentFilterValue);
                SerializeDateTimeColumnDataForContextFilterMenu(column, _columnData);
                SerializeNumericColumnDataForContextFilterMenu(tableView, column, _columnData);
                SerializeMaskedColumnDataForContextFilterMenu(column, _columnData);
            }
        }

        protected override void CreateChildControls()
        {
            // Clearing first means a repeated call rebuilds the children instead of adding them
            // twice. The group panel comes before the master table, which is also the order
            // RenderContents uses.
            Controls.Clear();
            Controls.Add(GroupPanel);
            Controls.Add(MasterTableView);
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            EnsureChildControls();
            // A grid that pages (derived grids may page by default) makes its master table page.
            if (AllowPaging)
            {
                // Paging is only ever switched on here, never off, so a master table that pages on
                // its own keeps paging when AllowPaging is false.
                MasterTableView.AllowPaging = true;
            }
            // The data reaches the master table through _currentDataSource just before its
            // DataBind. Hierarchy indexes are assigned only after binding, once the rows exist,
            // and FinishedDetailDataBind runs last.
            MasterTableView._currentDataSource = data;
            MasterTableView.DataBind();
            SetHierarchyIndexes(MasterTableView);
            FinishedDetailDataBind();
        }

        /// <summary>Select, Page and Sort commands of rows act on the grid; every command raises ItemCommand.</summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Other event args return false and keep bubbling. Every grid command returns true and
            // stops bubbling, whether or not its name is handled below.
            GridCommandEventArgs e = args as GridCommandEventArgs;
            if (e == null)
            {
                return false;
            }
            GridCommandEventHandler handler = (GridCommandEventHandler)Events[EventItemCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            // A handler that sets Canceled skips all built-in handling below, including the
            // DeleteCommand and InsertCommand events.
            if (e.Canceled)
            {
                return true;
            }
            // Commands act on the row's owning table view, so a detail table pages, sorts or
            // rebinds itself rather than the master table.
            GridTableView view = e.Item.OwnerTableView;
            switch (e.CommandName)
            {
                case SelectCommandName:
                    // An index is never added twice, but SelectedIndexChanged is raised even when
                    // the row was already selected.
                    e.Item.Selected = true;
                    if (!SelectedIndexes.Contains(e.Item.ItemIndexHierarchical))
                    {
                        SelectedIndexes.Add(e.Item.ItemIndexHierarchical);
                    }
                    OnSelectedIndexChanged(EventArgs.Empty);
                    break;
                case PageCommandName:
                    // Example: on index 2 of 5 pages, Next gives 3, Prev 1, First 0 and Last 4. A
                    // numeric argument is used as the index itself, and text that does not parse
                    // leaves index at 0 because TryParse sets it to zero on failure. Math.Max
                    // keeps the index at 0 or above, so Prev on the first page stays on page 0.
                    string page = Convert.ToString(e.CommandArgument, CultureInfo.InvariantCulture);
                    int index = view.CurrentPageIndex;
                    if (page == "Next") index++;
                    else if (page == "Prev") index--;
                    else if (page == "First") index = 0;
                    else if (page == "Last") index = view.PageCount - 1;
                    else int.TryParse(page, out index);
                    GridPageChangedEventArgs pageArgs = new GridPageChangedEventArgs(e.Item, e.CommandSource, e, Math.Max(0, index));
                    OnPageIndexChanged(pageArgs);
                    // If a PageIndexChanged handler cancels, the page index and the data stay as
                    // they were.
                    if (pageArgs.Canceled)
                    {
                        break;
                    }
                    view.CurrentPageIndex = Math.Max(0, index);
                    view.Rebind();
                    break;
                case SortCommandName:
                    // Each click cycles the field's order: a field not yet sorted becomes
                    // Ascending, Ascending becomes Descending, and any other order becomes None.
                    // Example: a field sorted Descending becomes None.
                    string field = Convert.ToString(e.CommandArgument, CultureInfo.InvariantCulture);
                    GridSortExpression existing;
                    GridSortOrder next = GridSortOrder.Ascending;
                    if (view.SortExpressions.TryGetExpression(field, out existing))
                    {
                        next = existing.SortOrder == GridSortOrder.Ascending ? GridSortOrder.Descending : GridSortOrder.None;
                    }
                    // Unless the view or its expression collection allows multi-column sorting,
                    // earlier expressions are dropped so only this field sorts.
                    if (!view.AllowMultiColumnSorting && !view.SortExpressions.AllowMultiColumnSorting)
                    {
                        view.SortExpressions.Clear();
                    }
                    view.SortExpressions.AddSortExpression(new GridSortExpression { FieldName = field, SortOrder = next });
                    // The event reports the order captured before the clear, or None for a new
                    // field. It runs before the rebind, so handlers see the new SortExpressions
                    // before the data is reloaded.
                    CallOnSortCommand(new GridSortCommandEventArgs(e.Item, e.CommandSource, field, existing == null ? GridSortOrder.None : existing.SortOrder, next));
                    view.Rebind();
                    break;
                case RebindGridCommandName:
                    view.Rebind();
                    break;
                case DeleteCommandName:
                    // The DeleteCommand handler may cancel. Otherwise an automatic delete runs
                    // only for data rows of a grid bound through DataSourceID with
                    // AllowAutomaticDeletes on.
                    GridCommandEventHandler deleteHandler = (GridCommandEventHandler)Events[EventDeleteCommand];
                    if (deleteHandler != null)
                    {
                        deleteHandler(this, e);
                    }
                    if (!e.Canceled && AllowAutomaticDeletes && IsBoundUsingDataSourceID && e.Item is GridDataItem)
                    {
                        DeleteAutomatically((GridDataItem)e.Item);
                    }
                    // A grid bound through NeedDataSource reads its records again after a delete.
                    else if (HasNeedDataSourceHandler)
                    {
                        view.Rebind();
                    }
                    break;
                case PerformInsertCommandName:
                    GridCommandEventHandler insertHandler = (GridCommandEventHandler)Events[EventInsertCommand];
                    if (insertHandler != null)
                    {
                        insertHandler(this, e);
                    }
                    // Unless canceled, the insert row is closed and the view reloads; a canceled
                    // insert leaves the insert form open.
                    if (!e.Canceled)
                    {
                        view.IsItemInserted = false;
                        view.Rebind();
                    }
                    break;
                case EditCommandName:
                case UpdateCommandName:
                case CancelCommandName:
                    // Edit, Update and Cancel are passed to OnEditCommand together with the row's
                    // owning view.
                    OnEditCommand(e, view);
                    break;
                case BatchEditCommandName:
                    OnBatchEditCommand(CreateGridBatchEditingEventArgs(e.Item, Convert.ToString(e.CommandArgument, CultureInfo.InvariantCulture), false));
                    break;
            }
            return true;
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            // Raised both by the Select command and, after a postback, by
            // RaisePostDataChangedEvent.
            EventHandler handler = (EventHandler)Events[EventSelectedIndexChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // CssClass is swapped for this render only and restored afterwards, so the user's
            // value never builds up skin classes. Example: if GetSkinSuffix returns _Blue and the
            // user class is wide, FormatCssClass receives "RadGrid RadGrid_Blue" and "wide".
            string userClass = CssClass;
            CssClass = FormatCssClass(EmptySkin() ? "RadGrid" : "RadGrid RadGrid" + GetSkinSuffix(), userClass);
            base.AddAttributesToRender(writer);
            CssClass = userClass;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A hidden group panel is not rendered, but the master table always is.
            EnsureChildControls();
            if (GroupPanel.Visible)
            {
                GroupPanel.RenderControl(writer);
            }
            MasterTableView.RenderControl(writer);
        }

        #region IPostBackDataHandler Members

        /// <summary>Reads the JSON client state the browser posts in the "{ClientID}_ClientState" field.</summary>
        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The field is looked up by the grid's ClientID, not by postDataKey. A missing or
            // empty field, or JSON that is not an object, returns false; otherwise LoadClientState
            // decides. A true result makes ASP.NET call RaisePostDataChangedEvent later, and
            // malformed JSON makes the serializer throw.
            string state = postCollection[ClientID + "_ClientState"];
            if (string.IsNullOrEmpty(state))
            {
                return false;
            }
            Dictionary<string, object> clientState = new JavaScriptSerializer().DeserializeObject(state) as Dictionary<string, object>;
            return clientState != null && LoadClientState(clientState);
        }

        public virtual void RaisePostDataChangedEvent()
        {
            if (ShouldCallOnSelectedIndexChanged)
            {
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region ICallbackEventHandler Members

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Only stores the argument. The command runs later, when ASP.NET calls
            // GetCallbackResult.
            callbackArgument = eventArgument;
        }

        /// <summary>Runs the callback's command and returns the table's new markup.</summary>
        public string GetCallbackResult()
        {
            // An empty argument skips the command, but the table is still rendered.
            if (!string.IsNullOrEmpty(callbackArgument))
            {
                RaisePostBackEvent(callbackArgument);
            }
            // Only the master table is rendered, not the group panel or the grid's outer element.
            // The invariant culture keeps the writer's formatting independent of the request
            // culture.
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (HtmlTextWriter writer = new HtmlTextWriter(text))
                {
                    MasterTableView.RenderControl(writer);
                }
                return text.ToString();
            }
        }

        #endregion
    }
}
