/*
 * Supplies the design-time behaviour of the grid control in the page designer. It renders a
 * preview with one clickable region per column, lets the user pick a column, and builds template
 * groups for the master table, its edit form, its columns and, recursively, every detail table.
 * When the data source schema is refreshed, it offers to rebuild the master table's columns and
 * data keys inside one designer transaction. It also collects bindable field names from a schema,
 * a data source ID or a data object. Edits go to the persisted component, while reads for
 * rendering come from the preview control.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using System.Collections;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadGridDesigner : RadDataBoundControlDesigner, IWindowsFormsEditorService
    {
        /// <summary>
        /// UniqueName of the column last clicked in the preview, or empty for none; it can go stale
        /// once that column is removed, so reads go through SelectedColumnName.
        /// </summary>
        private string _selectedColumnName = string.Empty;

        /// <summary>
        /// The regions built in GetDesignTimeHtml are plain DesignerRegion objects, so content
        /// passed here is ignored.
        /// </summary>
        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
        }

        /// <summary>
        /// Pairs with SetEditableDesignerRegionContent; every region reports empty content.
        /// </summary>
        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            return string.Empty;
        }

        /// <summary>
        /// Preview control used for rendering; because UsePreviewControl returns true it can differ
        /// from GridComponent, so changes meant to persist must go to GridComponent.
        /// </summary>
        public SelleZo.Rad.Web.UI.RadGrid Grid
        {
            get { return (SelleZo.Rad.Web.UI.RadGrid)ViewControl; }
        }

        /// <summary>
        /// The component being designed and serialized into the page; schema changes and column
        /// edits are written here.
        /// </summary>
        public SelleZo.Rad.Web.UI.RadGrid GridComponent
        {
            get { return (SelleZo.Rad.Web.UI.RadGrid)Component; }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        /// <summary>
        /// The base call must run first so Component is set before it is cast into radGrid, which
        /// ShowColumnsCollectionEditor later needs.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            radGrid = component as SelleZo.Rad.Web.UI.RadGrid;
            // Turns on template editing so the groups from TemplateGroups can be opened in the
            // designer.
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// Region names and UserData are both column UniqueNames (set in GetDesignTimeHtml), so the
        /// click maps straight to a column; a click outside any region clears the selection.
        /// </summary>
        protected override void OnClick(DesignerRegionMouseEventArgs e)
        {
            if (e.Region != null)
            {
                SelectedColumnName = (string)e.Region.UserData;
            }
            else
            {
                SelectedColumnName = string.Empty;
            }
        }

        /// <summary>
        /// Gets the number of bound data rows we will use to data-bind to the control
        /// at design-time.
        /// </summary>
        protected override int SampleRowCount
        {
            // Paging off, or PageSize 0, gives 5 rows; PageSize 10 gives 11; PageSize 250 is
            // capped to 100 and gives 101.
            get
            {
                int sampleRowCount = 5;
                if (Grid.AllowPaging && (Grid.PageSize != 0))
                {
                    sampleRowCount = Math.Min(Grid.PageSize, 100) + 1;
                }
                return sampleRowCount;
            }
        }

        /// <summary>
        /// Data-bind the control to the specified data control.
        /// </summary>
        protected override void DataBind(BaseDataBoundControl dataBoundControl)
        {
            // The handler is attached only for the duration of this bind.
            SelleZo.Rad.Web.UI.RadGrid grid = (SelleZo.Rad.Web.UI.RadGrid)dataBoundControl;
            grid.ItemDataBound += new SelleZo.Rad.Web.UI.GridItemEventHandler(Grid_ItemDataBound);
            try
            {
                // Removal sits in finally so the handler is detached even if binding throws, and
                // repeated design-time binds never stack more than one copy of it.
                base.DataBind(dataBoundControl);
            }
            finally
            {
                grid.ItemDataBound -= new SelleZo.Rad.Web.UI.GridItemEventHandler(Grid_ItemDataBound);
            }
        }

        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // Shows the full exception text, stack trace included, in the placeholder rather than
            // a blank preview.
            return CreatePlaceHolderDesignTimeHtml(e.ToString());
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            // The HTML comes from the base renderer; this override only adds regions over it.
            string html = base.GetDesignTimeHtml();

            foreach (SelleZo.Rad.Web.UI.GridColumn col in Grid.MasterTableView.Columns)
            {
                // Only columns with a non-negative OrderIndex get a region.
                if (col.OrderIndex >= 0)
                {
                    // Region clicks are enabled only when the master table shows its header.
                    DesignerRegion region = new DesignerRegion(this, col.UniqueName, Grid.MasterTableView.ShowHeader);
                    region.UserData = col.UniqueName;
                    // Comparing against SelectedColumnName rather than the field means a removed
                    // column is never highlighted.
                    if (col.UniqueName == SelectedColumnName)
                        region.Highlight = true;
                    regions.Add(region);
                }
            }
            return html;
        }

        /// <summary>
        /// The setter redraws the preview, which runs GetDesignTimeHtml again and moves the
        /// highlight.
        /// </summary>
        internal string SelectedColumnName
        {
            get
            {
                if (_selectedColumnName == string.Empty)
                {
                    return string.Empty;
                }
                // Returns the stored name only while the master table still has that column;
                // otherwise empty, without clearing the field.
                if (Grid.MasterTableView.GetColumnSafe(_selectedColumnName) != null)
                {
                    return _selectedColumnName;
                }
                return string.Empty;
            }
            set
            {
                _selectedColumnName = value;
                UpdateDesignTimeHtml();
            }
        }

        /// <summary>
        /// Order matters: AddColumnsTemplateGroup takes index 5, FilterTemplate, as the only
        /// template offered for non-template columns.
        /// </summary>
        private string[] _columnTemplateNames = new string[]
        {
            "ItemTemplate",
            "EditItemTemplate",
            "InsertItemTemplate",
            "HeaderTemplate",
            "FooterTemplate",
            "FilterTemplate",
        };

        /// <summary>
        /// Template property names on a table view that make up its default template group.
        /// </summary>
        private string[] _gridViewTemplates = new string[]
        {
            "NoRecordsTemplate",
            "PagerTemplate",
            "CommandItemTemplate",
            "NestedViewTemplate",
            "ItemTemplate",
            "EditItemTemplate"
        };
        
        /// <summary>
        /// On each read, builds fresh groups on top of the base ones, starting from the master
        /// table view with index "0".
        /// </summary>
        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                try
                {
                    TemplateGroupCollection collection = base.TemplateGroups;
                    AddTableViewsTemplateGroups(collection, "MasterTableView", GridComponent.MasterTableView, "0");
                    return collection;
                }
                catch (Exception ex)
                {
                    // Any failure while building groups is shown to the user and the designer
                    // falls back to the base groups alone.
                    MessageBox.Show("Error creating template groups. Reason: " + ex.ToString());
                    return base.TemplateGroups;
                }
            }
        }

        /// <summary>
        /// Each group name combines the table name, the column's position and its header; for
        /// example column 2 with header "Price" on the master table gives "MasterTableView: Column
        /// 2 - Price", and no header drops the suffix.
        /// </summary>
        protected virtual void AddColumnsTemplateGroup(TemplateGroupCollection templateGroups, SelleZo.Rad.Web.UI.GridTableView tableView, string tableName)
        {
            SelleZo.Rad.Web.UI.GridColumnCollection columns = tableView.Columns;
            int count = columns.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Template columns get a group with all six column templates; any other column
                    // gets a group holding only FilterTemplate.
                    if (columns[i] is SelleZo.Rad.Web.UI.GridTemplateColumn)
                    {
                        // group per every templated column,
                        // every group may contain this property templates:
                        //      - ItemTemplate
                        //      - HeaderTemplate
                        //      - FooterTemplate
                        //      - FilterTemplate
                        //      - EditItemTemplate
                        //      - InsertItemTemplate
                        string headerText = columns[i].HeaderText;
                        string templateGroupName = string.Format("{0}: Column {1}", tableName, i);
                        if (headerText != null && headerText.Length != 0)
                        {
                            templateGroupName = templateGroupName + " - " + headerText;
                        }
                        TemplateGroup group = new TemplateGroup(templateGroupName);

                        for (int tn = 0; tn < _columnTemplateNames.Length; tn++)
                        {
                            string templateName = _columnTemplateNames[tn];
                            // TableItemStyle is Style
                            TemplateDefinition templateDefinition = new TemplateDefinition(this, templateName, columns[i], templateName, new TableItemStyle());
                            // Lets the user edit data-binding expressions inside the template.
                            templateDefinition.SupportsDataBinding = true;
                            group.AddTemplateDefinition(templateDefinition);
                        }

                        templateGroups.Add(group);
                    }
                    else
                    {
                        // create unique group for the current column
                        string headerText = columns[i].HeaderText;
                        string templateGroupName = string.Format("{0}: Column {1}", tableName, i);
                        if (headerText != null && headerText.Length != 0)
                        {
                            templateGroupName = templateGroupName + " - " + headerText;
                        }
                        TemplateGroup group = new TemplateGroup(templateGroupName);
                        // TableItemStyle is Style
                        string templateName = _columnTemplateNames[5];
                        TemplateDefinition templateDefinition = new TemplateDefinition(this, templateName, columns[i], templateName, new TableItemStyle());
                        templateDefinition.SupportsDataBinding = true;
                        group.AddTemplateDefinition(templateDefinition);
                        templateGroups.Add(group);
                    }
                }
            }
        }

        /// <summary>
        /// Adds groups in a fixed order per table: default templates, then the edit form's
        /// FormTemplate, then one group per column, then each detail table depth-first.
        /// </summary>
        private void AddTableViewsTemplateGroups(TemplateGroupCollection templateGroups, string tableName, SelleZo.Rad.Web.UI.GridTableView tableView, string calcIndex)
        {
            // create the Default template group
            templateGroups.Add(
                        GetObjectTemplateGroup(
                        tableName,
                        tableView,
                        _gridViewTemplates
                        )
                    );

            // create a template group for the table edit form
            templateGroups.Add(
                        GetObjectTemplateGroup(
                        tableName + "EditForm",
                        tableView.EditFormSettings,
                        new string[] 
                        { 
                            "FormTemplate"
                        }
                        )
                    );

            // Column groups for this table come before any detail table's groups, so the list
            // reads table by table.
            AddColumnsTemplateGroup(templateGroups, tableView, tableName);

            // Position of the detail table within its parent, used to extend calcIndex.
            int i = 0;
            // recursive call for each detail table of the master table view
            foreach (SelleZo.Rad.Web.UI.GridTableView detailTableView in tableView.DetailTables)
            {
                // The child's index extends the parent's: under master "0" the second detail gets
                // "0_1", and that table's first detail gets "0_1_0".
                AddTableViewsTemplateGroups(templateGroups, GetTableName(detailTableView, calcIndex), detailTableView, calcIndex + "_" + i.ToString());
                i++;
            }
        }

        /// <summary>
        /// Picks the first non-empty of DataMember, DataSourceID, HierarchyIndex and calcIndex,
        /// each with its own prefix; for example, no DataMember and DataSourceID "Orders" yields
        /// "Details, bound to Orders".
        /// </summary>
        protected string GetTableName(SelleZo.Rad.Web.UI.GridTableView tableView, string calcIndex)
        {
            string prefix = "";
            string tableName = tableView.DataMember;
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = tableView.DataSourceID;
                prefix = "Details, bound to ";
            }
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = tableView.HierarchyIndex;
                prefix = "Detail table: ";
            }
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = calcIndex;
                prefix = "Detail table: ";
            }
            return prefix + tableName;
        }

        /// <summary>
        /// Each entry in properties is both the template's display name and the property read from
        /// gridObject, so names must match real template properties of that object.
        /// </summary>
        protected TemplateGroup GetObjectTemplateGroup(string templateGroupName, object gridObject, string[] properties)
        {
            TemplateGroup group = new TemplateGroup(templateGroupName);
            foreach (string property in properties)
            {
                // TableItemStyle is Style
                TemplateDefinition templateDefinition = new TemplateDefinition(this, property, gridObject, property, new TableItemStyle());
                templateDefinition.SupportsDataBinding = true;
                group.AddTemplateDefinition(templateDefinition);
            }
            return group;
        }

        /// <summary>
        /// Built anew on each read: the base lists first, then the single cached grid action list.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(GridActions);
                return actionLists;
            }
        }

        private GridActionList _gridActions;
        /// <summary>
        /// Created once on first use and reused afterwards.
        /// </summary>
        private GridActionList GridActions
        {
            get
            {
                if (_gridActions == null)
                {
                    _gridActions = new GridActionList(this);
                }
                return _gridActions;
            }
        }

        /// <summary>
        /// Forwards to the base overload with false.
        /// </summary>
        internal void OnDataSourceChanged()
        {
            OnDataSourceChanged(false);
        }

        internal void OnStylesChanged()
        {
        }

        internal void OnColumnsChanged()
        {
        }

        /* Schema Refreshing Support */
        #region Schema Refreshing Support

        public override IDataSourceViewSchema GetDataSourceSchema()
        {
            // Null is returned when there is no designer view or when reading its schema throws
            // either caught exception, so callers treat null as no schema.
            DesignerDataSourceView designerView = DesignerView;
            if (designerView != null)
            {
                try
                {
                    return designerView.Schema;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
                catch (NotSupportedException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public override void RefreshSchema(bool preferSilent)
        {
            // Does nothing when no data source designer is attached or it cannot refresh its
            // schema.
            if (DataSourceDesigner != null && DataSourceDesigner.CanRefreshSchema)
            {
                DataSourceDesigner.RefreshSchema(preferSilent);
            }
        }

        /// <summary>
        /// Tries, in order, the current schema's fields, the fields found through DataSourceID, and
        /// the fields of the DataSource object; an empty list means none of them worked.
        /// </summary>
        public override IList<string> GetBindableFields()
        {
            IDataSourceViewSchema schema = this.GetDataSourceSchema();
            if (schema != null)
            {
                IDataSourceFieldSchema[] fieldArray = schema.GetFields();
                List<string> list = new List<string>();
                for (int i = 0; i < fieldArray.Length; i++)
                {
                    list.Add(fieldArray[i].Name);
                }
                return list;
            }
            else if (!String.IsNullOrEmpty(this.DataSourceID))
            {
                return GetBindableFields(this.DataSourceID);
            }
            else if (this.DataSource != null)
            {
                return GetBindableFields((IEnumerable)DataSource);
            }
            return new List<string>();
        }
        
        /// <summary>
        /// A table view sharing the grid's DataSourceID reuses the grid schema when one exists; a
        /// view with no ID uses its own enumerable DataSource, or else the grid-level fields.
        /// </summary>
        public IList<string> GetBindableFields(SelleZo.Rad.Web.UI.GridTableView tableView)
        {
            if (!String.IsNullOrEmpty(tableView.DataSourceID))
            {
                if (tableView.DataSourceID == DataSourceID && GetDataSourceSchema() != null)
                {
                    return GetBindableFields();
                }
                else
                {
                    return GetBindableFields(tableView.DataSourceID);
                }
            }
            else
            {
                if (tableView.DataSource is IEnumerable)
                {
                    return GetBindableFields((IEnumerable)tableView.DataSource);
                }
                else
                {
                    return GetBindableFields();
                }
            }
        }

        /// <summary>
        /// Resolves the ID to a design-time data source and reads fields from one selected view;
        /// every failure path returns an empty list.
        /// </summary>
        protected override IList<string> GetBindableFields(string dataSourceId)
        {
            IList<string> fields = new List<string>();
            if (dataSourceId != null && dataSourceId.Length > 0)
            {
                IDataSource ds = DesignTimeData.GetSelectedDataSource(Component, dataSourceId) as IDataSource;
                if (ds != null)
                {
                    DataSourceView view = null;

                    // The first reported view name is used when any exist; otherwise "DefaultView"
                    // and then the unnamed view are tried.
                    if (ds.GetViewNames().Count > 0)
                    {
                        string[] viewNames = new string[ds.GetViewNames().Count];
                        ds.GetViewNames().CopyTo(viewNames, 0);
                        view = ds.GetView(viewNames[0]);
                    }
                    else
                    {
                        view = ds.GetView("DefaultView");
                        if (view == null)
                        {
                            view = ds.GetView("");
                        }
                    }
                    if (view != null)
                    {
                        try
                        {
                            // Fields are assigned inside the callback, so the result is whatever
                            // it has set by the time Select returns; if it never runs, the empty
                            // list is returned.
                            view.Select(DataSourceSelectArguments.Empty, 
                                delegate(IEnumerable data)
                                {
                                    fields = GetBindableFields(data);
                                });
                        }
                        catch
                        {
                            // some data sources may throw an exception when trying to execute
                            // a command with empty parameters, for example in the DataSetDesigners
                        }
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// Null data, or data whose fields cannot be discovered, gives an empty list rather than
        /// null.
        /// </summary>
        protected override IList<string> GetBindableFields(IEnumerable data)
        {
            if (data == null)
            {
                return new List<string>();
            }
            // Names come back in the order of the descriptors returned for the data.
            PropertyDescriptorCollection properties = DesignTimeData.GetDataFields(data);
            if (properties == null)
            {
                return new List<string>();
            }
            List<string> list = new List<string>();
            foreach (PropertyDescriptor descriptor in properties)
            {
                list.Add(descriptor.Name);
            }
            return list;
        }

        /// <summary>
        /// Set while SchemaRefreshedCallback changes the grid, so schema-refresh events raised by
        /// those changes are ignored instead of re-entering the callback.
        /// </summary>
        private bool _ignoreSchemaRefreshedEvent;

        protected override void OnSchemaRefreshed()
        {
            // Refreshes are skipped while a template is being edited and while a refresh is
            // already running.
            if ((!InTemplateMode) && (!_ignoreSchemaRefreshedEvent))
            {
                Cursor oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Runs the callback as one designer transaction, so all column and key changes
                    // are undone together.
                    InvokeTransactedChange(Component, SchemaRefreshedCallback, null, "RadGrid_SchemaRefreshedTransaction");
                    UpdateDesignTimeHtml();
                }
                finally
                {
                    // Restored in finally so an exception does not leave the wait cursor showing.
                    Cursor.Current = oldCursor;
                }
            }
        }

        /// <summary>
        /// With a data source ID and a schema, columns are rebuilt from the schema, directly if the
        /// grid is empty and only after a Yes if it has columns or keys; without them it only
        /// offers to clear. It always returns true.
        /// </summary>
        private bool SchemaRefreshedCallback(object context)
        {
            _ignoreSchemaRefreshedEvent = true;
            try
            {
                IDataSourceViewSchema schema = GetDataSourceSchema();
                if ((DataSourceID.Length > 0) && (schema != null))
                {
                    if (GridComponent.Columns.Count > 0 || GridComponent.MasterTableView.DataKeyNames.Length != 0)
                    {
                        DialogResult queryResult = MessageBox.Show("Apply the new datasource schema to " + GridComponent.ID + " ?", "Telerik RadGrid designer", MessageBoxButtons.YesNo);
                        if (queryResult == DialogResult.Yes)
                        {
                            // Keys, columns and selection are cleared first so the new columns do
                            // not add to the old ones and no stale selection stays.
                            GridComponent.MasterTableView.DataKeyNames = new string[0];
                            GridComponent.Columns.Clear();
                            SelectedColumnName = string.Empty;
                            ApplySchemaOnTableView(GridComponent.MasterTableView, schema);
                        }
                    }
                    else
                    {
                        ApplySchemaOnTableView(GridComponent.MasterTableView, schema);
                    }
                }
                else
                {
                    if (GridComponent.Columns.Count > 0 || GridComponent.MasterTableView.DataKeyNames.Length != 0)
                    {
                        DialogResult queryResult = MessageBox.Show("Clear the datasource schema of " + GridComponent.ID + " ?", "Telerik RadGrid designer", MessageBoxButtons.YesNo);
                        if (queryResult == DialogResult.Yes)
                        {
                            GridComponent.MasterTableView.DataKeyNames = new string[0];
                            GridComponent.Columns.Clear();
                            SelectedColumnName = string.Empty;
                        }
                    }
                }
                return true;
            }
            finally
            {
                // Reset in finally so a failure during the change does not leave later schema
                // refreshes ignored.
                _ignoreSchemaRefreshedEvent = false;
            }
        }

        /// <summary>
        /// For example, fields Id (int, primary key), Name (string) and Active (bool) give a
        /// read-only bound column Id, a bound column Name, a checkbox column Active, and
        /// DataKeyNames ["Id"].
        /// </summary>
        private void ApplySchemaOnTableView(SelleZo.Rad.Web.UI.GridTableView tableView, IDataSourceViewSchema schema)
        {
            SelleZo.Rad.Web.UI.GridColumnCollection cols = tableView.Columns;
            if (schema != null)
            {
                IDataSourceFieldSchema[] fields = schema.GetFields();
                if ((fields != null) && (fields.Length != 0))
                {
                    ArrayList primaryKeys = new ArrayList();
                    foreach (IDataSourceFieldSchema field in fields)
                    {
                        // Fields of non-bindable types get no column and are never added as keys,
                        // even if they are primary keys.
                        if (SelleZo.Rad.Web.UI.GridBaseDataList.IsBindableType(field.DataType))
                        {
                            string fieldName = field.Name;
                            if (field.PrimaryKey)
                            {
                                primaryKeys.Add(fieldName);
                            }
                            if (field.DataType == typeof(bool))
                            {
                                SelleZo.Rad.Web.UI.GridCheckBoxColumn gridCheckBoxColumn = new SelleZo.Rad.Web.UI.GridCheckBoxColumn();
                                gridCheckBoxColumn.DataField = fieldName;
                                gridCheckBoxColumn.HeaderText = fieldName;
                                gridCheckBoxColumn.SortExpression = fieldName;
                                // Primary key and read-only fields become read-only columns.
                                gridCheckBoxColumn.ReadOnly = field.PrimaryKey || field.IsReadOnly;
                                gridCheckBoxColumn.DataType = field.DataType;
                                cols.Add(gridCheckBoxColumn);
                            }
                            else
                            {
                                SelleZo.Rad.Web.UI.GridBoundColumn gridBoundColumn = new SelleZo.Rad.Web.UI.GridBoundColumn();
                                gridBoundColumn.DataField = fieldName;
                                gridBoundColumn.HeaderText = fieldName;
                                gridBoundColumn.SortExpression = fieldName;
                                gridBoundColumn.ReadOnly = field.PrimaryKey || field.IsReadOnly;
                                Type fieldType = field.DataType;
                                // Enum fields are typed as int for the bound column.
                                if (field.DataType.IsEnum)
                                {
                                    fieldType = typeof(int);
                                }
                                // DataType is set only for types the grid's converter supports;
                                // otherwise it is left at its default.
                                if (SelleZo.Rad.Web.UI.GridDataTypeConverter.SupportedTypes.Contains(fieldType))
                                {
                                    gridBoundColumn.DataType = fieldType;
                                }
                                cols.Add(gridBoundColumn);
                            }
                        }
                    }
                    tableView.AutoGenerateColumns = false;
                    int keyCount = primaryKeys.Count;
                    // DataKeyNames changes only when at least one key was found; otherwise the
                    // table keeps its current keys.
                    if (keyCount > 0)
                    {
                        string[] _dataKeyNames = new string[keyCount];
                        primaryKeys.CopyTo(_dataKeyNames, 0);
                        tableView.DataKeyNames = _dataKeyNames;
                    }
                }
            }
        }
        #endregion
        /* Schema Refreshing Support */

        public void ShowColumnsCollectionEditor()
        {
            // The editor is created for the persisted component but edits the master table's
            // columns through radGrid, so Initialize must have run first.
            GridColumnsEditorForm editor =
                new GridColumnsEditorForm(typeof(SelleZo.Rad.Web.UI.GridColumnCollection), this.Component);
            // The same context object is passed both as the descriptor context and as the service
            // provider.
            RadGridTypeDescriptorContext context = new RadGridTypeDescriptorContext(Component, this);
            try
            {
                // Any exception from the editor is discarded and no message is shown.
                editor.EditValue(context, context, radGrid.MasterTableView.Columns);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same object as Component, cast once in Initialize.
        /// </summary>
        private SelleZo.Rad.Web.UI.RadGrid radGrid;

        /// <summary>
        /// Drop-down editing is not supported through this service; closing and showing drop-downs
        /// do nothing.
        /// </summary>
        public void CloseDropDown()
        {
        }

        public void DropDownControl(System.Windows.Forms.Control control)
        {
        }

        /// <summary>
        /// Dialogs go through the host's IUIService from the component's site, so they are parented
        /// to the design environment.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            IUIService uiSvc =
                (IUIService)Component.Site.GetService(typeof(IUIService));
            return uiSvc.ShowDialog(dialog);
        }

    }
}
