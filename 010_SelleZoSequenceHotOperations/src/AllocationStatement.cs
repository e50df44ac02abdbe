/*
 * Abstract base for serializable workflow elements that allocate resource groups into an
 * allocation context and pass themselves to a visitor.
 */
using System;

namespace SelleZo.Sequence.HotOperations
{
	[Serializable]
	public abstract class AllocationStatement : WorkflowElement
	{
		protected AllocationStatement()
			: base()
		{}
		
		internal abstract void Evaluate(IAllocationContext ctx);

		internal abstract void Accept(AllocationStatementVisitor visitor);
	}
}
