using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
	/// <summary>
	/// Encapsulates state information and other contextual data for the workflow operation.
	/// </summary>
	public class WorkflowOperationContext : OperationContext
    {
        readonly WorkflowInstance workflowInstance;

		/// <summary>
		/// Creates a new instance of the class with the specified operation handler and operation workflow instance. 
		/// </summary>
		public WorkflowOperationContext(IOperationHandler handler, WorkflowInstance workflowInstance) : base(handler)
        {
            this.workflowInstance = workflowInstance;
        }

		/// <summary>
		/// Gets the workflow instance targeted by the operation.
		/// </summary>
		public WorkflowInstance WorkflowInstance { get { return workflowInstance; } }
    }
}
