using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents the delete behavior that is associated to a <see cref="SubWorkflowActivity"/>.
    /// </summary>
    /// <remarks>
    /// <para>This class cannot be inherited.</para>
    /// </remarks>
    [Serializable]
    public sealed class SubWorkflowActivityInstanceDeleteBehavior : WorkflowElement
    {
        /// <summary>
        /// DeleteAction applies on a plain delete and RollbackAction applies on rollback;
        /// SubWorkflowActivityInstanceDeleteHelper.GetAction chooses between them.
        /// </summary>
        public SubWorkflowActivityInstanceDeleteBehavior()
        {
        }

        /// <summary>
        /// Gets or sets the action to take when the process instance identifier, from
        /// sub-workflow activity, points to a specific workflow instance.
        /// </summary>
        /// <value>
        /// One of the <see cref="SubWorkflowActivityInstanceDeleteAction"/> values that describes the action
        /// to take when the process instance identifier, from sub-workflow activity,
        /// points to a specific workflow instance. The default is
        /// <see cref="SubWorkflowActivityInstanceDeleteAction.None"/>.
        /// </value>
        /// <remarks>
        /// <para>This property corresponds to the behavior the runtime environment takes
        /// while deleting the process instance that the sub-workflow activity points
        /// to. This property is ignored if the <see cref="WorkflowInstanceDeleteContext.WithRollback"/>
        /// is equal to <c>true</c>.</para>
        /// </remarks>
        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmSubWorkflowActivityDeleteAction")]
        public SubWorkflowActivityInstanceDeleteAction DeleteAction
        {
            // None is the default, so a plain delete leaves the linked sub-process instance in
            // place.
            get { return this.Get("DeleteAction", SubWorkflowActivityInstanceDeleteAction.None); }
            set { this.Set("DeleteAction", value); }
        }

        /// <summary>
        /// Gets or sets the action to take when the process instance identifier, from
        /// sub-workflow activity, points to a specific workflow instance while the
        /// process instance is being rolled back.
        /// </summary>
        /// <value>
        /// One of the <see cref="SubWorkflowActivityInstanceDeleteAction"/> values that describes the
        /// action to take when the process instance identifier, from sub-workflow
        /// activity, points to a specific workflow instance while the process instance
        /// is being rolled back. The default is
        /// <see cref="SubWorkflowActivityInstanceDeleteAction.Restrict"/>.
        /// </value>
        /// <remarks>
        /// <para>This property corresponds to the behavior the runtime environment takes
        /// while deleting the process instance that the sub-workflow activity points
        /// to. This property is used only if the <see cref="WorkflowInstanceDeleteContext.WithRollback"/>
        /// is equal to <c>true</c>, that is the process instance is being rolled back.</para>
        /// </remarks>
        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmSubWorkflowActivityRollbackAction")]
        public SubWorkflowActivityInstanceDeleteAction RollbackAction
        {
            // Restrict is the default, so a rollback is cancelled while a sub-process instance is
            // still linked, unless this is configured otherwise.
            get { return this.Get("RollbackAction", SubWorkflowActivityInstanceDeleteAction.Restrict); }
            set { this.Set("RollbackAction", value); }
        }
    }
}
