/*
 * Shows a resource's security roles in a wizard dialog, lets the user toggle each role's Everyone
 * binding, and opens a role assignments dialog per role. The module id, component name and
 * component id are handed to the roles list when child controls are created. The list then raises
 * events that this class answers. Role bindings come from a resource security object fetched
 * lazily from the access control service and discarded after each committed change, so the next
 * read fetches it afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteSecurityRoles : ComponentWizard<DataStream>
    {
        /// <summary>
        /// Placeholders: {0} module id, {1} component id, {2} the role's internal id; they are
        /// filled in when each role's assignments button is bound.
        /// </summary>
        private const string roleAssignmentsUrl = "~/Web/UI/Security/RoleAssignments.aspx?ModuleId={0}&resourceId={1}&roleId={2}";
        /// <summary>
        /// Lazy cache behind Resource; setting it to null forces a new fetch on the next read.
        /// </summary>
        private ResourceSecurity resource;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage PermissionsGridPage;

        protected virtual Guid ModuleId
        {
            get
            {
                Guid guid;
                // Read from the ModuleId query value on every access.
                GuidUtil.TryParse(Request.QueryString["ModuleId"], out guid);

                return guid;
            }
        }

        protected virtual string ComponentName
        {
            get
            {
                return Request.QueryString["ComponentName"];
            }
        }

        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.WizardWindow; }
        }

        private ResourceSecurity Resource
        {
            get
            {
                if (resource == null)
                {
                    resource = Engine.GetService<IAccessControlService>().GetResourceSecurity(ModuleId, Component.Id);
                }

                return resource;
            }
            set
            {
                resource = value;
            }
        }

        private SecurityRolesList RoleList
        {
            get
            {
                // Looked up by ID on the wizard's first page each time it is read.
                return WizardForm.WizardPages[0].FindControl<SecurityRolesList>("SecurityRolesList");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            RoleList.ModuleId = ModuleId;
            RoleList.ComponentName = ComponentName;
            RoleList.ResourceId = Component.Id;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);
        }

        /// <summary>
        /// Builds one row per role supplied in args. Allowed and denied actions come from the
        /// role's rule set for ComponentName. Populated is true when the role has any binding on
        /// this resource, and Everyone is true when one of those bindings is an Everyone principal.
        /// If the sender is not a BaseDataBoundControl, nothing is bound.
        /// </summary>
        protected void OnSecurityRolesListNeedDataSource(object sender, RolesNeedDataSourceEventArgs args)
        {
            List<RoleData> roleDataItems = new List<RoleData>();

            BaseDataBoundControl boundControl = sender as BaseDataBoundControl;
            if (boundControl != null)
            {
                foreach (Role role in args.Roles)
                {
                    RoleData roleData = new RoleData();

                    // The row carries the internal id, while bindings below are looked up by
                    // role.Id.
                    roleData.Id = role.InternalId;
                    roleData.Name = role.Name;
                    roleData.Allowed = role.RuleSet[ComponentName].AllowedActions.ToString();
                    roleData.Denied = role.RuleSet[ComponentName].DeniedActions.ToString();
                    roleData.Populated = Resource.RoleBindings[role.Id].Count() > 0;
                    roleData.Everyone = Resource.RoleBindings[role.Id].Any(b => b is EveryonePrincipalReference);

                    roleDataItems.Add(roleData);
                }

                boundControl.DataSource = roleDataItems;
            }
        }

        /// <summary>
        /// Adds the Everyone binding only when it is absent and deletes it only when present, so a
        /// repeated event with the same state leaves the bindings as they were.
        /// </summary>
        protected void OnSecurityRolesListEveryoneCheckedChanged(object sender, EveryoneCheckedChangedEventArgs args)
        {
            Guid roleId = args.Role.Id;

            PrincipalReference principal = Resource.RoleBindings[roleId].FirstOrDefault(r => r is EveryonePrincipalReference);

            if (args.Everyone)
            {
                if (principal == null)
                {
                    Resource.RoleBindings[roleId].Add(new EveryonePrincipalReference());
                }
            }
            else
            {
                if (principal != null)
                {
                    Resource.RoleBindings[roleId].Delete(principal);
                }
            }

            // Commit changes and re-read resource
            Resource.AcceptChanges();
            // Dropping the cache makes the next Resource read fetch the committed state from the
            // service.
            Resource = null;
        }

        protected void OnSecurityRolesListRoleAssignmentsOptionsItemDataBinding(object sender, RoleAssignmentsOptionsItemDataBindingEventArgs args)
        {
            string url = string.Format(roleAssignmentsUrl, ModuleId, Component.Id, args.InternalRoleId);

            RoleAssignmentsOptions options = new RoleAssignmentsOptions(this, url);
            options.CancelPostBack = false;
            // Binds the button's client click to a modal dialog call for the formatted assignments
            // URL.
            args.Button.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        /// <summary>
        /// Row shape handed to the roles list; Allowed and Denied hold the action values as text.
        /// </summary>
        private class RoleData : IAccessControlRoleData
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Allowed { get; set; }
            public string Denied { get; set; }
            public bool Populated { get; set; }
            public bool Everyone { get; set; }
        }
    }
}
