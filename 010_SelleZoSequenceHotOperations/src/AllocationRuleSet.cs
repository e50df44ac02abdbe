/*
 * Serializable holder of a rule list, read through GetOrCreate, and the stop-on-first-match flag
 * that CreateOptions copies into execution options.
 */
using System;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.HotOperations
{
	[Serializable]
	public class AllocationRuleSet : WorkflowElement
	{
		public AllocationRuleSet()
			: base()
		{}

		public AllocationRuleCollection Items
		{
			get { return GetOrCreate<AllocationRuleCollection>("Items"); }
		}

		public bool StopEvaluationOnFirstMatch
		{
			get { return Get<bool>("StopEvaluationOnFirstMatch"); }
			set { Set<bool>("StopEvaluationOnFirstMatch", value); }
		}
	}
}
