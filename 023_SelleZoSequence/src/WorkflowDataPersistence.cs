namespace SelleZo.Sequence
{
    /// <summary>
    /// How a workflow's instances keep their data: the mode stored with the workflow as "DataPersistenceMode", else
    /// Default (in the store, as the stored instances keep theirs). The studio's debugger (002) reads it.
    /// </summary>
    public sealed class WorkflowDataPersistence
    {
        private readonly Workflow workflow;

        internal WorkflowDataPersistence(Workflow workflow)
        {
            this.workflow = workflow;
        }

        public WorkflowExecutionPersistenceMode DataPersistenceMode
        {
            get
            {
                WorkflowExecutionPersistenceMode mode;
                return workflow.PropertyBag.TryGet("DataPersistenceMode", out mode) ? mode : WorkflowExecutionPersistenceMode.Default;
            }
        }
    }
}
