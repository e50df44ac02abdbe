/*
 * Checks how a split gateway is wired, adding each failure as a separate error. With no
 * conditions, the checks after that one are skipped.
 */
using System;
using System.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a split gateway: it has one source, at least one condition, every condition leads
	/// to a link of the split and every outgoing link has a condition.
	/// </summary>
	internal sealed class SplitActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new SplitActivityValidator((SplitActivity)instance);
		}

		private sealed class SplitActivityValidator : ActivityValidator
		{
			internal SplitActivityValidator(SplitActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				var activity = (SplitActivity)Instance;

				// Zero sources passes this check; only more than one source is an error.
				if (activity.SourceActivities.Count > 1)
				{
					AddError(context, Rs.CmValSplitActivityTwoSourceActivities);
				}

				if (activity.Conditions.Count == 0)
				{
					AddError(context, Rs.CmValSplitActivityNoConditions);
					// Stops here: without conditions, every target link would also fail the last
					// check.
					return;
				}

				if (activity.Conditions.Any(c => c.LinkRef == null || c.LinkRef.Link == null))
				{
					AddError(context, Rs.CmValSplitActivityConditionWithNoTarget);
				}

				// Target links are matched to conditions by the link reference's ToId, and
				// conditions without a reference contribute nothing. For example, targets A and B
				// with a condition only for A give the TargetWithNoConditions error.
				var conditionLinks = activity.Conditions.Where(c => c.LinkRef != null).Select(c => c.LinkRef.ToId).ToList();
				if (activity.TargetLinks.Any(l => !conditionLinks.Contains(l.Id)))
				{
					AddError(context, Rs.CmValSplitActivityTargetWithNoConditions);
				}
			}

			private static void AddError(ValidationContext context, string message)
			{
				context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
			}
		}
	}
}
