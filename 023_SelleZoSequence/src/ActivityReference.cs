/*
 * Refers to an activity by its id and resolves it through the workflow that contains the
 * reference.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Points at an activity of the same workflow by its id.
    /// </summary>
    [Serializable]
    public class ActivityReference : WorkflowElementReference
    {
        public ActivityReference()
        {
        }

        public ActivityReference(Guid toId)
            : base(toId)
        {
        }

        public ActivityReference(string toId)
            : base(toId)
        {
        }

        [NonPersistable]
        public Activity Activity
        {
            get
            {
                Workflow workflow = WfUtil.GetWorkflow(this);
                // Gives null when the reference sits in no workflow or holds an empty id;
                // otherwise the workflow's own lookup decides the result.
                return workflow == null || ToId == Guid.Empty ? null : workflow.GetActivity(ToId);
            }
        }
    }
}
