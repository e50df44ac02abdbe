using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Validates a link like any workflow element: its members and extensions.
    /// </summary>
    public sealed class LinkValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            Guard.ArgumentNotNull("instance", instance);
            return new WorkflowElementValidator((Link)instance);
        }
    }
}
