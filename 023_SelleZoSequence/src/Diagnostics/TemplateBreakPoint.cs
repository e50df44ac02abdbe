/*
 * Breakpoint kind that adds a workflow Guid to the shared breakpoint fields.
 */
namespace SelleZo.Sequence.Diagnostics
{
	using System;

	public class TemplateBreakPoint : BreakPoint
    {
        public Guid WorkflowId { get; set; }
    }
}
