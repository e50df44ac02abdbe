/*
 * Shows the roles bound to one secured resource in a grid and leaves data and actions to the host
 * through events. On PreRender it loads the resource's security for ModuleId and ResourceId and
 * orders its roles. PopulateRolesList handlers may then adjust the list, and the same list goes to
 * NeedDataSource handlers before the grid binds. As each row binds, its status columns are filled
 * and its edit button is either disabled or handed to RoleAssignmentsOptionsItemDataBinding
 * handlers. Toggling a row's Everyone box raises EveryoneCheckedChanged with that role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public partial class SecurityRolesList : SequenceUserControl
    {
        #region Event Declarations

        /// <summary>
        /// Keys into the control's Events list. The handlers stored under them are raised by the
        /// invocator methods below.
        /// </summary>
        private static readonly object NeedDataSourceEvent = new object();
        private static readonly object EveryoneCheckedChangedEvent = new object();
        private static readonly object RoleAssignmentsOptionsItemDataBindingEvent = new object();

        #endregion Event Declarations

        #region Events

        /// <summary>
        /// A field-backed event, raised directly in OnPreRender before NeedDataSource.
        /// </summary>
        public event EventHandler<RolesPopulatingEventArgs> PopulateRolesList;

        public event RolesNeedDataSourceEventHandler NeedDataSource
        {
            add { this.Events.AddHandler(SecurityRolesList.NeedDataSourceEvent, value); }
            remove { this.Events.RemoveHandler(SecurityRolesList.NeedDataSourceEvent, value); }
        }

        public event EveryoneCheckedChangedEventHandler EveryoneCheckedChanged
        {
            add { this.Events.AddHandler(SecurityRolesList.EveryoneCheckedChangedEvent, value); }
            remove { this.Events.RemoveHandler(SecurityRolesList.EveryoneCheckedChangedEvent, value); }
        }

        public event RoleAssignmentsOptionsItemDataBindingEventHandler RoleAssignmentsOptionsItemDataBinding
        {
            add { this.Events.AddHandler(SecurityRolesList.RoleAssignmentsOptionsItemDataBindingEvent, value); }
            remove { this.Events.RemoveHandler(SecurityRolesList.RoleAssignmentsOptionsItemDataBindingEvent, value); }
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// ModuleId, ResourceId and ComponentName live in view state, so they survive postbacks
        /// once the host sets them.
        /// </summary>
        public Guid ModuleId
        {
            get
            {
                return ViewState.Get<Guid>("ModuleId");
            }
            set
            {
                ViewState.Set<Guid>("ModuleId", value);
            }
        }

        public Guid ResourceId
        {
            get
            {
                return ViewState.Get<Guid>("ResourceId");
            }
            set
            {
                ViewState.Set<Guid>("ResourceId", value);
            }
        }

        public string ComponentName
        {
            get
            {
                return ViewState.Get<String>("ComponentName");
            }
            set
            {
                ViewState.Set<String>("ComponentName", value);
            }
        }

        /// <summary>
        /// Request-scoped cache behind Resource. It is not saved in view state, so each request
        /// loads it anew.
        /// </summary>
        ResourceSecurity resource = null;

        /// <summary>
        /// Loaded on first read from the access-control service for the current ModuleId and
        /// ResourceId. The setter lets a caller replace the cached value.
        /// </summary>
        private ResourceSecurity Resource
        {
            get
            {
                if (resource == null)
                {
                    resource = SequencePage.Engine.GetService<IAccessControlService>().GetResourceSecurity(ModuleId, ResourceId);
                }

                return resource;
            }
            set
            {
                resource = value;
            }
        }

        #endregion Properties 

        #region Event Invocators

        /// <summary>
        /// Passes the grid itself as sender so handlers can assign its data source.
        /// </summary>
        private void OnNeedDataSource(RolesNeedDataSourceEventArgs args)
        {
            RolesNeedDataSourceEventHandler handler = (RolesNeedDataSourceEventHandler)this.Events[SecurityRolesList.NeedDataSourceEvent];
            if (handler != null)
                handler(PermissionsGrid, args);
        }

        private void OnEveryoneCheckedChanged(Object sender, EveryoneCheckedChangedEventArgs args)
        {
            var handler = (EveryoneCheckedChangedEventHandler)this.Events[EveryoneCheckedChangedEvent];
            if (handler != null)
                handler(sender, args);
        }

        private void OnRoleAssignmentsOptionsItemDataBinding(Object sender, RoleAssignmentsOptionsItemDataBindingEventArgs args)
        {
            var handler = (RoleAssignmentsOptionsItemDataBindingEventHandler)this.Events[RoleAssignmentsOptionsItemDataBindingEvent];
            if (handler != null)
                handler(sender, args);
        }

        #endregion Event Invocators

        #region Event Handlers

        /// <summary>
        /// Only data rows backed by IAccessControlRoleData are filled. All other rows pass through
        /// unchanged.
        /// </summary>
        protected void OnPermissionsGridItemDataBound(System.Object sender, GridItemEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;
            if (dataItem != null)
            {
                IAccessControlRoleData data = dataItem.DataItem as IAccessControlRoleData;
                if (data != null)
                {

                    dataItem["Populated"].Text = data.Populated ? "Yes" : "No";

                    if (!data.Populated)
                        dataItem["Populated"].CssClass = "noPopulated";

                    dataItem["AssignEveryone"].FindControl<CheckBox>("EveryOneChk").Checked = data.Everyone;

                    Label Allowed = dataItem["Allowed"].FindControl<Label>("Allowed");
                    Allowed.Text = Allowed.ToolTip = data.Allowed;

                    Label Denied = dataItem["Denied"].FindControl<Label>("Denied");
                    Denied.Text = Denied.ToolTip = data.Denied;

                    // The classes are appended to any classes the markup already set.
                    Allowed.CssClass = Allowed.CssClass + " allowed";
                    Denied.CssClass = Denied.CssClass + " denied";

                    // The first child of the edit column is taken as the row's image button.
                    Object editButton = dataItem["Edit"].Controls[0];

                    var iconButton = editButton as ImageButton;

                    // A role assigned to everyone gets a disabled button with a disabled image.
                    // Otherwise handlers get the role's Id and the button to configure.
                    if (data.Everyone == true)
                    {
                        iconButton.Enabled = false;
                        iconButton.ImageUrl = "~/Web/UI/Resources/Images/Security/Assign-disabled.png";
                    }
                    else
                    {
                        OnRoleAssignmentsOptionsItemDataBinding(iconButton, new RoleAssignmentsOptionsItemDataBindingEventArgs(data.Id, iconButton));
                    }
                }
            }
        }

        /// <summary>
        /// The checkbox's naming container is its grid row. That row's "Id" data key selects the
        /// role binding on the resource, and handlers get that role with the box's new state.
        /// </summary>
        protected void EveryOneChk_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            GridEditableItem item = (GridEditableItem)checkBox.NamingContainer;
            int roleId = (int)item.GetDataKeyValue("Id");

            Role selectedRole = Resource.RoleBindings[roleId].Role;

            OnEveryoneCheckedChanged(sender, new EveryoneCheckedChangedEventArgs(selectedRole, checkBox.Checked));

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // System roles come first, because false sorts before true on !IsSystem, then names
            // ascending. For example, non-system B with system C and A gives A, C, B.
            List<Role> rolesList = Resource.Roles.OrderBy(s => !s.IsSystem).ThenBy(r=> r.Name).ToList();

            // Both events receive the same list instance. Whatever a populating handler adds,
            // removes or reorders is what NeedDataSource handlers and the grid see.
            if (PopulateRolesList != null)
            {
                PopulateRolesList(this, new RolesPopulatingEventArgs(rolesList));
            }

            this.OnNeedDataSource(new RolesNeedDataSourceEventArgs(rolesList));
            PermissionsGrid.DataBind();
        }

        #endregion Event Handlers
    }
    #region Event Args
    /// <summary>
    /// Holds the caller's list by reference, not a copy, so handlers edit it in place.
    /// </summary>
    public sealed class RolesPopulatingEventArgs : EventArgs
    {
        private readonly List<Role> roles;

        public RolesPopulatingEventArgs(List<Role> roles)
        {
            this.roles = roles;
        }

        public List<Role> Roles
        {
            get { return roles; }
        }
    }

    public class RolesNeedDataSourceEventArgs
    {
        private readonly List<Role> roles;

        public RolesNeedDataSourceEventArgs(List<Role> roles)
        {
            this.roles = roles;
        }

        public List<Role> Roles
        {
            get
            {
                return roles;
            }
        }
    }

    public class EveryoneCheckedChangedEventArgs : EventArgs
    {
        private Boolean everyone;
        private Role role;

        public EveryoneCheckedChangedEventArgs(Role role, Boolean everyone)
        {
            this.role = role;
            this.everyone = everyone;
        }

        public Role Role
        {
            get
            {
                return role;
            }
        }

        public Boolean Everyone
        {
            get
            {
                return everyone;
            }
        }
    }

    /// <summary>
    /// Gives a handler the row's role Id together with its edit button so it can configure that
    /// button.
    /// </summary>
    public class RoleAssignmentsOptionsItemDataBindingEventArgs
    {
        private ImageButton button;
        private Int32 internalRoleId;

        public RoleAssignmentsOptionsItemDataBindingEventArgs(Int32 internalRoleId, ImageButton button)
        {
            this.internalRoleId = internalRoleId;
            this.button = button;
        }

        public Int32 InternalRoleId
        {
            get
            {
                return internalRoleId;
            }
        }

        public ImageButton Button
        {
            get
            {
                return button;
            }
        }
    }
    #endregion Event Args
}
