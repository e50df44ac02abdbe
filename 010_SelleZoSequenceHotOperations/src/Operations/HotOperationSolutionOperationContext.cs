/*
 * Base context for hot-operation actions: binds a handler to a HotOperationSolution and exposes
 * the solution's service provider. It also holds the task or case result lists that a handler
 * writes during execution and the executor reads afterwards.
 */
using SelleZo.Sequence.Operations;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal abstract class HotOperationSolutionOperationContext : OperationContext, IServiceProvider
    {
        private HotOperationSolution solution;
        /// <summary>
        /// Both result fields stay null until a handler assigns them.
        /// </summary>
        private IEnumerable<TaskActionResult> tasksActionResults;
        private IEnumerable<CaseActionResult> caseActionsResults;

        protected HotOperationSolutionOperationContext(IOperationHandler handler, HotOperationSolution solution) : base(handler)
        {
            this.solution = solution;
        }

        internal HotOperationSolution Solution => solution;

        internal IServiceProvider Provider => solution.Context.Provider;

        internal IEnumerable<TaskActionResult> TasksActionResults
        {
            get => tasksActionResults;
            set => tasksActionResults = value;
        }

        internal IEnumerable<CaseActionResult> CaseActionsResults
        {
            get => caseActionsResults;
            set => caseActionsResults = value;
        }

        /// <summary>
        /// Forwards every lookup to the solution's provider, so code holding this context resolves
        /// the same services as through Provider.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return ((IServiceProvider)solution.Context.Provider).GetService(serviceType);
        }
    }
}
