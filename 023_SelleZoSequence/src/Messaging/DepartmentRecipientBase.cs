namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Represents recipient that evaluates to <see cref="SelleZo.Sequence.Identity.Principal"/>s that are members of the specified <see cref="SelleZo.Sequence.Obs.Department"/>.
    /// </summary>
    [Serializable]
    public abstract class DepartmentRecipientBase : ObsRecipient
    {        
        /// <summary>
        /// Gets the department ids from <paramref name="workflowInstance"/> and <paramref name="activityInstance"/> on the context on which this recipient will be evaluated.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance that holds the related message.</param>
        /// <param name="activityInstance">Activity instance that holds the related message or is in some way associated with it.</param>
        /// <param name="engine">The engine.</param>
        /// <returns>Collection of department ids that will be evaluated.</returns>
        protected abstract IEnumerable<int> GetDepartmentIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine);

        /// <summary>
        /// Evaluates the recipients represented by current instance.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance that holds the related message.</param>
        /// <param name="activityInstance">Activity instance that holds the related message or is in some way associated with it.</param>
        /// <param name="engine">Engine instance related to a current process.</param>
        public sealed override IEnumerable<RecipientCreationResult> CreateRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            // A set is used so a principal reached through several departments is added only once,
            // as far as recipient equality allows.
            var results = new HashSet<RecipientCreationResult>();

            // Get the department Ids from derived class.
            var departmentIds = GetDepartmentIds(workflowInstance, activityInstance, engine);
            // The service is resolved once, outside the loop, and then reused for every
            // department.
            var service = engine.GetServiceWithCheck<IMessagingInternalService>();
                        
            // No departments gives an empty result, not null.
            foreach (var departmentId in departmentIds)
            {                
                // The escalation level and organization role of this recipient apply equally to
                // every department.
                results.UnionWith(service.CreateDepartmentRecipient(departmentId, this.EscalationLevel, this.OrganizationRoleIdInternal, false));
            }

            return results;
        }
    }
}
