/*
 * Creates a HotOperationSolutionValidator for each Solution it is asked to validate.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel.Validation
{
    using System;

    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.HotOperations.Utility;

    /// <summary>
    /// Creates instances of the <see cref="HotOperationSolutionValidator"/> validator.
    /// </summary>
    public sealed class HotOperationSolutionValidationProvider : ValidationProvider
    {
        /// <inheritdoc />
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // A null instance is rejected before the type check.
            Guard.ArgumentNotNull("instance", instance);

            var entity = instance as Solution;
            if (entity == null)
            {
                // Any non-Solution instance is refused with NotSupportedException instead of being
                // validated.
                throw new NotSupportedException(Rs.ExHotOperationSolutionValidationProviderInvalidInstance);
            }

            // A new validator wraps each instance, and serviceProvider is not passed on.
            return new HotOperationSolutionValidator(entity);
        }
    }
}
