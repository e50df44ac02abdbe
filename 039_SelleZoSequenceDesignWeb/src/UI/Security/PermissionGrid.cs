/*
 * A web user control that lists the permissions attached to one workflow element in a grid, with
 * filters by entity type and by access level. On load it creates a permission data provider from a
 * type name kept in view state, passing the control itself to its constructor. The provider
 * fetches, deletes and updates permissions keyed by an element id read from the request. Each
 * permission is wrapped in a serializable row object that derives display strings for entity type,
 * access, cascade and name; rows are filtered by two lists kept in view state and then sorted.
 * Filter buttons replace those lists and rebind, pre-render re-checks the filter combo boxes to
 * match them, and item binding builds the arguments for client-side edit and propagate commands.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Security.Providers;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Security;
    using System;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using GridButtonColumn = SelleZo.Rad.Web.UI.GridButtonColumn;
    using PermissionProcessRole = SelleZo.Sequence.Security.ProcessRole;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the Process Manager's workflow permission-editor view.
    /// </summary>
    public class PermissionGrid : SequenceUserControl
    {
        /// <summary>
        /// Stays null unless OnLoad finds a provider type name in view state. Only the
        /// need-data-source handler checks for null; the other handlers that use it expect OnLoad
        /// to have created it.
        /// </summary>
        private PermissionDataProvider dataProvider;
        /// <summary>
        /// Held only for the current request, not in view state, so every bind rebuilds it from the
        /// provider.
        /// </summary>
        private List<PermissionData> permissionList;
        protected RadGrid PermissionsGrid;
        private IWorkflowDesignService DesignService
        {
            get
            {
                return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            }
        }

        private List<PermissionData> PermissionList
        {
            get
            {
                return permissionList;
            }
            set
            {
                permissionList = value;
            }
        }

        /// <summary>
        /// Defaults to all three entity types, so every row passes this filter until the user
        /// narrows it. The entries must match the strings returned by PermissionData.GetEntityType
        /// exactly, including the space in "Process Role". Keeping the list in view state carries
        /// the selection across postbacks.
        /// </summary>
        private List<string> EntityTypeList
        {
            get
            {
                if (ViewState["EntityTypeList"] == null)
                {
                    List<string> entityTypeList = new List<string>();
                    entityTypeList.Add("User");
                    entityTypeList.Add("Group");
                    entityTypeList.Add("Process Role");
                    ViewState["EntityTypeList"] = entityTypeList;
                }
                return (List<string>)ViewState["EntityTypeList"];
            }
            set
            {
                ViewState["EntityTypeList"] = value;
            }
        }

        /// <summary>
        /// The defaults are the display forms produced by PermissionData.GetPermissionAccess, not
        /// the enum names. A permission whose access name maps to none of these three strings is
        /// excluded from the grid even before any filtering.
        /// </summary>
        private List<string> PermissionAccessList
        {
            get
            {
                if (ViewState["PermissionAccessList"] == null)
                {
                    List<string> permissionAccessList = new List<string>();
                    permissionAccessList.Add("Read");
                    permissionAccessList.Add("Read & Write");
                    permissionAccessList.Add("Full Control");
                    ViewState["PermissionAccessList"] = permissionAccessList;
                }
                return (List<string>)ViewState["PermissionAccessList"];
            }
            set
            {
                ViewState["PermissionAccessList"] = value;
            }
        }
        /// <summary>
        /// Lets the hosting page supply the workflow on demand; nothing happens if no handler is
        /// attached.
        /// </summary>
        private void OnWorkflowNeeded(EventArgs args)
        {
            if (this.WorkflowNeeded != null)
            {
                this.WorkflowNeeded(this, args);
            }
        }
        private Workflow workflow;
        /// <summary>
        /// Gets or sets the workflow.
        /// </summary>
        /// <value>The workflow.</value>
        public Workflow Workflow
        {
            // If no workflow has been set, raises WorkflowNeeded so a handler can assign this
            // property. If no handler assigns it, null is returned. The value is not kept in view
            // state, so this can happen once per request.
            get
            {
                if (this.workflow == null)
                    this.OnWorkflowNeeded(new EventArgs());
                return this.workflow;
            }
            set { this.workflow = value; }
        }
        // Events

        public event EventHandler WorkflowNeeded;

        /// <summary>
        /// Gets or sets the type of the permission data provider.
        /// </summary>
        /// <value>The type of the permission data provider.</value>
        public string PermissionDataProviderType
        {
            get
            {
                return (string)this.ViewState["PermissionDataProviderType"];
            }
            // Stores the name only if Type.GetType resolves it and the type derives from
            // PermissionDataProvider. Otherwise, or if resolution throws, the previous value is
            // kept without any signal. Types outside the calling assembly and the core library
            // need an assembly-qualified name for Type.GetType to find them.
            set
            {
                try
                {
                    Type permissionDataProviderType = Type.GetType(value);
                    if (permissionDataProviderType != null)
                    {
                        if (typeof(PermissionDataProvider).IsAssignableFrom(permissionDataProviderType))
                        {
                            this.ViewState["PermissionDataProviderType"] = value;
                        }
                    }
                }
                catch { }
            }
        }
        internal PermissionDataProvider DataProvider
        {
            get
            {
                return this.dataProvider;
            }
        }
        /// <summary>
        /// Gets the name of the workflow element id query string.
        /// </summary>
        /// <value>The name of the workflow element id query string.</value>
        public string WorkflowElementIdQueryStringName
        {
            get
            {
                return (string)this.ViewState["WorkflowElementIdQueryStringName"];
            }
            set
            {
                this.ViewState["WorkflowElementIdQueryStringName"] = value;
            }
        }

        /// <summary>
        /// Gets the workflow element id.
        /// </summary>
        /// <value>The workflow element id.</value>
        public Guid WorkflowElementId
        {
            get
            {
                // HttpRequest's indexer searches the query string, form, cookies and server
                // variables for the configured key. A missing or empty value gives Guid.Empty, and
                // a value that is not a GUID makes the Guid constructor throw.
                if (!string.IsNullOrEmpty(this.Page.Request[this.WorkflowElementIdQueryStringName]))
                {
                    return new Guid(this.Page.Request[this.WorkflowElementIdQueryStringName]);
                }
                return Guid.Empty;
            }
        }

        public bool ShowPropagatePermissionColumn
        {
            get
            {
                // Must be assigned before it is read, because the getter unboxes the view state
                // entry directly.
                return (bool)this.ViewState["ShowPropagatePermissionColumn"];
            }
            set
            {
                try
                {
                    this.ViewState["ShowPropagatePermissionColumn"] = value;
                }
                catch { }
            }
        }

        public SelleZo.Sequence.Forms.Web.UI.Controls.DataSource GridDataSource
        {
            get
            {
                // The cast succeeds only while the grid's data source is this DataSource type; the
                // binding methods below set it to a list of permission rows.
                return (SelleZo.Sequence.Forms.Web.UI.Controls.DataSource)this.PermissionsGrid.DataSource;
            }
            set
            {
                this.PermissionsGrid.DataSource = value;
            }
        }

        private string GetPermissionDisplayName(Permission permission)
        {
            return permission.ToString();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on every request, so each request gets a new provider instance.
            if (this.PermissionDataProviderType != null)
            {
                Type permissionDataProviderType = Type.GetType(this.PermissionDataProviderType);
                // Activator picks the constructor whose parameters match a single PermissionGrid
                // argument, so the provider type needs such a public constructor.
                this.dataProvider = (PermissionDataProvider)Activator.CreateInstance(permissionDataProviderType, new object[] { this });
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Pre-render comes after postback event handlers, so the filter checkboxes reflect any
            // list a filter click changed during this request.
            this.OnFilterSelectionChanged();
            if (!this.IsPostBack)
            {
                // Column visibility is set only on the initial request; postbacks do not reapply
                // it.
                if (this.ShowPropagatePermissionColumn)
                {
                    this.PermissionsGrid.MasterTableView.GetColumn("PropagatePermissionColumn").Visible = true;
                }
                else
                {
                    this.PermissionsGrid.MasterTableView.GetColumn("PropagatePermissionColumn").Visible = false;
                }
            }
        }

        #region Serializable subclass

        /// <summary>
        /// Permission data.
        /// </summary>
        [Serializable]
        private class PermissionData
        {
            private IServiceProviderEx provider;
            private bool publicMode;
            private Guid workflowElementId;
            private Workflow workflow;
            private Permission permission;
            private string entityType;
            private string permissionAccess;
            private string cascadeType;
            private string name;

            #region Properties
            public Workflow Workflow
            {
                get
                {
                    return this.workflow;
                }
            }

            /// <summary>
            /// PermissionData is the row object that is bound to the grid; its public properties
            /// are what columns and data keys refer to.
            /// </summary>
            public Permission Permission
            {
                get
                {
                    return this.permission;
                }
            }

            public Guid PermissionId
            {
                get
                {
                    return this.permission.Id;
                }
            }

            public string EntityType
            {
                get
                {
                    // Computed on first read and cached. Because the value is never null, it is
                    // computed at most once.
                    if (this.entityType == null)
                    {
                        this.entityType = this.GetEntityType();
                    }
                    return this.entityType;
                }
            }

            public string PermissionAccess
            {
                get
                {
                    if (this.permissionAccess == null)
                    {
                        this.permissionAccess = this.GetPermissionAccess();
                    }
                    return this.permissionAccess;
                }
            }

            /// <summary>
            /// Unlike the other derived properties, this recomputes the string on every read.
            /// </summary>
            public string CascadeType
            {
                get
                {
                    return this.GetCascadeType();
                }
            }

            public string Name
            {
                get
                {
                    // Priority is user, then group, then process role. A permission with a
                    // positive UserId shows the user's name even if OrgId is also set. A null
                    // result is not cached, so the lookup is repeated on the next read.
                    if (this.name == null)
                    {
                        if (this.permission.UserId > 0)
                        {
                            this.name = this.permission.UserDisplayName;
                        }
                        else if (this.permission.OrgId > 0)
                        {
                            this.name = this.permission.OrgName;
                        }
                        else if (this.permission.RoleActivityId != null)
                        {
                            if (this.Permission.RoleActivityId != Guid.Empty)
                            {
                                // Uses the workflow passed to the constructor to turn the role's
                                // activity id into an activity name.
                                var activity = this.workflow.GetActivity(this.permission.RoleActivityId);
                                if (activity != null && activity.Name.Length > 0)
                                {
                                    // Only the Creator and Recipient roles yield a name; for
                                    // example, an activity named "Approve" with Creator gives
                                    // "Approve-Creator". Any other role leaves Name null.
                                    switch (this.permission.ProcessRole)
                                    {
                                        case PermissionProcessRole.Creator:
                                            this.name = activity.Name + "-Creator";
                                            break;
                                        case PermissionProcessRole.Recipient:
                                            this.name = activity.Name + "-Recipients";
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    return this.name;
                }
            }

            public string GroupPath
            {
                get
                {
                    return this.permission.OrgPath;
                }
            }

            #endregion
            /// <summary>
            /// The permission is assigned first because the two eager reads below derive their
            /// strings from it. EntityType and Name stay lazy.
            /// </summary>
            public PermissionData(Permission permission, Workflow workflow, IServiceProviderEx provider)
            {
                this.permission = permission;
                this.workflowElementId = permission.WorkflowElementId;
                this.provider = provider;
                this.cascadeType = this.CascadeType;
                this.publicMode = permission.PublicMode;
                this.permissionAccess = this.PermissionAccess;
                this.workflow = workflow;
            }


            public bool PublicMode
            {
                get
                {
                    return this.publicMode;
                }
            }

            public Guid WorkflowElementId
            {
                get
                {
                    return this.workflowElementId;
                }
            }

            private string GetPermissionAccess()
            {
                // Maps enum names to the display strings used by the access filter; for example,
                // ReadAndWrite becomes "Read & Write". Any other value passes through as its enum
                // name, so "Read" matches the filter list unchanged.
                if (this.permission.PermissionAccess.ToString().CompareTo("ReadAndWrite") == 0)
                {
                    return "Read & Write";
                }
                else if (this.permission.PermissionAccess.ToString().CompareTo("FullControl") == 0)
                {
                    return "Full Control";
                }
                else
                {
                    return this.permission.PermissionAccess.ToString();
                }
            }

            private string GetCascadeType()
            {
                string cascadeType = this.permission.CascadeType.ToString();
                // Inserts spaces into the known cascade names, for example "UpperGroups" becomes
                // "Upper Groups". Unrecognised names fall to the default branch.
                switch (cascadeType)
                {
                    case "NoCascade":
                        return "No Cascade";
                    case "UpperGroups":
                        return "Upper Groups";
                    case "LowerGroups":
                        return "Lower Groups";
                    case "UpperAndLowerGroups":
                        return "Upper And Lower Groups";
                    default:
                        return "NoCascade";
                }
            }

            private string GetEntityType()
            {
                // Uses the same order of id checks as Name, so a row's entity type and its
                // displayed name always come from the same branch.
                if (this.permission.UserId > 0)
                {
                    return "User";
                }
                else if (this.permission.OrgId > 0)
                {
                    return "Group";
                }
                else
                {
                    return "Process Role";
                }
            }
        }
        #endregion

        #region Event Handlers

        protected void OnPermissionsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            // Reads the PermissionId data key, so the grid's data key names must include that
            // PermissionData property. After the delete, the list is rebuilt and bound so the
            // removed row disappears in this response.
            if (e.CommandName == "Delete")
            {
                Guid permissionId = (Guid)((e.Item as GridDataItem).GetDataKeyValue("PermissionId"));
                this.dataProvider.DeleteWorkflowElementPermission(permissionId);
                this.BindDataToWorkflowPermissionGrid();
                this.PermissionsGrid.DataBind();
            }
        }

        protected void OnPermissionsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // When no provider was created, the grid is left without a data source.
            if (dataProvider != null)
            {
                this.BindDataToWorkflowPermissionGrid();
            }
        }

        protected void BindDataToWorkflowPermissionGrid()
        {
            // Each permission is wrapped, filtered by both view state lists, and ordered by entity
            // type text, then name. For example, rows for user "Ann", group "Sales" and user "Bob"
            // come out as Sales, Ann, Bob, because "Group" sorts before "User".
            PermissionList = dataProvider.GetWorkflowElementPermissions(this.WorkflowElementId).Select(p => new PermissionData(p, this.Workflow, this))
           .Where(p => this.EntityTypeList.Contains(p.EntityType) && this.PermissionAccessList.Contains(p.PermissionAccess))
           .OrderBy(p => p.EntityType)
           .ThenBy(p => p.Name).ToList();
            this.PermissionsGrid.DataSource = PermissionList;
        }

        #endregion


        protected void OnPermissionsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                var data = (PermissionData)item.DataItem;

                var button = ((ImageButton)item["EditPermissionColumn"].Controls[0]);
                var label = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("lblName");

                // Builds a query-string-like argument such as
                // "permissionId=…&workflowId=…&Name=…&EntityType=ProcessRole". The name is
                // URL-encoded so characters like & or = inside it do not split fields, and spaces
                // are removed from the entity type.
                button.CommandArgument = "permissionId=" + data.PermissionId + "&workflowId=" + data.Workflow.Id.ToString() + "&Name=" + AntiXss.UrlEncode(data.Name) + "&EntityType=" + data.EntityType.Replace(" ", "");
                // An element id that differs from the workflow id marks an activity-level
                // permission, so the activity id is added for the edit command.
                if (data.Workflow.Id != data.WorkflowElementId)
                {
                    button.CommandArgument += "&activityId=" + data.WorkflowElementId;
                }
                // The click calls the client-side grid table's fireCommand with the argument built
                // above, and returns false to stop the button's own postback when fireCommand
                // returns false.
                button.OnClientClick = string.Format("if(!$find('{0}').fireCommand('EditPermission','{1}')) return false;", item.OwnerTableView.ClientID, button.CommandArgument);
                label.ToolTip = data.GroupPath;
                label.Text = data.Name;

                // The propagate button's argument and script are set once for each button column,
                // not only for the propagate column; repeated passes assign the same values. Each
                // row must contain a PropagatePermissionColumn cell, even when that column is
                // hidden.
                foreach (GridColumn column in PermissionsGrid.MasterTableView.RenderColumns)
                {
                    if (column is GridButtonColumn)
                    {
                        if (column.UniqueName == "EditPermissionColumn")
                        {
                            item["EditPermissionColumn"].ToolTip = "Edit permission";
                        }
                        else if(column.UniqueName == "PropagatePermissionColumn")
                        {
                            item["PropagatePermissionColumn"].ToolTip = "Propagate to all activities";
                        }
                        ImageButton propagateButton = ((ImageButton)item["PropagatePermissionColumn"].Controls[0]);
                        propagateButton.CommandArgument = data.PermissionId.ToString();
                        propagateButton.OnClientClick = string.Format("if(!$find('{0}').fireCommand('PropagatePermission','{1}')) return false;", item.OwnerTableView.ClientID, propagateButton.CommandArgument);

                    }
                }
            }

            // Hides the page-size label and combo box in the pager, so users cannot change the
            // page size.
            if (e.Item.ItemType == GridItemType.Pager)
            {
                var pager = (GridPagerItem)e.Item;
                var label = (System.Web.UI.WebControls.Label)pager.FindControl("ChangePageSizeLabel");
                var pageSizeComboBox = (RadComboBox)pager.FindControl("PageSizeComboBox");

                label.Visible = false;
                pageSizeComboBox.Visible = false;
            }
        }

        protected void OnPermissionAccessFilterButtonClick(object sender, EventArgs e)
        {
            var button = sender as RadButton;
            // The button sits two levels inside the combo box's template, so Parent.Parent reaches
            // the combo box.
            var comboBox = button.Parent.Parent as RadComboBox;
            // If nothing is checked, the list is empty, every row is filtered out, and the empty
            // selection persists in view state.
            var permissionAccessList = comboBox.CheckedItems.Select(c => c.Text).ToList();
            this.PermissionAccessList = permissionAccessList;
            // Applies the same two filters as BindDataToWorkflowPermissionGrid but does not sort
            // the result.
            this.PermissionList = dataProvider.GetWorkflowElementPermissions(this.WorkflowElementId).Select(p => new PermissionData(p, this.Workflow, this)).Where(x => permissionAccessList.Contains(x.PermissionAccess)).Where(y => this.EntityTypeList.Contains(y.EntityType)).ToList();
            this.PermissionsGrid.DataSource = PermissionList;
            this.PermissionsGrid.Rebind();
            // Re-checks the combo box items after the rebind, so the filter row matches the new
            // list.
            OnFilterSelectionChanged();
        }

        protected void OnEntityTypeFilterClick(object sender, EventArgs e)
        {
            var button = sender as RadButton;
            var comboBox = button.Parent.Parent as RadComboBox;
            var entityTypeList = comboBox.CheckedItems.Select(c => c.Text).ToList();
            // Shows the selection as comma-joined text, for example "User,Group".
            comboBox.Text = string.Join(",", entityTypeList.ToArray());
            this.EntityTypeList = entityTypeList;
            this.PermissionList = dataProvider.GetWorkflowElementPermissions(this.WorkflowElementId).Select(p => new PermissionData(p, this.Workflow, this)).Where(x => entityTypeList.Contains(x.EntityType)).Where(y => this.PermissionAccessList.Contains(y.PermissionAccess)).ToList();
            this.PermissionsGrid.DataSource = PermissionList;
            this.PermissionsGrid.MasterTableView.Rebind();
            OnFilterSelectionChanged();
        }

        /// <summary>
        /// Only checks items whose text is in the current lists; items that are not in the lists
        /// keep their existing checked state.
        /// </summary>
        protected void OnFilterSelectionChanged()
        {
            var entityTypeList = this.EntityTypeList;
            var permissionAccessList = this.PermissionAccessList;
            // The filter row must contain both named combo boxes, because the cast results are
            // used without null checks.
            foreach (GridFilteringItem filterItem in this.PermissionsGrid.MasterTableView.GetItems(GridItemType.FilteringItem))
            {
                var entityTypeList_Item = (RadComboBox)filterItem.FindControl("EntityTypeFilterComboBox");
                var permissionAccessList_Item = (RadComboBox)filterItem.FindControl("PermissionAccessFilterComboBox");
                
                foreach (RadComboBoxItem c in entityTypeList_Item.Items)
                {
                    if (entityTypeList.Contains(c.Text))
                    {
                        c.Checked = true;
                        c.DataBind();
                    }
                }

                foreach (RadComboBoxItem c in permissionAccessList_Item.Items)
                {
                    if (permissionAccessList.Contains(c.Text))
                    {
                        c.Checked = true;
                        c.DataBind();
                    }
                }
            }
        }


        /// <summary>
        /// The argument is the permission id string set in OnPermissionsGridItemDataBound. Setting
        /// EntireWorkflow and saving through the provider applies the permission to the whole
        /// workflow.
        /// </summary>
        protected void OnPermissionsGridItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == "PropagatePermission")
            {
                var permissionId = new Guid((string)e.CommandArgument);
                this.dataProvider.GetWorklfowElementPermission(permissionId);
                Permission permission = this.dataProvider.GetWorklfowElementPermission(permissionId);
                permission.EntireWorkflow = true;
                // If the update, rebind or message throws, the handler ends without the
                // confirmation message and, when the update itself failed, without rebinding.
                try
                {
                    this.dataProvider.UpdateWorkflowElementPermission(permission);
                    this.BindDataToWorkflowPermissionGrid();
                    this.PermissionsGrid.DataBind();
                    this.GetService<IUIService>().ShowMessage("The permission was propagated to all activities.");
                }
                catch(Exception) { }
            }
        }

        /// <summary>
        /// Removes only the permissions stored on this element, then rebinds so the grid shows the
        /// result.
        /// </summary>
        internal void ClearOnlyWorkflowElementPermissions()
        {
            this.dataProvider.DeleteWorkflowElementPermissions(this.WorkflowElementId);
            this.BindDataToWorkflowPermissionGrid();
            this.PermissionsGrid.DataBind();
        }

        /// <summary>
        /// Lets the provider delete this element's permissions together with those of the given
        /// activities, then rebinds the grid.
        /// </summary>
        internal void ClearWorkflowAndActivityPermissions(ActivityCollection activityCollection)
        {
            this.dataProvider.DeleteWorkflowElementPermissionsWithSubElements(activityCollection, this.WorkflowElementId);
            this.BindDataToWorkflowPermissionGrid();
            this.PermissionsGrid.DataBind();
        }
    }
}
