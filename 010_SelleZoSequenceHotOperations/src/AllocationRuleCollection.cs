/*
 * Typed collection of allocation rules owned by an AllocationRuleSet; the SerializationInfo
 * constructor lets serialization rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
	[Serializable]
	public sealed class AllocationRuleCollection : WorkflowElementCollection<AllocationRule>
	{
		internal AllocationRuleCollection(string qualifiedName, AllocationRuleSet owner)
			: base(qualifiedName, owner)
		{
		}

		AllocationRuleCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
