/*
 * Builds the dictionaries that describe each grid table view and its columns to the client script.
 * InitializeDesktopGridTableViewData fills one dictionary per view with paging, virtualization,
 * grouping, hierarchy, pager element IDs, styles, filtering and batch-editing entries, then calls
 * InitializeGridTableViewColumnsData and appends the result to _gridTableViewsData. The column
 * method walks the visible render columns, runs a chain of per-type initializers that each report
 * whether they matched, and then runs the date-time, expand and group-splitter steps. Keys are
 * written with Add, so each key can be written only once per dictionary, and many optional keys
 * appear only for non-default values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using System.Web.Configuration;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using SelleZo.Rad.Licensing;

namespace SelleZo.Rad.Web.UI
{
    [EmbeddedSkin("Grid")]
    [EmbeddedSkin("Grid", "Default")]
    [DefaultProperty("")]
    [DefaultEvent("NeedDataSource")]
    [ToolboxData("<{0}:RadGrid runat=server></{0}:RadGrid>")]
    [AdaptiveRendering]
    [RequiredCss("SelleZo.Rad.Web.UI.Skins.Common.fonticons.css", RenderMode.Lightweight, typeof(RadGrid))]
    [LightweightRendering]
    [RequiredCss("SelleZo.Rad.Web.UI.Skins.Common.fonticons.css", RenderMode.Mobile, typeof(RadGrid))]
    [Designer("SelleZo.Rad.Web.Design.RadGridDesigner, SelleZo.Rad.Web.Design.v8, Version=2016.1.113.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92")]
    [Description("Telerik RadGrid")]
    [ControlValueProperty("SelectedValue")]
    [ClientScriptResource("SelleZo.Rad.Web.UI.RadGrid", "SelleZo.Rad.Web.UI.Grid.RadGridScripts.js")]
    [System.Drawing.ToolboxBitmap(typeof(RadGrid), "SelleZo.Rad.Web.UI.Grid.png")]
    [SelleZoRadToolboxCategory("Data")]
    [LicenseProvider(typeof(SelleZoRadLicenseProvider))]
    public partial class RadGrid : GridBaseDataList, INamingContainer, IPostBackDataHandler, IPostBackEventHandler, IRadFilterableContainer, ILocalizableControl, ICallbackEventHandler
    {
        #region Methods

        #region Protected

        #region General
        /// <summary>
        /// Expects an empty dictionary for one view, because every entry is written with Add and a
        /// key already present throws ArgumentException. The filled dictionary is kept by reference
        /// in _gridTableViewsData at the end.
        /// </summary>
        private void InitializeDesktopGridTableViewData(GridTableView tableView, Dictionary<string, object> data)
        {
            // Both identifiers of the view are sent: ClientID as rendered in the page, and
            // UniqueID as used in the control tree.
            data.Add("ClientID", tableView.ClientID);
            data.Add("UniqueID", tableView.UniqueID);
            data.Add("PageSize", tableView.PageSize);
            data.Add("PageCount", tableView.PageCount);
            // Enum values are sent as their names through ToString, while numbers and booleans
            // keep their own types in the dictionary.
            data.Add("EditMode", tableView.EditMode.ToString());
            data.Add("AllowPaging", tableView.AllowPaging);
            data.Add("CurrentPageIndex", tableView.CurrentPageIndex);
            // This is the view's own setting, whereas the total sent later under TotalItemsCount
            // can come from the paging manager instead.
            data.Add("VirtualItemCount", tableView.VirtualItemCount);
            data.Add("AllowMultiColumnSorting", tableView.AllowMultiColumnSorting);
            data.Add("AllowNaturalSort", tableView.AllowNaturalSort);
            data.Add("AllowFilteringByColumn", tableView.AllowFilteringByColumn);
            // A view's own PageButtonCount wins only when it differs from 10 and from the grid's
            // value; otherwise the grid's value is sent. Example: view 5, grid 10 sends 5; view
            // 10, grid 7 sends 7, so a view cannot explicitly choose 10 over a different grid
            // setting.
            int buttonsCount = tableView.PagerStyle.PageButtonCount != 10 && tableView.PagerStyle.PageButtonCount != tableView.OwnerGrid.PagerStyle.PageButtonCount ? tableView.PagerStyle.PageButtonCount : tableView.OwnerGrid.PagerStyle.PageButtonCount;
            data.Add("PageButtonCount", buttonsCount);
            data.Add("HasDetailTables", tableView.HasDetailTables);
            data.Add("HasMultiHeaders", tableView.HasMultiHeaders);
            data.Add("CheckListWebServicePath", tableView.CheckListWebServicePath);
            // The hidden header spans are sent only with multi-column headers, so a flat header
            // has no such key.
            if (tableView.HasMultiHeaders)
            {
                data.Add("hiddenColumnHeaderSpans", tableView.hiddenColumnHeaderSpans);
            }
            #region Virtualization
            // The virtualization settings are grid-wide, so each view of a virtualized grid is
            // checked against them in turn.
            if (ClientSettings.Virtualization.EnableVirtualization)
            {
                // Validation runs before any virtualization data is produced, so an unsupported
                // view configuration fails here instead of emitting data the client cannot use.
                ClientSettings.Virtualization.ValidateTableViewLimitations(tableView);
                ClientSettings.Virtualization.ValidateProperties();

                data.Add("VirtualizationDataAsJSON", tableView.GetJsonData(0, ClientSettings.Virtualization.InitiallyCachedItemsCount));

                // With a client data source the client supplies the total, so the count is sent
                // only for server-side binding.
                if (String.IsNullOrEmpty(ClientDataSourceID))
                {
                    // If we have PagingManager use the DataSourceCount
                    if (tableView.PagingManager != null)
                    {
                        data.Add("TotalItemsCount", tableView.PagingManager.DataSourceCount);
                    }
                    else
                    {
                        data.Add("TotalItemsCount", tableView.VirtualItemCount);
                    }
                }

                if (!String.IsNullOrEmpty(ClientSettings.Virtualization.LoadingPanelID))
                {
                    // The search starts at this grid and falls back to the whole page, so a loading
                    // panel placed outside the grid's control tree is also found.
                    Control control = ChildControlHelper.FindControlRecursive(this, ClientSettings.Virtualization.LoadingPanelID, null);
                    if (control == null && Page != null)
                    {
                        control = ChildControlHelper.FindControlRecursive(Page, ClientSettings.Virtualization.LoadingPanelID, null);
                    }
                    // A missing panel stops rendering with an exception, instead of sending an ID
                    // the client could not resolve.
                    if (control == null)
                    {
                        throw new GridException(String.Format("A RadAjaxLoadingPanel with ID of {0} was not found. Please ensure the control exists.", ClientSettings.Virtualization.LoadingPanelID));
                    }

                    // An ID that names a control of another type is rejected, with that type given
                    // in the message.
                    if (!(control is RadAjaxLoadingPanel))
                    {
                        throw new GridException("The LoadingPanelID property should point to the ID of RadAjaxLoadingPanel control. It currently points to a control of type " + control.GetType().ToString());
                    }

                    // The found panel's client ID is sent rather than the configured server ID,
                    // because the two differ inside naming containers.
                    data.Add("LoadingPanelID", control.ClientID);
                }
            }
            #endregion
            #region Grouping
            // A client data source needs the grouping keys even with no group expressions, so the
            // block also runs when ClientDataSourceID is set and then reports a level count of
            // zero.
            if (tableView.GroupByExpressions.Count > 0 || !String.IsNullOrEmpty(ClientDataSourceID))
            {
                // Sent as a string, unlike the other counts in this dictionary.
                data.Add("GroupLevelsCount", tableView.GroupByExpressions.Count.ToString());
                data.Add("EnableGroupsExpandAll", tableView.EnableGroupsExpandAll);
                data.Add("GroupHeadersCount", tableView.GetGroupHeadersCountForAllLevels());
                if (!String.IsNullOrEmpty(ClientDataSourceID))
                {
                    // ShowGroupFooter is sent only when it is true.
                    if (tableView.ShowGroupFooter)
                    {
                        data.Add("ShowGroupFooter", tableView.ShowGroupFooter);
                    }

                    List<Dictionary<string, string>> aggregates = new List<Dictionary<string, string>>();
                    // Only bound columns with an aggregate contribute. Each entry names the column
                    // by UniqueName, not DataField, and gives the function in lower case, so Sum
                    // is sent as sum.
                    foreach (GridColumn column in tableView.RenderColumns)
                    {
                        GridBoundColumn boundColumn = column as GridBoundColumn;
                        if (boundColumn != null && boundColumn.Aggregate != GridAggregateFunction.None)
                        {
                            Dictionary<string, string> aggregate = new Dictionary<string, string>();
                            aggregate.Add("field", boundColumn.UniqueName);
                            aggregate.Add("aggregate", boundColumn.Aggregate.ToString().ToLower());
                            aggregates.Add(aggregate);
                        }
                    }
                    // An empty list is not sent, so the Aggregates key is absent when no column
                    // aggregates.
                    if (aggregates.Count > 0)
                    {
                        data.Add("Aggregates", aggregates);
                    }

                    List<Dictionary<string, object>> groupByExpressions = new List<Dictionary<string, object>>();
                    // Each select field of each expression becomes its own entry, so an expression
                    // with two fields adds two entries in order.
                    foreach (GridGroupByExpression groupByExpression in tableView.GroupByExpressions)
                    {
                        foreach (GridGroupByField groupByField in groupByExpression.SelectFields)
                        {
                            Dictionary<string, object> field = new Dictionary<string, object>();
                            field.Add("field", groupByField.FieldName);
                            field.Add("alias", groupByField.FieldAlias);
                            // Any sort order other than Ascending is sent as desc.
                            field.Add("dir", groupByField.SortOrder == GridSortOrder.Ascending ? "asc" : "desc");
                            // Every grouped field shares the same aggregates list instance
                            // collected above, so each group level reports all column aggregates.
                            if (aggregates.Count > 0)
                            {
                                field.Add("aggregates", aggregates);
                            }
                            groupByExpressions.Add(field);
                        }
                    }
                    data.Add("GroupByExpressions", groupByExpressions);
                }
                else if (ResolvedRenderMode == RenderMode.Mobile)
                {
                    // Mobile rendering receives only the field names, without alias, direction or
                    // aggregates.
                    List<Dictionary<string, object>> groupByExpressions = new List<Dictionary<string, object>>();
                    foreach (GridGroupByExpression groupByExpression in tableView.GroupByExpressions)
                    {
                        foreach (GridGroupByField groupByField in groupByExpression.SelectFields)
                        {
                            Dictionary<string, object> field = new Dictionary<string, object>();
                            field.Add("field", groupByField.FieldName);
                            groupByExpressions.Add(field);
                        }
                    }
                    data.Add("GroupByExpressions", groupByExpressions);
                }
                // This covers every column in Columns, visible or not, unlike the aggregates,
                // which come from RenderColumns.
                Dictionary<string, string> datafieldHt = new Dictionary<string, string>();
                foreach (GridColumn column in tableView.Columns)
                {
                    GridBoundColumn boundColumn = column as GridBoundColumn;
                    // Several bound columns can share one DataField; only the first column's
                    // header text is kept, and a second Add would throw.
                    if (boundColumn != null && !datafieldHt.ContainsKey(boundColumn.DataField))
                    {
                        datafieldHt.Add(boundColumn.DataField, boundColumn.HeaderText);
                    }
                }
                data.Add("DataFieldHeaderText", datafieldHt);
            }
            #endregion
            #region Hier
            // ServerOnDemand is omitted and Client appears only for group loading.
            if (tableView.HierarchyLoadMode != GridChildLoadMode.ServerOnDemand)
            {
                data.Add("HierarchyLoadMode", tableView.HierarchyLoadMode.ToString());
            }
            if (tableView.GroupLoadMode == GridChildLoadMode.Client)
            {
                data.Add("GroupLoadMode", tableView.GroupLoadMode.ToString());
            }
            if (tableView.HierarchyLoadMode == GridChildLoadMode.Client || tableView.HierarchyLoadMode == GridChildLoadMode.Conditional)
            {
                data.Add("EnableHierarchyExpandAll", tableView.EnableHierarchyExpandAll);
            }
            #endregion
            // Sent for every view, unlike most pager entries, which depend on the pager mode.
            data.Add("PagerAlwaysVisible", tableView.PagerStyle.AlwaysVisible);
            // Either the view or the owner grid selecting the slider pager is enough to send the
            // slider element IDs.
            if (tableView.PagerStyle.Mode == GridPagerMode.Slider || tableView.OwnerGrid.PagerStyle.Mode == GridPagerMode.Slider)
            {
                data.Add("sliderClientID", tableView.sliderClientID);
                data.Add("sliderLabelClientID", tableView.sliderLabelClientID);
                // The top-pager element IDs are sent only when IsClientCommandAssigned is set.
                if (IsClientCommandAssigned)
                {
                    data.Add("sliderTopClientID", tableView.sliderTopClientID);
                    data.Add("sliderTopLabelClientID", tableView.sliderTopLabelClientID);
                }
            }
            // Either advanced mode, on the view or on the grid, sends the bottom text box IDs. The
            // top IDs and both page-of label IDs also require IsClientCommandAssigned.
            if (tableView.PagerStyle.Mode == GridPagerMode.Advanced
                || tableView.OwnerGrid.PagerStyle.Mode == GridPagerMode.Advanced
                || tableView.PagerStyle.Mode == GridPagerMode.NextPrevNumericAndAdvanced
                || tableView.OwnerGrid.PagerStyle.Mode == GridPagerMode.NextPrevNumericAndAdvanced)
            {
                data.Add("goToPageTextBoxClientID", tableView.goToPageTextBoxClientID);
                data.Add("changePageSizeTextBoxClientID", tableView.changePageSizeTextBoxClientID);
                if (IsClientCommandAssigned)
                {
                    data.Add("goToPageTextBoxTopClientID", tableView.goToPageTextBoxTopClientID);
                    data.Add("changePageSizeTextBoxTopClientID", tableView.changePageSizeTextBoxTopClientID);
                    data.Add("pageOfLabelTopClientID", tableView.pageOfLabelTopClientID);
                    data.Add("pageOfLabelClientID", tableView.pageOfLabelClientID);
                }
            }
            // Unlike the slider and advanced checks, only the view's own pager mode is tested
            // here, not the owner grid's.
            if (tableView.PagerStyle.Mode == GridPagerMode.NextPrevAndNumeric && IsClientCommandAssigned)
            {
                data.Add("changePageSizeComboBoxTopClientID", tableView.changePageSizeComboBoxTopClientID);
                data.Add("changePageSizeComboBoxClientID", tableView.changePageSizeComboBoxClientID);
            }
            // A null or empty Name is left out rather than sent as an empty string.
            if (!String.IsNullOrEmpty(tableView.Name))
            {
                data.Add("Name", tableView.Name);
            }
            data.Add("IsItemInserted", tableView.IsItemInserted);
            data.Add("clientDataKeyNames", tableView.ClientDataKeyNames);
            // Only whether a detail item template exists is sent, as a boolean.
            data.Add("hasDetailItemTemplate", tableView.DetailItemTemplate != null);
            // The filter and aggregates submenu flags are sent only within an enabled header
            // context menu and only when true, so enabling a submenu on its own sends nothing.
            if (tableView.EnableHeaderContextMenu)
            {
                data.Add("enableHeaderContextMenu", tableView.EnableHeaderContextMenu);
                if (tableView.EnableHeaderContextFilterMenu)
                {
                    data.Add("enableHeaderContextFilterMenu", tableView.EnableHeaderContextFilterMenu);
                }
                if (tableView.EnableHeaderContextAggregatesMenu)
                {
                    data.Add("enableHeaderContextAggregatesMenu", tableView.EnableHeaderContextAggregatesMenu);
                }
            }
            data.Add("_dataBindTemplates", (tableView.EditFormSettings.EditFormType != GridEditFormType.AutoGenerated
                || tableView.ItemTemplate != null || tableView.EditItemTemplate != null));
            {
                // These assignments change the grid's and master view's style objects, not the
                // tableView passed in, and prefix the skin class on each call; serialization below
                // reads the view's styles afterward.
                if (!this.EmptySkin())
                {
                    ActiveItemStyle.CssClass = HttpUtility.HtmlEncode(FormatCssClass("rgActiveRow", this.ActiveItemStyle.CssClass));
                    SelectedItemStyle.CssClass = HttpUtility.HtmlEncode(FormatCssClass("rgSelectedRow", this.SelectedItemStyle.CssClass));
                    MasterTableView.SelectedItemStyle.CssClass = HttpUtility.HtmlEncode(FormatCssClass("rgSelectedRow", this.MasterTableView.SelectedItemStyle.CssClass));
                }
                // For the master view, this serializes the style whose class was just prefixed,
                // and that class is also sent on its own under _selectedItemStyleClass.
                SerializeStyle("_selectedItemStyle", tableView.SelectedItemStyle, data);
                data.Add("_selectedItemStyleClass", tableView.SelectedItemStyle.CssClass);

                // RenderActiveItemStyle comes from the view but the switch comes from the owner
                // grid, so every view follows the grid's keyboard setting.
                if (tableView.OwnerGrid.ClientSettings.AllowKeyboardNavigation)
                {
                    SerializeStyle("_renderActiveItemStyle", tableView.RenderActiveItemStyle, data);
                    data.Add("_renderActiveItemStyleClass", tableView.RenderActiveItemStyle.CssClass);
                }
            }
            {
                if (ClientSettings.IsFilteringEnabled(tableView))
                {
                    // The filter item is read from the master view even when tableView is a detail
                    // view, and only the first one found is used.
                    GridItem[] filteringItems = MasterTableView.GetItems(GridItemType.FilteringItem);
                    if (filteringItems.Length > 0)
                    {
                        // Sends the filter row's expanded state, and the key is absent when there
                        // is no filter item.
                        data.Add("isFilterItemExpanded", ((GridFilteringItem)filteringItems[0]).Expanded);
                    }
                }
            }

            if (tableView.EditMode == GridEditMode.Batch)
            {
                // The set is created on first use and shared by all batch-editing views, so each
                // distinct open-editing event is recorded once.
                if (this.batchEditingOpenForEditEvents == null)
                {
                    this.batchEditingOpenForEditEvents = new HashSet<string>();
                }

                this.batchEditingOpenForEditEvents.Add(tableView.BatchEditingSettings.OpenEditingEvent.ToString().ToLower());

                Dictionary<string, object> batchEditingSettings = new Dictionary<string, object>();

                // Boolean batch options are sent only when true, keeping the payload small; the
                // client must treat a missing key as false.
                if (tableView.BatchEditingSettings.SaveAllHierarchyLevels)
                {
                    batchEditingSettings.Add("saveAll", tableView.BatchEditingSettings.SaveAllHierarchyLevels);
                }
                if (tableView.BatchEditingSettings.HighlightDeletedRows)
                {
                    batchEditingSettings.Add("highlightDeletedRows", tableView.BatchEditingSettings.HighlightDeletedRows);
                }
                // The edit type, opening event and insert display are always sent, and the event
                // is lower-cased the same way as the names recorded in
                // batchEditingOpenForEditEvents.
                batchEditingSettings.Add("editType", tableView.BatchEditingSettings.EditType.ToString());
                batchEditingSettings.Add("eventType", tableView.BatchEditingSettings.OpenEditingEvent.ToString().ToLower());
                batchEditingSettings.Add("insertItemDisplay", tableView.InsertItemDisplay.ToString());
                data.Add("_batchEditingSettings", batchEditingSettings);
            }

            // Column data is added before the dictionary is stored, so _columnsData is present in
            // every entry of _gridTableViewsData.
            InitializeGridTableViewColumnsData(tableView, data);

            // The dictionary is stored by reference, so an entry added to data after this call
            // also shows up in _gridTableViewsData.
            _gridTableViewsData.Add(data);
        }

        /// <summary>
        /// Adds one dictionary per visible render column to a new list stored under _columnsData.
        /// Because that key is written with Add, this method can run only once for a given view
        /// dictionary.
        /// </summary>
        protected virtual void InitializeGridTableViewColumnsData(GridTableView tableView, Dictionary<string, object> data)
        {
            List<IDictionary> columnsData = new List<IDictionary>();
            foreach (GridColumn column in tableView.RenderColumns)
            {
                // Hidden columns are skipped entirely, so the client column list can be shorter
                // than RenderColumns and indexes do not match.
                if (column.Visible)
                {
                    Dictionary<string, object> _columnData = new Dictionary<string, object>();

                    GridEditableColumn editableColumn = column as GridEditableColumn;

                    _columnData.Add("UniqueName", column.UniqueName);
                    _columnData.Add("Resizable", column.Resizable);
                    _columnData.Add("Reorderable", column.Reorderable);
                    _columnData.Add("Selectable", column.Selectable);
                    _columnData.Add("Groupable", column.Groupable);
                    _columnData.Add("ColumnType", column.ColumnType);
                    _columnData.Add("ColumnGroupName", column.ColumnGroupName);
                    // Editable is decided by GridBatchEditingHelper for every column, not only in
                    // batch mode.
                    _columnData.Add("Editable", GridBatchEditingHelper.IsColumnEditable(column));

                    // Header text is sent only for mobile rendering, and only when it is not
                    // empty.
                    if (ResolvedRenderMode == RenderMode.Mobile && !String.IsNullOrEmpty(column.HeaderText))
                    {
                        _columnData.Add("HeaderText", column.HeaderText);
                    }

                    // The insert visibility and the default insert value are sent only for
                    // editable columns of a batch-editing view, and the default value only when it
                    // is not empty.
                    if (editableColumn != null && tableView.EditMode == GridEditMode.Batch)
                    {
                        _columnData.Add("InsertVisiblityMode", editableColumn.InsertVisiblityMode.ToString());
                        if (!String.IsNullOrEmpty(editableColumn.DefaultInsertValue))
                        {
                            _columnData.Add("DefaultInsertValue", editableColumn.DefaultInsertValue);
                        }
                    }

                    // Each column's selected-cell count is sent only when cell selection is on,
                    // and that switch is read from the grid's settings for every view.
                    if (this.ClientSettings.Selecting.CellSelectionMode != GridCellSelectionMode.None)
                    {
                        _columnData.Add("SelectedCellsCount", column.SelectedCellsCount);
                    }

                    // The expression is computed for every column but sent only when sorting is
                    // allowed on both the grid and the column and the expression is not empty.
                    string sortExpression = column.GetSortExpression();
                    if (this.AllowSorting && column.AllowSorting && !String.IsNullOrEmpty(sortExpression))
                    {
                        _columnData.Add("SortExpression", sortExpression);
                    }
                    _columnData.Add("DataTypeName", column.DataTypeName);

                    // Filtering is checked on the master view while the per-column switch comes
                    // from the column's own owner view.
                    if (ClientSettings.IsFilteringEnabled(MasterTableView) && column.Owner.AllowFilteringByColumn)
                    {
                        _columnData.Add("FilterListOptions", column.FilterListOptions);
                        _columnData.Add("CurrentFilterFunction", column.CurrentFilterFunction);
                        _columnData.Add("CurrentFilterValue", column.CurrentFilterValue);
                        // The key spelling is what the client script reads; renaming it alone
                        // breaks the client side.
                        _columnData.Add("AndCurrnetFilterFunction", column.AndCurrentFilterFunction);
                        _columnData.Add("AndCurrentFilterValue", column.AndCurrentFilterValue);
                        // The auto-postback function is sent by its enum name under the short key
                        // Acff, and left out when it is None.
                        if (column.AutoPostBackFilterFunction != GridAutoPostReloadFunction.None)
                        {
                            _columnData.Add("Acff", Enum.GetName(column.AutoPostBackFilterFunction.GetType(), column.AutoPostBackFilterFunction));
                        }
                        if (!string.IsNullOrEmpty(column.FilterCheckListWebServiceMethod))
                        {
                            _columnData.Add("FilterCheckListWebServiceMethod", column.FilterCheckListWebServiceMethod);
                        }
                        if (column.FilterCheckListEnableLoadOnDemand)
                        {
                            _columnData.Add("FilterCheckListEnableLoadOnDemand", column.FilterCheckListEnableLoadOnDemand);
                        }
                        // An empty filter-value array is treated like null and not sent.
                        if (column.ListOfFilterValues != null && column.ListOfFilterValues.Length >= 1)
                        {
                            _columnData.Add("ListOfFilterValues", column.ListOfFilterValues);
                        }
                        // Only a null delay is left out, so any set value, zero included, is sent.
                        if (column.FilterDelay != null)
                        {
                            _columnData.Add("FilterDelay", column.FilterDelay);
                        }

                        // The filter functions are sent twice: as values above, and as enum names
                        // here.
                        _columnData.Add("CurrentFilterFunctionName", Enum.GetName(column.CurrentFilterFunction.GetType(), column.CurrentFilterFunction));
                        _columnData.Add("AndCurrentFilterFunctionName", Enum.GetName(column.AndCurrentFilterFunction.GetType(), column.AndCurrentFilterFunction));
                    }
                    // The context-menu filter data is added for every visible column, outside the
                    // filtering check above.
                    SerializeColumnDataForContextFilterMenu(column, tableView, _columnData);

                    // The first initializer whose type check succeeds stops the chain, so a column
                    // type that derives from another must appear before its base here or it gets
                    // the base's entries only. Each initializer returns whether it handled the
                    // column; rating is the fallback when none did.
                    if (!InitializeBoundColumnData(column, _columnData) &&
                       !InitializeButtonColumnData(column, _columnData) &&
                       !InitializeEditCommandColumnData(column, _columnData) &&
                       !InitializeTemplateColumnData(column, _columnData) &&
                       !InitializeCheckBoxColumnData(column, _columnData) &&
                       !InitializeDropDownColumnData(column, _columnData) &&
                       !InitializeAutoCompleteColumnData(column, _columnData) &&
                       !InitializeCalculatedColumnData(column, _columnData) &&
                       !InitializeHyperLinkColumnData(column, _columnData) &&
                       !InitializeImageColumnData(column, _columnData) &&
                       !InitializeBinaryImageColumnData(column, _columnData) &&
                       !InitializeAttachmentColumnData(column, _columnData))
                    {
                        InitializeRatingColumnData(column, _columnData);
                    }
                    // Date-time, expand and group-splitter data are added for every column
                    // regardless of the chain above, because a date-time column is also matched
                    // earlier as a bound column and this step refines the same dictionary.
                    InitializeDateTimeColumnData(column, _columnData);
                    InitializeExpandColumnData(column, _columnData);
                    InitializeGroupSplitterColumnData(column, _columnData);

                    // Display is added last for every column, after the type-specific steps, so
                    // none of those steps can write this key without a duplicate-key exception.
                    _columnData.Add("Display", column.Display);

                    columnsData.Add(_columnData);

                    if (column is GridDragDropColumn)
                    {
                        // Indexer rather than Add so several drag-drop columns in one view set the
                        // flag without a duplicate-key exception.
                        data["_useDragColumn"] = true;
                    }
                }
            }
            data.Add("_columnsData", columnsData);
        }

        /// <summary>
        /// Adds a bound column's DataField, aggregate settings, data format and read-only flag, and
        /// returns whether the column is a GridBoundColumn so the chain stops at the first match.
        /// </summary>
        protected virtual bool InitializeBoundColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            // result is computed before the branch, so a bound column returns true even when none
            // of the optional entries is added.
            bool result = column is GridBoundColumn;
            if (column is GridBoundColumn)
            {
                GridBoundColumn boundColumn = (GridBoundColumn)column;
                _columnData.Add("DataField", boundColumn.DataField);
                if (boundColumn.Aggregate != GridAggregateFunction.None)
                {
                    _columnData.Add("Aggregate", boundColumn.Aggregate);
                    // The label is looked up by a key built from the function name, so Sum reads
                    // AggregateFunctionSum from the localization.
                    string aggregateLabel = this.Localization.GetString("AggregateFunction" + boundColumn.Aggregate.ToString());
                    // An explicit footer text replaces the localized "label : " prefix, and any
                    // footer or data format string blanks the prefix entirely. Example: Sum with
                    // no formats gives "<Sum label> : {0}" after cell formatting.
                    string footerText = string.IsNullOrEmpty(boundColumn.FooterText) ? string.Format("{0} : ", aggregateLabel) : boundColumn.FooterText;
                    // For a Count aggregate with FooterText "Total" and no formats, the footer
                    // text stays "Total"; with a DataFormatString of "{0:C}", it becomes empty.
                    if (!string.IsNullOrEmpty(boundColumn.FooterAggregateFormatString) || !string.IsNullOrEmpty(boundColumn.DataFormatString))
                    {
                        footerText = "";
                    }
                    _columnData.Add("AggregateClientFormatString", boundColumn.FormatCellText(footerText, "{0}"));
                }
                if (!String.IsNullOrEmpty(boundColumn.DataFormatString))
                {
                    _columnData.Add("DataFormatString", boundColumn.DataFormatString);
                }
                // ReadOnly is sent only when it is true.
                if (boundColumn.ReadOnly)
                {
                    _columnData.Add("ReadOnly", boundColumn.ReadOnly);
                }
            }
            return result;
        }

        /// <summary>
        /// Handles GridButtonColumn. The command, text and field settings are always sent, and
        /// ImageUrl is always present, as an empty string when there is no current response.
        /// </summary>
        protected virtual bool InitializeButtonColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridButtonColumn;
            if (column is GridButtonColumn)
            {
                GridButtonColumn buttonColumn = column as GridButtonColumn;
                _columnData.Add("ButtonType", buttonColumn.ButtonType.ToString());
                _columnData.Add("CommandName", buttonColumn.CommandName);
                _columnData.Add("CommandArgument", buttonColumn.CommandArgument);

                _columnData.Add("Text", buttonColumn.Text);
                _columnData.Add("DataTextField", buttonColumn.DataTextField);
                _columnData.Add("DataTextFormatString", buttonColumn.DataTextFormatString);
                string imageUrl = "";
                // Outside a request there is no response to resolve paths against, so the image
                // URL stays empty.
                if (HttpContext.Current != null && HttpContext.Current.Response != null)
                {
                    if (String.IsNullOrEmpty(buttonColumn.ImageUrl))
                    {
                        // Delete and edit command buttons without an image get the skin's built-in
                        // icon; other commands get an empty URL before path resolution.
                        if (buttonColumn.CommandName == DeleteCommandName)
                        {
                            imageUrl = ResolveGridImageUrl("Delete.gif", false);
                        }
                        else if (buttonColumn.CommandName == EditCommandName)
                        {
                            imageUrl = ResolveGridImageUrl("Edit.gif", false);
                        }
                    }
                    else
                    {
                        imageUrl = buttonColumn.ImageUrl;
                    }

                    imageUrl = HttpContext.Current.Response.ApplyAppPathModifier(imageUrl);
                }
                _columnData.Add("ImageUrl", imageUrl);
            }
            return result;
        }

        /// <summary>
        /// Handles GridEditCommandColumn. The command name is always EditCommandName whatever the
        /// column sets, and a missing EditImageUrl falls back to the skin's Edit icon.
        /// </summary>
        protected virtual bool InitializeEditCommandColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridEditCommandColumn;
            if (column is GridEditCommandColumn)
            {
                GridEditCommandColumn editColumn = column as GridEditCommandColumn;
                _columnData.Add("CommandName", EditCommandName);
                _columnData.Add("Text", editColumn.EditText);
                _columnData.Add("ButtonType", editColumn.ButtonType.ToString());
                string imageUrl = "";
                // Without a current response, the ImageUrl entry is empty even when EditImageUrl
                // is set.
                if (HttpContext.Current != null && HttpContext.Current.Response != null)
                {
                    if (String.IsNullOrEmpty(editColumn.EditImageUrl))
                    {
                        imageUrl = ResolveGridImageUrl("Edit.gif", false);
                    }
                    else
                    {
                        imageUrl = editColumn.EditImageUrl;
                    }

                    imageUrl = HttpContext.Current.Response.ApplyAppPathModifier(imageUrl);
                }
                _columnData.Add("ImageUrl", imageUrl);
            }
            return result;
        }

        /// <summary>
        /// Handles GridTemplateColumn: DataField is always sent, ReadOnly only when true, and
        /// ClientItemTemplate only when it is not empty.
        /// </summary>
        protected virtual bool InitializeTemplateColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridTemplateColumn;
            if (column is GridTemplateColumn)
            {
                _columnData.Add("DataField", ((GridTemplateColumn)column).DataField);
                if (((GridTemplateColumn)column).ReadOnly)
                {
                    _columnData.Add("ReadOnly", ((GridTemplateColumn)column).ReadOnly);
                }
                if (!String.IsNullOrEmpty(((GridTemplateColumn)column).ClientItemTemplate))
                {
                    _columnData.Add("ClientItemTemplate", ((GridTemplateColumn)column).ClientItemTemplate);
                }
            }
            return result;
        }

        protected virtual bool InitializeCheckBoxColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridCheckBoxColumn;
            if (column is GridCheckBoxColumn)
            {
                _columnData.Add("DataField", ((GridCheckBoxColumn)column).DataField);
            }
            return result;
        }

        /// <summary>
        /// enableEmptyListItem is sent only when true, under a camel-case key unlike most of the
        /// other column keys.
        /// </summary>
        protected virtual bool InitializeDropDownColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridDropDownColumn;
            if (column is GridDropDownColumn)
            {
                GridDropDownColumn ddColumn = (GridDropDownColumn)column;
                _columnData.Add("DataField", ddColumn.DataField);
                if (ddColumn.EnableEmptyListItem)
                {
                    _columnData.Add("enableEmptyListItem", ddColumn.EnableEmptyListItem);
                }
            }
            return result;
        }

        protected virtual bool InitializeAutoCompleteColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridAutoCompleteColumn;
            if (column is GridAutoCompleteColumn)
            {
                _columnData.Add("DataField", ((GridAutoCompleteColumn)column).DataField);
            }
            return result;
        }

        /// <summary>
        /// Calculated columns send their DataFields list and expression, and DataFormatString is
        /// sent even when empty, unlike in the bound-column step.
        /// </summary>
        protected virtual bool InitializeCalculatedColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridCalculatedColumn;
            if (column is GridCalculatedColumn)
            {
                _columnData.Add("DataFields", ((GridCalculatedColumn)column).DataFields);
                _columnData.Add("Expression", ((GridCalculatedColumn)column).Expression);
                _columnData.Add("DataFormatString", ((GridCalculatedColumn)column).DataFormatString);
            }
            return result;
        }

        /// <summary>
        /// Handles GridHyperLinkColumn. The field names and the text format string are always sent,
        /// while Target and Text are sent only when not empty.
        /// </summary>
        protected virtual bool InitializeHyperLinkColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridHyperLinkColumn;
            if (column is GridHyperLinkColumn)
            {
                GridHyperLinkColumn linkColumn = (GridHyperLinkColumn)column;
                _columnData.Add("DataTextField", linkColumn.DataTextField);
                _columnData.Add("DataTextFormatString", linkColumn.DataTextFormatString);
                _columnData.Add("DataNavigateUrlFields", linkColumn.DataNavigateUrlFields);
                if (!String.IsNullOrEmpty(linkColumn.NavigateUrl))
                {
                    // NavigateUrl is sent only when a request is present, whereas the format
                    // string below is always sent, empty when there is no request.
                    if (HttpContext.Current != null && HttpContext.Current.Response != null)
                    {
                        _columnData.Add("NavigateUrl", HttpContext.Current.Response.ApplyAppPathModifier(linkColumn.NavigateUrl));
                    }
                }
                if (!String.IsNullOrEmpty(linkColumn.Target))
                {
                    _columnData.Add("Target", linkColumn.Target);
                }
                if (!String.IsNullOrEmpty(linkColumn.Text))
                {
                    _columnData.Add("Text", linkColumn.Text);
                }
                string navigateUrl = "";
                if (HttpContext.Current != null && HttpContext.Current.Response != null)
                {
                    navigateUrl = HttpContext.Current.Response.ApplyAppPathModifier(linkColumn.DataNavigateUrlFormatString);
                }
                _columnData.Add("DataNavigateUrlFormatString", navigateUrl);
            }
            return result;
        }

        /// <summary>
        /// Handles GridImageColumn. The sizes are sent only when set, the static ImageUrl only with
        /// a request and a non-empty value, and DataImageUrlFormatString is always present.
        /// </summary>
        protected virtual bool InitializeImageColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridImageColumn;
            if (column is GridImageColumn)
            {
                GridImageColumn imageColumn = (GridImageColumn)column;
                _columnData.Add("DataAlternateTextField", imageColumn.DataAlternateTextField);
                _columnData.Add("DataAlternateTextFormatString", imageColumn.DataAlternateTextFormatString);
                _columnData.Add("DataImageUrlFields", imageColumn.DataImageUrlFields);
                if (!imageColumn.ImageHeight.IsEmpty)
                {
                    // Unit.ToString gives a string with its unit, such as 100px for a pixel
                    // height.
                    _columnData.Add("ImageHeight", imageColumn.ImageHeight.ToString());
                }
                if (!imageColumn.ImageWidth.IsEmpty)
                {
                    _columnData.Add("ImageWidth", imageColumn.ImageWidth.ToString());
                }
                if (!String.IsNullOrEmpty(imageColumn.AlternateText))
                {
                    _columnData.Add("AlternateText", imageColumn.AlternateText);
                }
                if (HttpContext.Current != null && HttpContext.Current.Response != null && !String.IsNullOrEmpty(imageColumn.ImageUrl))
                {
                    _columnData.Add("ImageUrl", HttpContext.Current.Response.ApplyAppPathModifier(imageColumn.ImageUrl));
                }
                string imageUrl = "";
                if (HttpContext.Current != null && HttpContext.Current.Response != null)
                {
                    imageUrl = HttpContext.Current.Response.ApplyAppPathModifier(imageColumn.DataImageUrlFormatString);
                }
                _columnData.Add("DataImageUrlFormatString", imageUrl);
            }
            return result;
        }

        /// <summary>
        /// Binary image columns send only the alternate-text field and its format string.
        /// </summary>
        protected virtual bool InitializeBinaryImageColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridBinaryImageColumn;
            if (column is GridBinaryImageColumn)
            {
                _columnData.Add("DataAlternateTextField", ((GridBinaryImageColumn)column).DataAlternateTextField);
                _columnData.Add("DataAlternateTextFormatString", ((GridBinaryImageColumn)column).DataAlternateTextFormatString);
            }
            return result;
        }

        protected virtual bool InitializeAttachmentColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridAttachmentColumn;
            if (column is GridAttachmentColumn)
            {
                GridAttachmentColumn attachmentColumn = (GridAttachmentColumn)column;
                _columnData.Add("DataTextField", attachmentColumn.DataTextField);
                // DataTextFormatString takes the file-name format value, so both keys carry the
                // same string.
                _columnData.Add("DataTextFormatString", attachmentColumn.FileNameTextFormatString);
                _columnData.Add("FileNameTextField", attachmentColumn.FileNameTextField);
                _columnData.Add("FileNameTextFormatString", attachmentColumn.FileNameTextFormatString);
            }
            return result;
        }

        /// <summary>
        /// Acts only on a GridDateTimeColumn, and the caller ignores the returned value.
        /// </summary>
        protected virtual bool InitializeDateTimeColumnData(GridColumn column, Dictionary<string, object> _columnData)
        {
            bool result = column is GridDateTimeColumn;
            if (column is GridDateTimeColumn)
            {
                GridDateTimeColumn dtColumn = column as GridDateTimeColumn;
                // PickerType is added only if no earlier step supplied it, since a second Add
                // would throw.
                if (ResolvedRenderMode == RenderMode.Mobile && !_columnData.ContainsKey("PickerType"))
                {
                    _columnData.Add("PickerType", dtColumn.PickerType.ToString());
                }
                // EnableRangeFiltering is always sent for a date-time column, false included.
                _columnData.Add("EnableRangeFiltering", dtColumn.EnableRangeFiltering);
                if (!String.IsNullOrEmpty(dtColumn.DataFormatString))
                {
                    // Strips braces, the placeholder index and punctuation so only the letters are
                    // compared against the culture's shortcut mapping; a format whose letters map
                    // to themselves is left as the bound-column step wrote it.
                    string format = Regex.Replace(dtColumn.DataFormatString, "[^a-zA-Z]+", "");
                    // The mapping uses the grid's Culture date format, so the same format string
                    // can map differently in different cultures.
                    if (format != InputUtil.MapDateFormatShortCuts(format, Culture.DateTimeFormat))
                    {
                        // Overwrites the entry the bound-column step may already have added, so
                        // the indexer is required here; Add would throw on the duplicate key.
                        // Example: "{0:d}" strips to "d", and if the culture maps "d" to a full
                        // pattern the client receives "{0:<that pattern>}".
                        _columnData["DataFormatString"] = String.Format("{{0:{0}}}", InputUtil.MapDateFormatShortCuts(format, Culture.DateTimeFormat));
                    }
                }
            }
            return result;
        }
        #endregion

        #endregion

        #endregion
    }
}
