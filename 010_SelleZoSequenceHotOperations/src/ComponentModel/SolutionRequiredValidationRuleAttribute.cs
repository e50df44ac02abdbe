/*
 * Validation rule that adds a warning when an activity's solution reference does not lead to a
 * solution.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Ensures an activity targets a solution.
    /// </summary>
    internal sealed class SolutionRequiredValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <summary>
        /// Retrieves the solution being referenced.
        /// </summary>
        private Solution solution;

        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            var solutionReference = value as SolutionReference;
            // A null reference, a value of another type, or an empty Guid skips the lookup
            // entirely.
            if (solutionReference != null && solutionReference.ToId != System.Guid.Empty)
            {
                if (solutionReference.Context == null)
                {
                    // Without a Context, the solution is looked up by id through
                    // IWorkflowDefinitionService. The boolean result is discarded, and only the
                    // out value is used.
                    _ = ((IWorkflowDefinitionService)context.Provider.GetService(typeof(IWorkflowDefinitionService))).TryGetSolution(solutionReference.ToId, out solution);
                }
                else if (solutionReference.Solution != null)
                {
                    // When a Context is present, the reference's own Solution is used, but only if
                    // it is set.
                    solution = solutionReference.Solution;
                }
            }

            if (solution == null)
            {
                // This is raised as a Warning, not an Error, so an unresolved solution does not
                // carry Error level.
                context.Errors.Add(
                    new ValidationError(
                        Rs.CmValSolutionNotDefinedOnActivity,
                        ValidationErrorLevel.Warning,
                        this,
                        context.CurrentSource,
                        value));
            }
        }
    }
}
