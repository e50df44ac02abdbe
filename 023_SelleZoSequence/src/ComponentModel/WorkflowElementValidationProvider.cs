/*
 * Supplies validators for workflow elements: each call returns a new WorkflowElementValidator
 * wrapping the given instance.
 */
using System;
using SelleZo.Sequence.Utility;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.ComponentModel
{
    public sealed class WorkflowElementValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // A null instance is rejected here. Any instance that is not a WorkflowElement throws
            // NotSupportedException.
            Guard.ArgumentNotNull("instance", instance);

            var workflowElement = instance as WorkflowElement;
            if (!(instance is WorkflowElement))
                throw new NotSupportedException(Rs.CmValWfElementProviderInvalidInstance);

            return new WorkflowElementValidator(workflowElement);
        }
    }
}
