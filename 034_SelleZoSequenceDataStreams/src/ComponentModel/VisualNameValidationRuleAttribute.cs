/*
 * Name rule for visuals: it runs the base required check, then adds a warning when another visual
 * in the same data stream already has the name, ignoring case.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;
    using System.Linq;
    using SelleZo.Sequence.ComponentModel;

    internal sealed class VisualNameValidationRuleAttribute : RequiredAttribute
    {
        public override void Validate(object instance, string memberName, object value, ValidationContext context)
        {
            // The duplicate check below runs after the base check whatever that check found.
            base.Validate(instance, memberName, value, context);

            var visualName = (string)value;
            // instance must be a Visual; any other type throws InvalidCastException here.
            var visual = (Visual)instance;
            var dataStream = visual.DataStream;

            // The check is skipped when the visual has no data stream. The Id test stops a visual
            // from matching itself, and String.Compare with true ignores case, so "Sales" clashes
            // with "sales".
            if (dataStream != null && dataStream.Visuals.Any(v =>
                v.Id != visual.Id &&
                String.Compare(v.Name, visualName, true) == 0))
            {
                // Reported at Warning level, not as an error.
                var validationError = new ValidationError(
                    String.Format("The Visual name '{0}' already exists", visualName),
                    ValidationErrorLevel.Warning,
                    this,
                    context.CurrentSource,
                    value);

                context.Errors.Add(validationError);
            }
        }
    }
}
