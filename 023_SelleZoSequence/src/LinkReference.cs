using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Points at a link of the same workflow by its id.
    /// </summary>
    [Serializable]
    public class LinkReference : WorkflowElementReference
    {
        public LinkReference()
        {
        }

        public LinkReference(Guid toId)
            : base(toId)
        {
        }

        [NonPersistable]
        public Link Link
        {
            get
            {
                Workflow workflow = WfUtil.GetWorkflow(this);
                return workflow == null || ToId == Guid.Empty ? null : workflow.Links[ToId];
            }
        }
    }
}
