/*
 * Shared base for the copy and new-version wizard pages: after a workflow has been duplicated and
 * an old-to-new id map built, its methods carry permissions and external object rows over to the
 * duplicate. DuplicateWorkflowPermissions picks one of two permission models by the source space's
 * authorization mode, and GetActivityRoleId rewrites role ids through the same map. The map must
 * hold every workflow, activity and space id that gets looked up, or Dictionary indexing throws
 * KeyNotFoundException. OnPreRender also emits the workflow and space ids as client script
 * variables on the first request.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using SelleZo.Sequence;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Security;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class BaseWorkflowDuplicationPage : BaseWorkflowDeploymentPage
    {
        protected virtual void RegisterJavascriptVariables()
        {
            // Emitted only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                // Stays Guid.Empty when TryGetWorkflow fails, so the client then receives
                // Guid.Empty's text as workflowSpaceId.
                System.Guid workflowSpaceId = System.Guid.Empty;
                Workflow workflow;
                if (TryGetWorkflow(out workflow))
                {
                    workflowSpaceId = workflow.Space.Id;
                }

                StringBuilder script = new StringBuilder();
                script.Append("<script type=\"text/javascript\">\n<!--\n\t");
                script.AppendFormat("var workflowId = \"{0}\";\n", WorkflowId);
                script.AppendFormat("var workflowSpaceId = \"{0}\";\n", workflowSpaceId);
                script.Append("//-->\n</script>\n");
                ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "RegisterJavascriptVariables", script.ToString(), false);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after base.OnPreRender; virtual dispatch reaches the derived overrides, which
            // add their wizard button registrations after calling this base version.
            RegisterJavascriptVariables();
        }

        /// <summary>
        /// Duplicates the workflow permissions.
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        /// <param name="idsMap">The map of source ids to new ids.</param>
        protected void DuplicateWorkflowPermissions(Workflow workflow, Dictionary<Guid, Guid> idsMap)
        {
            // Organization-based spaces keep permissions per workflow and per activity, so those
            // are copied one by one; any other mode copies the space's role assignments as an
            // access-control resource.
            if (workflow.Space.Authorization.AuthorizationMode == SelleZo.Sequence.WorkflowSpaceAuthorizationMode.OrganizationBased)
            {
                // Throws KeyNotFoundException if the duplicator did not map the source workflow
                // id.
                Guid newWorkflowId = idsMap[workflow.Id];

                // Duplicate WF level permissions
                IAuthorizationService service = WorkflowRuntime.Engine.GetService<IAuthorizationService>();
                foreach (Permission permission in service.GetWorkflowPermissions(workflow.Id))
                {
                    // If role is activity based, we need to use new activity id (copied activity)
                    Guid roleId = GetActivityRoleId(permission.RoleActivityId, idsMap);
                    // Same fields as the source permission except the target id, now the new
                    // workflow, and the role id, remapped when it names an activity.
                    Permission newPermission = new Permission(newWorkflowId, permission.UserId, permission.OrgId, permission.PermissionAccess, roleId,
                                                                permission.ProcessRole, permission.IsEntireOrganization, permission.CascadeType, permission.PublicMode);
                    service.AddWorkflowPermission(newPermission);
                }

                // Duplicate activity permissions
                foreach (Activity activity in workflow.Activities)
                {
                    // Each activity in workflow.Activities gets its permissions re-attached to its
                    // copy through the id map.
                    DuplicateActivityPermissions(service, activity, idsMap);
                }
            }
            else
            {
                // Fixed resource type id passed to both resource security lookups below.
                var accessControlResourceTypeId = new Guid("C1F6A78E-2004-4001-A7DD-C5E5FF315D9B");

                // Holds the new space's id, looked up by the source space id; callers add that
                // pair to idsMap before calling, or this throws KeyNotFoundException.
                var newWorkflowId = idsMap[workflow.Space.Id];

                // Resource level security
                var service = GetService<IAccessControlService>();
                // Both security objects are disposed when the block ends, after AcceptChanges has
                // run on the target.
                using (var sourceSecurity = service.GetResourceSecurity(accessControlResourceTypeId, workflow.Space.Id))
                using (var newSecurity = service.GetResourceSecurity(accessControlResourceTypeId, newWorkflowId))
                {
                    foreach (var roleAssignment in sourceSecurity.RoleAssignments)
                    {
                        // Each source assignment is added to the target space as the same role and
                        // principal pair.
                        newSecurity.RoleAssignments.Add(roleAssignment.Role, roleAssignment.Principal);
                    }
                    newSecurity.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Duplicates the activity permissions.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="activity">The activity.</param>
        /// <param name="idsMap">The map of source ids to new ids.</param>
        protected void DuplicateActivityPermissions(IAuthorizationService service, Activity activity, Dictionary<Guid, Guid> idsMap)
        {
            // Get Activity Permissions
            IList<Permission> activityPermissions = service.GetActivityPermissions(activity.Id);
            // Throws KeyNotFoundException when the activity has no mapped copy; an activity with
            // no permissions adds nothing.
            Guid newActivityId = idsMap[activity.Id];

            // Duplicate activity permissions
            foreach (Permission activityPermission in activityPermissions)
            {
                // Gets the role id. If RoleActivityId is not null, it is necessary to return the new one
                Guid roleId = GetActivityRoleId(activityPermission.RoleActivityId, idsMap);
                // Only the target id, now the copied activity, and the remapped role id differ
                // from the source permission.
                Permission newPermission = new Permission(newActivityId, activityPermission.UserId, activityPermission.OrgId,
                                                            activityPermission.PermissionAccess, roleId, activityPermission.ProcessRole,
                                                            activityPermission.IsEntireOrganization, activityPermission.CascadeType,
                                                            activityPermission.PublicMode);
                service.AddActivityPermission(newPermission);
            }
        }

        /// <summary>
        /// Duplicates the external objects table.
        /// </summary>
        /// <param name="sourceWorkflowId">The source workflow id.</param>
        /// <param name="targetWorkflowId">The target workflow id.</param>
        protected void DuplicateExternalObjectsTable(Guid sourceWorkflowId, Guid targetWorkflowId)
        {
            // Rows are read through the definition service's data manager and the copies written
            // through the administration service.
            IAdministrationService adminService = Engine.GetService<IAdministrationService>();
            IEnumerable<DeploymentExternalObject> deploymentObjects = DeploymentExternalObject.GetDeploymentExternalObjects(WorkflowDefinitionService.DataManager, sourceWorkflowId);
            DeploymentExternalObject newDeploymentObject;

            foreach (DeploymentExternalObject o in deploymentObjects)
            {
                // Each copy gets a fresh id and the target workflow id, while type, name,
                // description and path are carried over; an empty source list adds nothing.
                newDeploymentObject = new DeploymentExternalObject(Guid.NewGuid(), targetWorkflowId, o.ExternalObjectType, o.Name, o.Description, o.Path);
                adminService.AddSystemDefinition(newDeploymentObject, DeploymentExternalObject.TableDataSourceGuid);
            }
        }

        /// <summary>
        /// Gets the activity role id.
        /// </summary>
        /// <param name="roleActivityId">The role activity id..</param>
        /// <param name="idsMap">The map of source ids to new ids.</param>
        /// <returns></returns>
        protected Guid GetActivityRoleId(Guid? roleActivityId, Dictionary<Guid, Guid> idsMap)
        {
            // A null or Guid.Empty role means the role is not activity based, and Guid.Empty is
            // returned unchanged.
            Guid roleId = roleActivityId.HasValue ? roleActivityId.Value : System.Guid.Empty;
            if (roleId != System.Guid.Empty)
            {
                // Activity roles point at a source activity, so the copy's id is used: with idsMap
                // {A → B}, roleActivityId A returns B; an unmapped id throws KeyNotFoundException.
                roleId = idsMap[roleId];
            }

            return roleId;
        }
    }
}
