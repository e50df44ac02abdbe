/*
 * A workflow element that holds an allocation rule set, a prioritization rule set, a default flag
 * and an identifying GUID, which Init generates when it finds the GUID empty.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.ComponentModel;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class Plan : WorkflowElement
    {
        public Plan()
        {
        }

        /// <summary>
        /// Id has no public setter; the only writer in this class is OnCreated.
        /// </summary>
        [BasicUIBrowsable(true)]
        public Guid Id
        {
            get
            {
                return this.Get<Guid>("Id");
            }
        }

        /// <summary>
        /// Both validation attributes apply to the allocation rule set; the prioritization rule set
        /// carries none.
        /// </summary>
        [PlanRulesMinimumRequiredValidationRule]
        [PlanRulesGroupUniqueValidationRule]
        public AllocationRuleSet AllocationRuleSet
        {
            get
            {
                return this.GetOrCreate<AllocationRuleSet>("AllocationRuleSet");
            }
        }

        public PrioritizationRuleSet PrioritizationRuleSet
        {
            get
            {
                return this.GetOrCreate<PrioritizationRuleSet>("PrioritizationRuleSet");
            }
        }

        public bool IsDefault
        {
            get
            {
                return this.Get<bool>("IsDefault");
            }
            set
            {
                this.Set<bool>("IsDefault", value);
            }
        }

        protected override void Init()
        {
            base.Init();
            // Only an empty Id triggers a new GUID, so an Id that is already stored, such as one
            // restored from a serialized plan, survives Init unchanged.
            if (Id == Guid.Empty)
            {
                OnCreated();
            }
        }

        private void OnCreated()
        {
            this.Set<Guid>("Id", Guid.NewGuid());
        }
    }
}
