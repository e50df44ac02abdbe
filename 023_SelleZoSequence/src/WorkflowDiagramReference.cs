/*
 * References a workflow diagram by id and resolves it on demand through the owning workflow's
 * diagram manager. Equality and hashing use only ToId, so two references to the same diagram
 * compare equal and hash alike.
 */
namespace SelleZo.Sequence
{
    using System;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Utility;

    [Serializable]
    public class WorkflowDiagramReference : WorkflowElementReference
    {
        public WorkflowDiagramReference()
        { }

        public WorkflowDiagramReference(Guid toId)
            : base(toId)
        { }

        public WorkflowDiagramReference(string toId)
            : base(toId)
        { }

        [NonPersistable]
        public WorkflowDiagram Diagram
        {
            get
            {
                // An empty ToId, or a reference not attached to any workflow, returns null without
                // a lookup, which also keeps Guid.Empty away from LookupDiagram's guard.
                if (ToId != Guid.Empty)
                {
                    var workflow = WfUtil.GetWorkflow(this);
                    if (workflow != null)
                    {
                        return workflow.DiagramManager.LookupDiagram(ToId);
                    }
                }

                return null;
            }
        }

        public override bool Equals(object obj)
        {
            // The as-cast makes null or any object of another type unequal, while subclass
            // instances are compared by ToId too.
            var other = obj as WorkflowDiagramReference;
            if (other == null)
            {
                return false;
            }

            return this.ToId == other.ToId;
        }

        public override int GetHashCode()
        {
            return ToId.GetHashCode();
        }
    }
}
