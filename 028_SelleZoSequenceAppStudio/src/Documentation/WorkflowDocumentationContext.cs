using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Documentation
{
    /// <summary>
    /// For the designer's documentation page: the engine and workflow a documentation
    /// is made for, and the style sheets the generated page links.
    /// </summary>
    public class WorkflowDocumentationContext
    {
        private readonly List<string> styleLinks = new List<string>();

        public WorkflowDocumentationContext(IWorkflowEngine engine, Workflow workflow)
        {
            this.Engine = engine;
            this.Workflow = workflow;
        }

        public IWorkflowEngine Engine { get; private set; }

        public Workflow Workflow { get; private set; }

        public IList<string> StyleLinks
        {
            get { return this.styleLinks; }
        }
    }
}
