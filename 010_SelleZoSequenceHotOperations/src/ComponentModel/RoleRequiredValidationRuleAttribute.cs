/*
 * Validates an activity's roles as a string array. A missing or empty array adds a single error.
 * Otherwise, each name not found among the organization roles adds its own error.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System.Linq;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Ensures an activity has at least one current role.
    /// </summary>
    internal sealed class RoleRequiredValidationRuleAttribute : ValidationRuleAttribute
    {
        /// <inheritdoc />
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            // The as cast turns any non-array value into null, which is reported the same way as a
            // missing role.
            var roles = value as string[];
            if (roles == null || roles.Length == 0)
            {
                context.Errors.Add(
                    new ValidationError(
                        Rs.CmValidationRoleNotDefinedOnActivity,
                        ValidationErrorLevel.Error,
                        this,
                        context.CurrentSource,
                        value));

                // Returning here skips the organization lookup, so an empty value yields exactly
                // one error.
                return;
            }

            var service = (IObsService)context.Provider.GetService(typeof(IObsService));
            var organizationRoles = service.GetOrganizationRoles();
            for (int i = 0; i < roles.Length; i++)
            {
                // Role names are compared with ==, which is case-sensitive. For example,
                // ["Sales","sales"] checked against a "Sales" role reports only "sales". A
                // repeated missing name is reported once per occurrence.
                if (!organizationRoles.Any(o => o.RoleName == roles[i]))
                {
                    context.Errors.Add(new ValidationError(string.Format(Rs.CmValidationRoleDoesNotExistInEnvironment, roles[i]), ValidationErrorLevel.Error, this, context.CurrentSource, value));
                }
            }
        }
    }
}
