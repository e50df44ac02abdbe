using System;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security.AccessControl.Activities
{
    /// <summary>
    /// Shares the workflow instance: each of its role assignments gives the role on the instance
    /// to everyone, to a group or to a user (fixed, or what an expression gives when the activity
    /// runs). The assignments are recorded as made by the activity's instance, so a stop sharing
    /// activity can take them back. The designer's sharing wizard and role pages edit it.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{5B0E4C2D-8A3F-4E61-9C7B-2D4F6A8E1B35}")]
    [DisplayName("Sharing")]
    [Description("Gives roles on the process instance to users and groups.")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.AccessControl.SharingActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class SharingActivity : Activity
    {
        [Browsable(false)]
        public RoleAssignmentElementCollection RoleAssignments
        {
            get
            {
                var roleAssignments = GetOrCreate<RoleAssignmentElementCollection>("RoleAssignments");
                roleAssignments.Changed = () => Set("RoleAssignments", roleAssignments);
                return roleAssignments;
            }
        }

        /// <summary>
        /// Runs only from Created: adds the assignments to the instance's security and accepts them.
        /// An assignment whose role no longer exists, or whose expression gives nothing, adds none.
        /// </summary>
        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance current = ctx.CurrentInstance;

            if (current.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    IWorkflowEngine engine = ctx.WorkflowInstance.Engine;
                    AccessControlModule module = engine.GetServiceWithCheck<IAccessControlService>().GetWorkflowModule();
                    RoleCollection roles = module.GetRoleManager().RoleCollection;

                    using (ResourceSecurity security = module.GetResourceSecurity(ctx.WorkflowInstance))
                    {
                        RoleAssignmentCollection assignments = security.RoleAssignments;
                        foreach (RoleAssignmentElement element in RoleAssignments)
                        {
                            Role role = roles.FirstOrDefault(r => r.Id == element.RoleId);
                            PrincipalReference principal = GetPrincipal(element, current, engine);
                            if (role != null && principal != null)
                            {
                                assignments.Add(role, principal, current.Id);
                            }
                        }
                        security.AcceptChanges();
                    }

                    current.SetStatus(ActivityInstanceStatus.Executed);
                }
                finally
                {
                    current.SetModified();
                }
            }
        }

        /// <summary>
        /// Everyone; else the user (its id, or the UserView the expression gives); else the group (its
        /// id, or the GroupView the expression gives) with its sub-groups when IncludeChildren is set
        /// and only the members holding the organization role RoleInGroupName when one is named.
        /// </summary>
        private static PrincipalReference GetPrincipal(RoleAssignmentElement element, ActivityInstance current, IWorkflowEngine engine)
        {
            if (element.Everyone)
            {
                return new EveryonePrincipalReference();
            }

            int? userId = element.UserId;
            if (!userId.HasValue && element.UserExpression != null)
            {
                userId = element.UserExpression.Invoke<UserView>(current)?.UserId;
            }
            if (userId.HasValue)
            {
                return new UserPrincipalReference(userId.Value);
            }

            int? groupId = element.GroupId;
            if (!groupId.HasValue && element.GroupExpression != null)
            {
                groupId = element.GroupExpression.Invoke<GroupView>(current)?.GroupId;
            }
            if (!groupId.HasValue)
            {
                return null;
            }

            int? roleInGroupId = null;
            if (!string.IsNullOrEmpty(element.RoleInGroupName))
            {
                OrganizationRole organizationRole = engine.GetService<IObsService3>().GetOrganizationRoleByName(element.RoleInGroupName);
                if (organizationRole == null)
                {
                    return null;
                }
                roleInGroupId = organizationRole.RoleId;
            }
            return new GroupPrincipalReference(groupId.Value, element.IncludeChildren, roleInGroupId);
        }
    }
}
