/*
 * Lists the table permissions of users and groups in a grid and lets the user filter them by
 * entity type and access level, delete them, or open an editor. In OnLoad, the data provider is
 * built from a type name kept in view state, and the grid pulls its rows from it through
 * OnPermissionsGridNeedDataSource. Each TablePermission is wrapped in PermissionData and kept only
 * if its texts are in the two filter lists, which live in view state so a choice survives
 * postbacks. The filter button handlers replace one list and rebind. OnPreRender then re-checks
 * the matching combo items. The table id and query path come from EntityQueryPage, which a host
 * supplies when the grid raises TableNeeded.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Administration;
    using SelleZo.Sequence.Design.Web.UI.Security.Providers;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web.Security;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using GridButtonColumn = SelleZo.Rad.Web.UI.GridButtonColumn;

    /// <summary>
    /// Renders a TablePermissions data grid (using RadGrid control) representing the table permissions for a Table Categories, Tables, and/or Columns.
    /// Renders permissions for Users and Groups.
    /// </summary>
    public class TablePermissionGrid : SequenceUserControl
    {
        #region Controls

        /// <summary>
        /// Both controls come from markup. PermissionsGrid is used without a null check and must
        /// exist, while AddPermissionRecord is checked before use.
        /// </summary>
        protected RadGrid PermissionsGrid;
        protected LinkButton AddPermissionRecord;

        #endregion

        #region private

        /// <summary>
        /// Assigned by a host through the EntityQueryPage setter, normally inside a TableNeeded
        /// handler.
        /// </summary>
        private EntityQueryPage entityQueryPage;
        private TablePermissionDataProvider dataProvider;
        /// <summary>
        /// Held only in a field, not in view state, so it lasts for the current request only.
        /// </summary>
        private List<PermissionData> permissionList;

        private List<PermissionData> PermissionList
        {
            get { return this.permissionList; }
            set { this.permissionList = value; }
        }

        /// <summary>
        /// Defaults to both "User" and "Group", so a first load shows every row. The texts must
        /// equal what PermissionData.GetEntityType returns, because filtering uses exact string
        /// matching.
        /// </summary>
        private List<String> EntityTypeList
        {
            get {
                if (ViewState["EntityTypeList"] == null)
                {
                    List<String> list = new List<String>();
                    list.Add("User");
                    list.Add("Group");
                    ViewState["EntityTypeList"] = list;
                }
                return (List<String>)ViewState["EntityTypeList"]; 
            }
            set { ViewState["EntityTypeList"] = value; }
        }

        /// <summary>
        /// Defaults to "Read" and "Read &amp; Write", the two texts
        /// PermissionData.GetPermissionAccess produces. An empty list stored by a filter with
        /// nothing checked is kept rather than reset, so the grid then shows no rows.
        /// </summary>
        private List<String> PermissionAccessList
        {
            get
            {
                if (ViewState["PermissionAccessList"] == null)
                {
                    List<String> list = new List<String>();
                    list.Add("Read");
                    list.Add("Read & Write");
                    ViewState["PermissionAccessList"] = list;
                }
                return (List<String>)ViewState["PermissionAccessList"];
            }
            set { ViewState["PermissionAccessList"] = value; }
        }

        #endregion

        #region public

        /// <summary>
        /// Table Permission Data Provider
        /// </summary>
        internal TablePermissionDataProvider DataProvider { get { return this.dataProvider; } }

        /// <summary>
        /// Set the QueryString name for the TableId.
        /// </summary>
        public string TableIdQueryStringName
        {
            // Used only as the parameter name for the table id in the add-record URL built in
            // OnPreRender.
            get { return (string)ViewState["TableIdQueryStringName"]; }
            set { ViewState["TableIdQueryStringName"] = value; }
        }

        /// <summary>
        /// Gets table identifier.
        /// </summary>
        public Guid TableId { get { return this.EntityQueryPage.TableId; } }

        /// <summary>
        /// Gets entity query page.
        /// </summary>
        public EntityQueryPage EntityQueryPage
        {
            get
            {
                // When no page has been set, the getter raises TableNeeded so a handler can assign
                // one. If no handler does, null is returned and TableId would throw.
                if (entityQueryPage == null)
                {
                    OnTableNeede(new EventArgs());
                }

                return entityQueryPage;
            }
            set { entityQueryPage = value; }
        }
        public string PermissionDataProviderType
        {
            get
            {
                return (string)ViewState["PermissionDataProviderType"];
            }

            set
            {
                // A value is stored only if Type.GetType resolves it and the type derives from
                // TablePermissionDataProvider. Otherwise, or if resolving throws, the previous
                // value stays. Types outside the executing assembly and the core library are found
                // only by an assembly-qualified name.
                try
                {
                    Type type = Type.GetType(value);
                    if (type != null && typeof(TablePermissionDataProvider).IsAssignableFrom(type))
                    {
                        ViewState["PermissionDataProviderType"] = value;
                    }
                }
                catch { }
            }
        }

        public event EventHandler TableNeeded;

        #endregion

        /// <summary>
        /// Raises TableNeeded when a handler is attached. The EntityQueryPage getter calls this
        /// method.
        /// </summary>
        private void OnTableNeede(EventArgs args)
        {
            if (TableNeeded != null)
            {
                TableNeeded(this, args);
            }
        }

        private void OnTableNeeded(EventArgs args)
        {
            if (TableNeeded != null)
            {
                TableNeeded(this, args);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The provider is recreated on every request because only its type name is kept. Its
            // type needs a constructor taking this control as the single argument. With no type
            // set, dataProvider stays null and the grid gets no data.
            if (PermissionDataProviderType != null)
            {
                Type type = Type.GetType(PermissionDataProviderType);
                this.dataProvider = (TablePermissionDataProvider)Activator.CreateInstance(type, this);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Check the selected entity type and permission access filter items.
            this.OnFilterSelectionChanged();
                       
            // Control attributes are kept in view state, so adding onclick once on the first load
            // is enough.
            if (!this.IsPostBack)
            {
                if (this.AddPermissionRecord != null)
                {
                    // Add the javascript for adding a new table permission record.
                    AddPermissionRecord.Attributes.Add("onclick", "window.location.href = 'TablePermissionEditor.aspx?" + 
                    AntiXss.HtmlEncode(this.TableIdQueryStringName) + "=" + this.TableId.ToString() + "&queryPath=" + HttpUtility.JavaScriptStringEncode(this.EntityQueryPage.QueryPath) + "';return false;");
                }
            }
        }

        /// <summary>
        /// Handles the Permission Filter requirement.
        /// </summary>
        protected void OnFilterSelectionChanged()
        {
            RadComboBox entityTypeCombobox, permissionAccessCombobox;
            List<String> selectedEntityTypes = EntityTypeList;
            List<String> selectedPermissionAccesses = PermissionAccessList;
            // Each filtering row must contain both combo boxes under these IDs, or the casts and
            // loops fail.
            foreach (GridItem item in this.PermissionsGrid.MasterTableView.GetItems(GridItemType.FilteringItem))
            {
                GridFilteringItem filterItem = (GridFilteringItem)item;
                entityTypeCombobox = (RadComboBox) filterItem.FindControl("EntityTypeFilterComboBox");
                permissionAccessCombobox = (RadComboBox)filterItem.FindControl("PermissionAccessFilterComboBox");

                foreach (RadComboBoxItem selectedItem in entityTypeCombobox.Items)
                {
                    // Items whose text is in the stored list are only checked, never unchecked.
                    // The match is on the item's display text.
                    if (selectedEntityTypes.Contains(selectedItem.Text))
                    {
                        selectedItem.Checked = true;
                        selectedItem.DataBind();
                    }
                }

                foreach (RadComboBoxItem selectedItem in permissionAccessCombobox.Items)
                {
                    if (selectedPermissionAccesses.Contains(selectedItem.Text))
                    {
                        selectedItem.Checked = true;
                        selectedItem.DataBind();
                    }
                }
            }
        }

        /// <summary>
        /// Databind data to TablePermissionGrid
        /// </summary>
        protected void BindDataToTablePermissionGrid()
        {
            // Fetches all permissions of TableId, wraps them, keeps rows whose EntityType and
            // PermissionAccess appear in both lists, and sorts Group rows before User rows, then
            // by name. For example, a user with Write access passes only if the lists hold "User"
            // and "Read & Write".
            this.PermissionList = this.dataProvider.GetTablePermissions(this.TableId).
                                    Select(p => new PermissionData(p, this)).
                                    Where(x=>EntityTypeList.Contains(x.EntityType)).
                                    Where(y=>PermissionAccessList.Contains(y.PermissionAccess)).
                                    OrderBy(p => p.EntityType).
                                    ThenBy(p => p.Name).
                                    ToList();

            // Only sets the source. The grid binds it itself when this runs inside its
            // NeedDataSource event.
            this.PermissionsGrid.DataSource = this.PermissionList;
        }

        /// <summary>
        /// Calls the RadGrid to refresh its datasource.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        protected void OnPermissionsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // With no provider type configured, the grid receives no data source.
            if (this.dataProvider != null)
            {
                this.BindDataToTablePermissionGrid();
            }
        }

        /// <summary>
        /// Databind item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnPermissionsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                // DataItem is the PermissionData instance built in BindDataToTablePermissionGrid.
                GridDataItem dataItem = e.Item as GridDataItem;
                PermissionData dataSource = (PermissionData)dataItem.DataItem;                
                // The first control of the "EditPermissionColumn" cell must be an ImageButton, and
                // a "lblName" label must exist in the row.
                ImageButton editButton = (ImageButton)dataItem["EditPermissionColumn"].Controls[0];
                SelleZo.Sequence.Forms.Web.UI.Controls.Label permissionName = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("lblName");

                // Produces
                // "permissionId=<id>&tableId=<id>&queryPath=<path>&Name=<name>&EntityType=User"
                // for a user row, concatenating the values as given.
                editButton.CommandArgument = "permissionId=" + dataSource.PermissionId +
                                             "&tableId=" + TableId.ToString() +
                                             "&queryPath=" + this.EntityQueryPage.QueryPath +
                                             "&Name=" + dataSource.Name +
                                             "&EntityType=" + dataSource.EntityType;

                // On the client, this fires the grid's EditPermission command with that argument
                // and cancels the click when fireCommand returns false. Both values are
                // JavaScript-encoded so quotes inside them cannot end the script strings.
                editButton.OnClientClick = String.Format("if(!$find('{0}').fireCommand('EditPermission','{1}')) return false;",
                                                    HttpUtility.JavaScriptStringEncode(dataItem.OwnerTableView.ClientID),
                                                    HttpUtility.JavaScriptStringEncode(editButton.CommandArgument));
                 
                // The tooltip shows the permission's OrgPath and the label shows the name resolved
                // in PermissionData.Name.
                permissionName.ToolTip = dataSource.GroupPath;
                permissionName.Text = dataSource.Name;

                // Sets the edit cell's tooltip if any rendered column is a button column. Several
                // such columns simply set the same text again.
                foreach (GridColumn column in this.PermissionsGrid.MasterTableView.RenderColumns)
                {
                    if (column is GridButtonColumn)
                    {
                        dataItem["EditPermissionColumn"].ToolTip = "Edit permission";
                    }

                }
            }

            // Hides the page-size label and combo box, which the pager template must contain.
            if (e.Item.ItemType == GridItemType.Pager)
            {
                GridPagerItem pagerItem = (GridPagerItem)e.Item;

                Label lblPageSize = (Label)pagerItem.FindControl("ChangePageSizeLabel");
                RadComboBox pageSizeComboBox = (RadComboBox)pagerItem.FindControl("PageSizeComboBox");
                lblPageSize.Visible = false;
                pageSizeComboBox.Visible = false;
            }
        }

        /// <summary>
        /// Handles data binding of the permission access filter items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnPermissionAccessFilterComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            // Bound items keep the access text they were bound to ("Read", "Read & Write"): the
            // filter button and the restore of the checks both match on it, so it is not cleared.
        }

        /// <summary>
        /// Do filtering when permissionAccess combobox item selected
        /// </summary>
        /// <param name="sender">Filter button</param>
        /// <param name="e"> onclick event argument</param>
        protected void OnPermissionAccessFilterButtonClick(object sender, EventArgs e)
        {
            // The filter button sits two levels below its combo box, so its grandparent is the
            // combo.
            RadComboBox comboBox = (sender as RadButton).Parent.Parent as RadComboBox;
            // The texts of the checked items become the new list. Checking nothing yields an empty
            // list and no rows.
            List<String> permissionAccessList = comboBox.CheckedItems.Select(c => c.Text).ToList();
            this.PermissionAccessList = permissionAccessList;
            // Applies the same two filters as BindDataToTablePermissionGrid, with the new access
            // list, but without sorting.
            this.PermissionList = this.dataProvider.GetTablePermissions(TableId)
                                  .Select(p => new PermissionData(p, this))
                                  .Where(x => permissionAccessList.Contains(x.PermissionAccess))
                                  .Where(y => EntityTypeList.Contains(y.EntityType))
                                  .ToList();

            this.PermissionsGrid.DataSource = this.PermissionList;
            this.PermissionsGrid.Rebind();
        }

        /// <summary>
        /// Do filtering when entity type combobox item selected.
        /// </summary>
        /// <param name="sender">Filter button</param>
        /// <param name="e"> onclick event argument</param>
        protected void OnEntityTypeFilterClick(object sender, EventArgs e)
        {
            // Mirrors the access filter handler but replaces the entity type list instead.
            RadComboBox comboBox = (sender as RadButton).Parent.Parent as RadComboBox;
            List<String> entityTypeList = comboBox.CheckedItems.Select(c => c.Text).ToList();
            this.EntityTypeList = entityTypeList;
            this.PermissionList = this.dataProvider.GetTablePermissions(TableId)
                                                   .Select(p => new PermissionData(p, this))
                                                   .Where(x => entityTypeList.Contains(x.EntityType))
                                                   .Where(y => this.PermissionAccessList.Contains(y.PermissionAccess))
                                                   .ToList();

            this.PermissionsGrid.DataSource = this.PermissionList;
            this.PermissionsGrid.Rebind();
        }

        /// <summary>
        /// Deletes the selected table permission.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnPermissionsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            // Only the "Delete" command is handled. Other grid commands pass through untouched.
            if (e.CommandName == "Delete")
            {
                var dataItem = e.Item as GridDataItem;
                // PermissionId must be among the grid's data key names for this lookup to return
                // the id.
                Guid permissionId = (Guid) dataItem.GetDataKeyValue("PermissionId");

                // After deleting, the handler refetches and binds at once so the removed row is
                // gone in the same response.
                this.dataProvider.DeleteTablePermission(permissionId);
                this.BindDataToTablePermissionGrid();
                this.PermissionsGrid.DataBind();
            }
        }

        /// <summary>
        /// Runs the base binding first, then rebinds the grid so that a host calling DataBind
        /// refreshes the rows.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            this.PermissionsGrid.Rebind();
        }
    }

    /// <summary>
    /// Permission Data serialised class.
    /// </summary>
    [Serializable]
    internal class PermissionData
    {
        private TablePermission permission;
        private IServiceProviderEx provider;

        /// <summary>
        /// These caches stay null until first read. cascadeType, publicMode and permissionAccess
        /// are filled in the constructor.
        /// </summary>
        private string entityType;
        private string name;
        private string cascadeType;
        private bool publicMode;
        private string permissionAccess;

        /// <param name="permission"></param>
        /// <param name="provider"></param>
        public PermissionData(TablePermission permission, IServiceProviderEx provider)
        {
            this.permission = permission;
            this.provider = provider;
            this.cascadeType = permission.CascadeType.ToString();
            this.publicMode = permission.PublicMode;
            // Reading the property here fills the cache through GetPermissionAccess, so the access
            // text is fixed at construction.
            this.permissionAccess = this.PermissionAccess;
        }

        /// <summary>
        /// Permission
        /// </summary>
        public TablePermission Permission
        {
            get { return permission; }
        }

        /// <summary>
        /// Gets permission identifier
        /// </summary>
        public Guid PermissionId
        {
            get { return permission.Id; }
        }

        /// <summary>
        /// Gets entity type.
        /// </summary>
        public string EntityType
        {
            get
            {
                // GetEntityType never returns null, so the type is worked out once per instance.
                if (this.entityType == null)
                {
                    entityType = GetEntityType();
                }
                return entityType;
            }
        }

        /// <summary>
        /// Gets permission access.
        /// </summary>
        public string PermissionAccess
        {
            get
            {
                // Already filled by the constructor, so this branch normally does not run.
                if (this.permissionAccess == null)
                {
                    permissionAccess = GetPermissionAccess();
                }
                return permissionAccess;
            }
        }

        /// <summary>
        /// Gets the display text of the permission access.
        /// </summary>
        /// <returns></returns>
        public string GetPermissionAccess()
        {
            // Turns the enum name "Write" (a table's read and write access) into "Read & Write" so
            // it matches the filter text in PermissionAccessList. Any other value keeps its enum
            // name, e.g. "Read".
            if (this.permission.PermissionAccess.ToString().CompareTo("Write") == 0)
            {
                return "Read & Write";
            }
            return this.permission.PermissionAccess.ToString();
        }

        /// <summary>
        /// Gets entity name.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.name == null)
                {
                    
                    // UserId takes precedence over OrgId, as in GetEntityType. If neither is
                    // positive, name stays null and this lookup repeats on each read.
                    if (permission.UserId > 0)
                    {
                        this.name = permission.UserDisplayName;
                    }
                    else if (permission.OrgId > 0)
                    {
                        this.name = permission.OrgName;
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// Gets Group path
        /// </summary>
        public string GroupPath
        {
            get
            {
                // Read from the permission on every call rather than cached.
                return this.permission.OrgPath;
            }
        }

        /// <summary>
        /// Gets cascade type.
        /// </summary>
        public string CascadeType
        {
            get
            {
                return cascadeType;
            }
        }

        /// <summary>
        /// Gets public mode.
        /// </summary>
        public bool PublicMode
        {
            get
            {
                return publicMode;
            }
        }

        /// <summary>
        /// Gets entity type.
        /// </summary>
        /// <returns></returns>
        public string GetEntityType()
        {
            // Any UserId that is not positive counts as "Group", even when OrgId is also zero, so
            // such a row passes the "Group" filter with a null name.
            if (permission.UserId > 0)
            {
                return "User";
            }
            else
            {
                return "Group";
            }
        }
    }
}
