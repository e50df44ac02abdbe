/*
 * Validates an AssignActivity by reporting an error for each assignment whose target is a workflow
 * variable reference that does not resolve to a variable. The provider casts the instance and
 * hands it to a nested validator. That validator runs the base activity checks first, then scans
 * every assignment and adds errors to the shared validation context.
 */
using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Expressions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities.ComponentModel
{
    internal sealed class AssignActivityValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // The cast throws InvalidCastException if the provider is given anything other than an
            // AssignActivity.
            return new AssignActivityValidator((AssignActivity)instance);
        }
        
        private class AssignActivityValidator : ActivityValidator
        {
            public AssignActivityValidator(AssignActivity instance)
                : base(instance)
            {
            }

            private AssignActivity Instance
            {
                get
                {
                    // Narrows the base validator's instance to the activity type so the
                    // assignments can be read without casting at each use.
                    return (AssignActivity)base.Instance;
                }
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                base.ValidateInstance(context);

                foreach (var assignment in Instance.Assignments)
                {
                    // Targets of any other expression type give null here and are skipped, so only
                    // variable-reference targets are checked.
                    WorkflowVariableReferenceExpression destVariable = assignment.To as WorkflowVariableReferenceExpression;

                    // A reference whose name did not resolve to a variable is an error. The loop
                    // continues after it, so several bad assignments each produce their own error.
                    if ((destVariable != null) && (destVariable.Variable == null))
                    {
                        var errorMessage = string.Format(Rs.CmValAssignActivityVariableDoesNoExist, Instance.Name, destVariable.VariableName);                     

                        var error = new ValidationError(errorMessage, ValidationErrorLevel.Error, null, context.SourceFullPath, null);

                        context.Errors.Add(error);
                    }
                }
            }
        }
    }
}
