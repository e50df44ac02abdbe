/*
 * Supplies the validator for a data delete activity. The validator runs the shared data
 * manipulation checks, then parses the activity's target query to check what it selects. Each
 * failed check adds its own error, so one query can produce several. Any exception during parsing
 * or lookup becomes a single error carrying its message instead of escaping validation.
 */
using System;
using System.Linq.Expressions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a data delete activity: its target query must select keyed rows of a query of an
	/// entity-bound activity.
	/// </summary>
	internal sealed class DataDeleteActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			var activity = instance as DataDeleteActivity;
			// Any other instance type throws here rather than producing a validator.
			if (activity == null)
				throw new InvalidOperationException(Rs.CmValDataDeleteNotOfInstance);

			return new DataDeleteActivityValidator(activity);
		}

		private sealed class DataDeleteActivityValidator : DataManipulationActivityValidationProvider.DataManipulationActivityValidator
		{
			internal DataDeleteActivityValidator(DataDeleteActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				// A missing target query is reported by the property's own rule (ExpressionValidation).
				var targetQuery = ((DataDeleteActivity)Instance).TargetQuery;
				// An unset, empty or empty-string query stops here so that only the property's own
				// rule reports it, and the query is not reported twice.
				if (targetQuery == null || targetQuery == SqExpression.Empty || targetQuery == SqExpression.EmptyString)
				{
					return;
				}

				try
				{
					var parseContext = ExpressionParseContext.Create(Instance);
					// Only the parsed body is used: its type for the row check, and the body
					// itself for the scope lookups.
					var expression = targetQuery.Parse(parseContext).Body;

					// The rows to delete: data rows, or a sequence of them.
					if (!typeof(IDataRow).IsAssignableFrom(expression.Type) && !typeof(IDataRow).IsAssignableFrom(expression.Type.GetEnumerableElementType()))
						AddError(context, Rs.CmValDataDeleteNotIDataRow);

					// Scope.Find locates the activity the expression refers to, and that activity
					// must be entity-bound; otherwise an error is added.
					if (!(parseContext.Scope.Find(expression, typeof(Activity)) is IEntityBoundActivity))
						AddError(context, Rs.CmValDataDeleteNullBoundActivity);

					// Both a missing EntityQuery and one whose element type has no key members are
					// reported.
					var query = parseContext.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
					if (query == null)
						AddError(context, Rs.CmValDataDeleteQueryNotFound);
					else if (query.ElementType.KeyMembers.Count == 0)
						AddError(context, Rs.CmValDataDeleteNotPrimaryKey);
				}
				catch (Exception exc)
				{
					// A parse or lookup failure is reported with the exception's text, so this
					// method does not throw from these steps.
					AddError(context, exc.Message);
				}
			}

			private static void AddError(ValidationContext context, string message)
			{
				context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
			}
		}
	}
}
