namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// A recipient naming users; each user is replaced by the people its escalation level and
    /// organization role lead to in the organization.
    /// </summary>
    [Serializable]
    public abstract class UserRecipientBase : ObsRecipient
    {
        protected abstract IEnumerable<int> GetUserIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine);

        public sealed override IEnumerable<RecipientCreationResult> CreateRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            var results = new HashSet<RecipientCreationResult>();
            var service = engine.GetServiceWithCheck<IObsService>();

            foreach (var userId in GetUserIds(workflowInstance, activityInstance, engine))
            {
                foreach (var user in service.GetHierarchyRoleUserId(userId, this.EscalationLevel, this.OrganizationRoleIdInternal))
                {
                    results.Add(new RecipientCreationResult(user.First, user.Second));
                }
            }

            return results;
        }
    }
}
