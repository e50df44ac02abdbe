/*
 * Base class for diagram decorators; its two virtual hooks, empty by default, let a subclass
 * register element decorators and page scripts.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System.Collections.Generic;

    public abstract class WorkflowDiagramDecorator
    {
        public virtual void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
        {
        }

        public virtual void RegisterScrips(IList<string> scripts)
        {
        }
    }
}
