/*
 * Removes from the current process instance's security every role assignment that given sharing
 * activity instances made. When the expression is set, it supplies the instance id and takes
 * precedence over the activity reference. Otherwise the ids are those of all activity instances of
 * the referenced activity in this workflow instance. The deletions are staged on the instance's
 * resource security and committed together once all ids have been handled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security.AccessControl.Activities
{
    /// <summary>
    /// Takes back what a sharing activity gave: the role assignments made by the instance the
    /// expression gives (an activity instance id), or else by every instance of the referenced
    /// sharing activity in this process instance. The designer's stop sharing pages edit it.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{9E3A7C41-2B6D-4F08-A5E9-7C1D3B5F8A62}")]
    [DisplayName("Stop Sharing")]
    [Description("Takes back the roles a sharing activity gave on the process instance.")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.AccessControl.StopSharingActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class StopSharingActivity : Activity
    {
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.StopSharingActivitySharingActivityWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public ActivityReference SharingActivity
        {
            get { return Get<ActivityReference>("SharingActivity"); }
            set { Set("SharingActivity", value); }
        }

        [Browsable(false)]
        public SqExpression SharingActivityExpression
        {
            get { return Get<SqExpression>("SharingActivityExpression"); }
            set { Set("SharingActivityExpression", value); }
        }

        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance current = ctx.CurrentInstance;

            // Only an instance still in Created state does the work, so a repeated Execute call on
            // an executed instance changes nothing.
            if (current.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    IEnumerable<long> sharingInstanceIds;
                    if (SharingActivityExpression != null)
                    {
                        // The expression is evaluated against the current activity instance and
                        // its result converted to one long id; a result that cannot be converted
                        // throws before any assignment is touched.
                        sharingInstanceIds = new[] { Convert.ToInt64(SharingActivityExpression.Invoke<object>(current)) };
                    }
                    else if (SharingActivity != null)
                    {
                        Guid sharingActivityId = SharingActivity.ToId;
                        // ToList takes a snapshot of the matching instance ids, so later changes
                        // to the activity instance collection do not affect the loop; zero matches
                        // delete nothing.
                        sharingInstanceIds = ctx.WorkflowInstance.ActivityInstances.GetItems().Where(ai => ai.ActivityId == sharingActivityId).Select(ai => ai.Id).ToList();
                    }
                    else
                    {
                        // With neither expression nor reference set, nothing is deleted, but
                        // changes are still accepted and the activity completes.
                        sharingInstanceIds = Enumerable.Empty<long>();
                    }

                    AccessControlModule module = ctx.WorkflowInstance.Engine.GetServiceWithCheck<IAccessControlService>().GetWorkflowModule();
                    // The workflow instance itself is the resource whose security changes; the
                    // using block disposes the security object even when a step fails.
                    using (ResourceSecurity security = module.GetResourceSecurity(ctx.WorkflowInstance))
                    {
                        RoleAssignmentCollection assignments = security.RoleAssignments;
                        foreach (long sharingInstanceId in sharingInstanceIds)
                        {
                            // For example, ids 12 and 15 each remove the assignments recorded as
                            // made by that instance.
                            assignments.DeleteAssignedBy(sharingInstanceId);
                        }
                        // Deletions are committed in one step, after the loop has handled every
                        // id.
                        security.AcceptChanges();
                    }

                    // Executed is set only when every step above succeeded.
                    current.SetStatus(ActivityInstanceStatus.Executed);
                }
                finally
                {
                    // The instance is marked modified in every case, including when an exception
                    // leaves it in Created state.
                    current.SetModified();
                }
            }
        }
    }
}
