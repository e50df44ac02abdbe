/*
 * Resolves a stored workflow id to its Workflow object on each read, through the definition
 * service that the attached context provides. Nothing is cached, so every read of Workflow asks
 * the service again.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Points at a workflow by its id; the workflow is looked up through the context.
    /// </summary>
    [Serializable]
    public class WorkflowReference : WorkflowElementReference
    {
        public WorkflowReference()
        {
        }

        public WorkflowReference(Guid toId)
            : base(toId)
        {
        }

        public WorkflowReference(string toId)
            : base(toId)
        {
        }

        [NonPersistable]
        public virtual Workflow Workflow
        {
            get
            {
                Workflow workflow = null;
                // The element may not be attached, or its context may have no provider. The
                // null-conditional chain then yields no service, and the getter returns null
                // instead of throwing.
                IWorkflowDefinitionService service = Context?.Provider?.GetService<IWorkflowDefinitionService>();
                if (ToId != Guid.Empty && service != null)
                {
                    // The bool result is ignored, so the returned value is whatever the service
                    // writes to the out parameter.
                    service.TryGetWorkflow(ToId, out workflow);
                }
                return workflow;
            }
        }
    }
}
