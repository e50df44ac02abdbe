/*
 * Resolves a workflow reference to the active workflow of the workflow space named by its target
 * id. It finds that space through the workflow definition service of the context's provider.
 * Resolution runs on every read of Workflow, and nothing is cached.
 */
using System;

namespace SelleZo.Sequence
{
    [Serializable]
    public class ActiveWorkflowReference : WorkflowReference
    {
        public ActiveWorkflowReference()
            : base()
        {
        }

        public ActiveWorkflowReference(Guid toId)
            : base(toId)
        {
        }

        public ActiveWorkflowReference(string toId)
            : base(toId)
        {
        }

        public override Workflow Workflow
        {
            get
            {
                Guid toId = ToId;
                // An empty target id, a missing context, provider or service, or an unknown space
                // all yield null rather than an exception.
                if (toId != Guid.Empty && Context != null && Context.Provider != null)
                {
                    Runtime.IServiceProviderEx provider = Context.Provider;
                    if (provider != null)
                    {
                        Runtime.IWorkflowDefinitionService service = provider.GetService<Runtime.IWorkflowDefinitionService>();
                        WorkflowSpace space;
                        if (service != null && service.TryGetWorkflowSpace(toId, out space))
                        {
                            return space.ActiveWorkflow;
                        }
                    }
                }

                return null;
            }
        }
    }
}
