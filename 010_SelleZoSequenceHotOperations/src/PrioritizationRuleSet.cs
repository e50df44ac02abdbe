/*
 * A workflow element that pairs a collection of prioritization rules with a stored flag for
 * stopping evaluation at the first match.
 */
using System;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public class PrioritizationRuleSet : WorkflowElement
    {
        public PrioritizationRuleSet()
        {
        }

        public PrioritizationRuleCollection Items
        {
            get
            {
                return GetOrCreate<PrioritizationRuleCollection>("Items");
            }
        }

        /// <summary>
        /// This stored flag is separate from
        /// PlanExecutionOptions.StopPrioritizationEvaluationOnFirstMath, which is the option
        /// PrioritizationContext reads.
        /// </summary>
        public bool StopEvaluationOnFirstMatch
        {
            get
            {
                return Get<bool>("StopEvaluationOnFirstMatch");
            }
            set
            {
                Set<bool>("StopEvaluationOnFirstMatch", value);
            }
        }
    }
}
