/*
 * User control that lists the security roles of one module for a workflow space, inside a wizard
 * whose first page holds the role list and its labels. The host sets the module id, workspace id,
 * component name, assignments URL template and texts, and CreateChildControls passes them to the
 * list and labels on the first request. For each role the list gets a row with its allowed and
 * denied actions for the component, whether anything is bound to it, and whether Everyone is
 * bound. Ticking or clearing Everyone saves at once, and each row's assignments button opens a
 * modal dialog at the URL built from the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Security.AccessControl;


namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class SecurityRoles : SequenceUserControl
    {
        #region Extensions

        /// <summary>
        /// Row shape bound to the roles list; Allowed and Denied carry the action sets as text.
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

        #endregion

        private const int RolesListWizardPageIndex = 0;

        /// <summary>
        /// Loaded lazily by Resource and cleared after a save, so that the next read loads it again
        /// from the service.
        /// </summary>
        private ResourceSecurity resource;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage PermissionsGridPage;

        private WizardPage CurrentWizardPage
        {
            // Always wizard page 0, whatever page is currently shown.
            get { return WizardForm.WizardPages[RolesListWizardPageIndex]; }
        }

        private SecurityRolesList RoleList
        {
            get { return CurrentWizardPage.FindControl<SecurityRolesList>("SecurityRolesList"); }
        }

        private ResourceSecurity Resource
        {
            get
            {
                if (resource == null)
                {
                    // Uses ModuleId and WorkflowSpaceId as they are at the first read, so they
                    // must be set before anything reads Resource.
                    resource = SequencePage.GetService<IAccessControlService>().GetResourceSecurity(ModuleId, WorkflowSpaceId);
                }

                return resource;
            }
            set
            {
                resource = value;
            }
        }

        internal string WizardTitle { get; set; }

        internal string ContentTitle { get; set; }

        internal string ContentHint { get; set; }

        internal string ContentNote { get; set; }

        internal Guid ModuleId { get; set; }

        internal string ModuleAssignmentsUrl { get; set; }

        internal Guid WorkflowSpaceId { get; set; }

        internal string ComponentName { get; set; }

        protected void OnSecurityRolesListNeedDataSource(object sender, RolesNeedDataSourceEventArgs args)
        {
            var data = new List<RoleData>();

            BaseDataBoundControl dataBoundControl = sender as BaseDataBoundControl;

            // If the sender is not a BaseDataBoundControl, no rows are built and no data source is
            // set.
            if (dataBoundControl != null)
            {
                foreach (var role in args.Roles)
                {
                    var roleData = new RoleData();

                    roleData.Id = role.InternalId;
                    roleData.Name = role.Name;
                    // Actions come from the role's rule set entry for ComponentName, so the
                    // component name must be set before binding.
                    roleData.Allowed = role.RuleSet[ComponentName].AllowedActions.ToString();
                    roleData.Denied = role.RuleSet[ComponentName].DeniedActions.ToString();
                    // For example, a role whose only binding is Everyone gives Populated true and
                    // Everyone true; a role with no bindings gives false for both.
                    roleData.Populated = Resource.RoleBindings[role.InternalId].Count() > 0;
                    roleData.Everyone = Resource.RoleBindings[role.InternalId].Any(b => b is EveryonePrincipalReference);

                    data.Add(roleData);
                }

                dataBoundControl.DataSource = data;
            }
        }

        protected void OnSecurityRolesListEveryoneCheckedChanged(object sender, EveryoneCheckedChangedEventArgs args)
        {
            var internalRoleId = args.Role.InternalId;

            var everyone = Resource.RoleBindings[internalRoleId].FirstOrDefault(b => b is EveryonePrincipalReference);

            // Adds or removes at most one Everyone reference, so ticking twice adds no duplicate
            // and clearing when none exists does nothing.
            if (args.Everyone)
            {
                if (everyone == null)
                {
                    Resource.RoleBindings[internalRoleId].Add(new EveryonePrincipalReference());
                }
            }
            else
            {
                if (everyone != null)
                {
                    Resource.RoleBindings[internalRoleId].Delete(everyone);
                }
            }

            // Saved immediately, without waiting for any wizard OK step.
            Resource.AcceptChanges();

            // Dropping the cached resource makes the next read, such as a rebind of the list, load
            // the saved state again.
            Resource = null;
        }

        protected void OnSecurityRolesListRoleAssignmentsOptionsItemDataBinding(object sender, RoleAssignmentsOptionsItemDataBindingEventArgs args)
        {
            // The template receives the module id, workspace id and role id as {0}, {1} and {2},
            // e.g. producing a URL ending in roleId=7 for role 7.
            string assignmentUrl = string.Format(ModuleAssignmentsUrl, ModuleId, WorkflowSpaceId, args.InternalRoleId);

            RoleAssignmentsOptions roleAssignmentDialogOptions = new RoleAssignmentsOptions(this, assignmentUrl);
            roleAssignmentDialogOptions.CancelPostBack = false;

            args.Button.OnClientClick = Page.ClientScript.GetShowModalDialogReference(roleAssignmentDialogOptions);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Set only on the first request; on postbacks the list and labels are expected to keep
            // these values across requests.
            if (!IsPostBack)
            {
                /* Initialize role list control */

                RoleList.ModuleId = ModuleId;
                RoleList.ComponentName = ComponentName;
                RoleList.ResourceId = WorkflowSpaceId;

                /* Initialize wizard page controls */

                CurrentWizardPage.Title = WizardTitle;

                CurrentWizardPage.FindControl<Label>("SecurityRolesTitleLabel").Text = ContentTitle;
                CurrentWizardPage.FindControl<Label>("SecurityRolesHintLabel").Text = ContentHint;
                CurrentWizardPage.FindControl<Label>("SecurityRolesNoteLabel").Text = ContentNote;
            }
        }
    }
}
