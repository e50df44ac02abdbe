/*
 * Page that shows the runtime roles of a workflow space through the shared SecurityRoles control.
 * It binds the base page to the workflow runtime access control module and its component name,
 * with wizard and content texts from the resource table. Assignment dialogs open
 * RuntimeRoleAssignments.aspx, and the permission actions match those that page checks. After the
 * base page loads the control, this page places it in its placeholder.
 */
using SelleZo.Sequence.Security.AccessControl;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;


namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class WorkflowRuntimeRoles : SecurityRolesBasePage
    {
        protected PlaceHolder RolesPlaceholder;

        protected override Guid ModuleId
        {
            get
            {
                return WorkflowAccessControlModuleExtensions.WorkflowRuntimeModuleId;
            }
        }

        protected override string ModuleAssignmentsUrl
        {
            get
            {
                // Placeholders {0}, {1} and {2} are filled with the module id, workflow space id
                // and role internal id by SecurityRoles when it binds the assignments buttons.
                return "~/Web/UI/Security/RuntimeRoleAssignments.aspx?ModuleId={0}&resourceId={1}&roleId={2}";
            }
        }

        protected override string ComponentName
        {
            get
            {
                return WorkflowAccessControlModuleExtensions.WorkflowRuntimeModuleName;
            }
        }

        protected override string WizardTitle
        {
            get
            {
                return RsText.RuntimeRolesWizardTitle;
            }
        }

        protected override string ContentTitle
        {
            get
            {
                return RsText.RuntimeRolesTitle;
            }
        }

        protected override string ContentHint
        {
            get
            {
                return RsText.RuntimeRolesHint;
            }
        }

        protected override string ContentNote
        {
            get
            {
                return RsText.RuntimeRolesNote;
            }
        }

        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                // Same actions as RuntimeRoleAssignments.IsAccessAllowed, so the roles page and
                // its assignment dialog are gated by the same permissions.
                return new AuthorizedActionQualifiedName[] { WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions,
                                                             WorkflowDesignTimeAuthorizedActions.View };
            }
        }

        protected override void CreateChildControls()
        {
            // The base call has to come first because it creates Roles; before it, Roles is null.
            base.CreateChildControls();

            // Without this line the loaded control would not be part of the page and would not
            // render.
            RolesPlaceholder.Controls.Add(Roles);
        }
    }
}
