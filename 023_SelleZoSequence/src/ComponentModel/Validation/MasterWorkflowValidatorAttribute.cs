/*
 * Rejects a solution's master workflow when another solution already uses the same workflow as its
 * master. A conflict adds an error-level validation error to the context.
 */
using SelleZo.Sequence.Components;
using SelleZo.Sequence.Runtime;
using System;
using System.Linq;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.ComponentModel.Validation
{
    internal class MasterWorkflowValidatorAttribute : ValidationRuleAttribute
    {
        #region Overrides
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            // Assumes the validated instance is a Solution; any other type fails the cast.
            Solution solution = (Solution)instance;
            WorkflowReference masterWorkflowReference = value as WorkflowReference;
            var service = solution.Context.Provider.GetService<IWorkflowDefinitionService>();
            // An unset reference or an empty ToId passes. The solution's own Id is excluded so it
            // never conflicts with itself. For example, if solutions A and B both point at
            // workflow W, validating A finds B and reports an error.
            if (masterWorkflowReference != null 
                && masterWorkflowReference.ToId != Guid.Empty
                && service.Solutions.Any(s => s.Id != solution.Id && s.MasterWorkflow != null && s.MasterWorkflow.ToId == masterWorkflowReference.ToId))
            {
                var error = new ValidationError(String.Format(Rs.CmValSolutionMasterWorklfowDuplicateError, masterWorkflowReference.Workflow.Name), ValidationErrorLevel.Error, this, context.CurrentSource, value);
                context.Errors.Add(error);
            }
        }
        #endregion
    }
}
