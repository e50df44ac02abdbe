using System;
using System.Collections.Generic;

namespace SelleZo.Sequence
{
    /// <summary>
    /// What a new workflow instance starts with: the initial variable values, the instance and
    /// activity instance it was started from, and its master instance. Any of them may be null.
    /// </summary>
    public sealed class WorkflowStartParameters
    {
        public WorkflowInstance SourceWorkflowInstance { get; set; }

        public ActivityInstance SourceActivityInstance { get; set; }

        public Dictionary<string, object> NamedVariableValues { get; set; }

        public WorkflowInstance MasterWorkflowInstance { get; set; }
    }
}
