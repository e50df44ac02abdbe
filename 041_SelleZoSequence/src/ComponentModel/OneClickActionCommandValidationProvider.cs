/*
 * Validates a OneClickActionCommand with the standard workflow-element checks, then parses the
 * target expression of each assignment; a parse failure becomes a fatal error naming the command.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime;
using System;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Represents a <see cref="ValidationProvider"/> for <see cref="OneClickActionCommand"/> instances.
    /// </summary>
    internal sealed class OneClickActionCommandValidationProvider : ValidationProvider
    {
        private class OneClickActionCommandValidator : WorkflowElementValidator
        {
            private OneClickActionCommand Instance => (OneClickActionCommand)base.Instance;

            public OneClickActionCommandValidator(OneClickActionCommand instance) : base(instance)
            {
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                base.ValidateInstance(context);

                ValidateAssignments(context);
            }

            private void ValidateAssignments(ValidationContext context)
            {
                foreach (var assign in Instance.Assignments)
                {
                    // Each target is cast to ExpressionBasedReferenceExpression before the try, so
                    // a different target type throws instead of being reported.
                    SqExpression expression = ((ExpressionBasedReferenceExpression)assign.To).Expression;
                    try
                    {
                        var expressionContext = context.ExpressionContext;
                        // Without a context-supplied parse context, one is built from the workflow
                        // engine service.
                        if (expressionContext == null)
                            expressionContext = Expressions.Compilation.ExpressionParseContext.Create((IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine)));

                        // With no parse context available, the assignment is not parsed and no
                        // error is recorded.
                        if (expressionContext != null)
                            expression.Parse(expressionContext);
                    }
                    catch (Exception pe)
                    {
                        // Any exception from parsing is caught and turned into one fatal error per
                        // failing assignment.
                        var error = new ValidationError(string.Format(RsEx.CmValOneClickActionFieldMissing, Instance.Name, pe.Message), ValidationErrorLevel.FatalError, null, context.SourceFullPath, expression);
                        context.Errors.Add(error);
                    }
                }
            }
        }

        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            return new OneClickActionCommandValidator((OneClickActionCommand)instance);
        }
    }
}
