namespace SelleZo.Sequence.Diagnostics
{
	/// <summary>
	/// Breakpoint set for debugging an instance
	/// </summary>
	public class InstanceBreakPoint : BreakPoint
    {
        /// <summary>
        /// The id of the workflow process instance associated with the breakpoint.
        /// </summary>
        public long WorkflowInstanceId { get; set; }

        /// <summary>
        /// Gets or sets whether the breakpoint is active or not.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
