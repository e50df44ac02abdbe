/*
 * Holds the per-run state for evaluating a plan: the engine as service provider, a runtime
 * expression bound to the master workflow instance, the options, and one prioritization context
 * and one allocation context, each built with a reference back to this object.
 * PrioritizationContext keeps the last value any statement assigned. It reports that evaluation
 * should stop once a value exists and the stop-on-first-match option is on.
 */
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Utility;

namespace SelleZo.Sequence.HotOperations
{
    internal sealed class PlanExecutionContext
    {
        private readonly IAllocationContext allocationContext;
        private readonly PrioritizationContext prioritizationContext;
        private readonly SelleZo.Sequence.Runtime.IServiceProviderEx provider;
        private RuntimeExpression runtimeExpression;

        public PlanExecutionContext(WorkflowInstance workflowInstance, PlanExecutionOptions options)
        {
            Guard.ArgumentNotNull("workflowInstance", workflowInstance);
            Guard.ArgumentNotNull("options", options);

            this.provider = workflowInstance.Engine;
            // Expressions are evaluated against the master workflow instance, not against the
            // instance passed in.
            this.runtimeExpression = RuntimeExpression.Create(new object[] { workflowInstance.MasterWorkflowInstance });
            this.Options = options;

            // The child contexts are created last because they receive this object and read its
            // Options and RuntimeExpression through it.
            this.prioritizationContext = new PrioritizationContext(this);
            this.allocationContext = new AllocationContext(this);
        }

        /// <summary>
        /// This constructor leaves every field null, so on such an instance
        /// MasterWorkflowInstanceId throws and Options, AllocationContext and PrioritizationContext
        /// are null.
        /// </summary>
        internal PlanExecutionContext()
        { }

        internal SelleZo.Sequence.Runtime.IServiceProviderEx Provider => this.provider;

        internal long MasterWorkflowInstanceId => this.runtimeExpression.WorkflowInstance.MasterWorkflowInstanceId;

        internal RuntimeExpression RuntimeExpression => this.runtimeExpression;

        internal PlanExecutionOptions Options { get; private set; }

        internal IAllocationContext AllocationContext => allocationContext;

        internal PrioritizationContext PrioritizationContext => prioritizationContext;
    }

    internal sealed class PlanExecutionOptions
    {
        internal PlanExecutionOptions()
        { }

        internal bool StopAllocationEvaluationOnFirstMatch { get; set; }
        /// <summary>
        /// When true, PrioritizationContext.StopEvaluation turns true as soon as any statement
        /// assigns a prioritization.
        /// </summary>
        internal bool StopPrioritizationEvaluationOnFirstMath { get; set; }
    }

    internal sealed class PrioritizationContext
    {
        private PlanExecutionContext executionContext;

        /// <summary>
        /// The flag tells an assigned 0 apart from no assignment, because prioritizationValue also
        /// defaults to 0.
        /// </summary>
        private bool prioritizationSet;
        private int prioritizationValue;

        internal PrioritizationContext(PlanExecutionContext executionContext)
        {
            Guard.ArgumentNotNull("executionContext", executionContext);

            this.executionContext = executionContext;
        }

        internal RuntimeExpression Runtime => executionContext.RuntimeExpression;

        internal int Prioritization
        {
            get { return this.prioritizationValue; }
            set
            {
                // Each later assignment overwrites the value, and the flag stays true once set.
                this.prioritizationValue = value;
                this.prioritizationSet = true;
            }
        }

        /// <summary>
        /// For example, with the option on, a first rule that sets 3 makes this true, so later
        /// PrioritizationRule evaluations return early and 3 remains.
        /// </summary>
        internal bool StopEvaluation => this.executionContext.Options.StopPrioritizationEvaluationOnFirstMath && this.prioritizationSet;
    }
}
